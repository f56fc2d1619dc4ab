using Google.Protobuf;

namespace AASW15.Functions
{
    public static class Extension
    {
        /// <summary>
        /// The text of a J1 string field (UTF-8 bytes); an empty string for none.
        /// </summary>
        public static string JStringGet(this ByteString value)
        {
            return value?.ToStringUtf8() ?? string.Empty;
        }
    }
}
