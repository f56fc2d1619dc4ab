namespace MITEVEX.ACL
{
    /// <summary>
    /// The maker's public keys (RSA, in XML form) that distributor and manufacturer licences are
    /// verified with. They are not part of this source tree and none is made here: with no key,
    /// VerifyData fails for every licence and the level stays Operator.
    /// </summary>
    internal static class Loader
    {
        public static readonly string pubDist = "";

        public static readonly string pubMan = "";
    }
}
