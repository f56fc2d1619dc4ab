using System;

namespace MITEVEX.Utility.Core
{
    /// <summary>
    /// Extension forms of Utility's byte array helpers.
    /// </summary>
    public static class ByteArrayExtensions
    {
        public static string Stringify(this byte[] comm, int? cut = null, bool noHeader = false, int? last = null)
        {
            return Utility.Stringify(comm, cut, noHeader, last);
        }

        /// <summary>
        /// A copy of the array (null stays null), so the caller can change it without touching the source.
        /// </summary>
        public static byte[] Clona(this byte[] source)
        {
            if (source == null)
            {
                return null;
            }
            byte[] copy = new byte[source.Length];
            Array.Copy(source, copy, source.Length);
            return copy;
        }
    }
}
