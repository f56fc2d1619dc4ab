/*
 * Converts between byte arrays and strings for fixed-size, zero-terminated text buffers, in UTF-8
 * or ASCII. The public extension methods call the private GetString and GetBytes helpers with an
 * encoding flag. Reading stops at the first zero byte, and writing fills a zeroed buffer of the
 * requested length, trimming the text until it fits.
 */
using System;
using System.Text;

namespace MITEVEX.Utility.Core
{
    /// <summary>
    /// Utility class for converting byte[] into String. Inspired by https://stackoverflow.com/questions/22363587/convert-byte-to-string-and-string-to-byte-in-c-sharp
    /// </summary>
    public static class TextUtils
    {
        /// <summary>
        /// Sets every byte to zero; a null or empty buffer is left untouched.
        /// </summary>
        private static void InitEmptyString(byte[] buffer)
        {
            if ((buffer != null) && (buffer.Length != 0))
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = 0;
                }
            }
        }

        /// <summary>
        /// Decodes bytes up to the first zero byte, or the whole array if there is none; a null or
        /// empty array, or one starting with zero, yields fallback.
        /// </summary>
        private static string GetString(byte[] buf, bool utf8_or_ascii, string fallback = "")
        {
            if ((buf != null) && (buf.Length != 0))
            {
                int len = buf.Length;

                // find null char
                for (int i = 0; i < buf.Length; i++)
                {
                    if (buf[i] == (byte)0)
                    {
                        len = i;
                        break;
                    }
                }

                // convert bytes up to found null char into string
                if (len > 0)
                {
                    if (!utf8_or_ascii)
                    {
                        return Encoding.ASCII.GetString(buf, 0, len);
                    }
                    else
                    {
                        return Encoding.UTF8.GetString(buf, 0, len);
                    }
                }
            }

            return fallback;
        }

        /// <summary>
        /// Returns a new array of bufferLength bytes holding the encoded text followed by a zero
        /// byte; null or empty text, or text where not even one character fits, gives a buffer of
        /// zeros.
        /// </summary>
        private static byte[] GetBytes(string s, int bufferLength, int maxStringLength, bool utf8_or_ascii)
        {
            byte[] byte_array = new byte[bufferLength];
            InitEmptyString(byte_array);

            if (string.IsNullOrEmpty(s))
            {
                return byte_array;
            }

            // trim string to maximum characters
            if (s.Length > maxStringLength)
            {
                s = s.Substring(0, maxStringLength);
            }

            // get byte array
            byte[] b = null;

            b = (utf8_or_ascii) ? Encoding.UTF8.GetBytes(s) : Encoding.ASCII.GetBytes(s);

            // trim string until it fits into the array (keep room for null char)
            while ((b.Length > (byte_array.Length - 1)) && (!string.IsNullOrEmpty(s)))
            {
                // UTF-8 may use several bytes per character, so characters are dropped from the
                // end until the bytes fit in bufferLength - 1; for example, bufferLength 4 and
                // "ééé" give 6, then 4, then 2 bytes, which fits.
                s = s.Remove(s.Length - 1);

                b = utf8_or_ascii ? Encoding.UTF8.GetBytes(s) : Encoding.ASCII.GetBytes(s);
            }

            // Reached when not even one character fits, such as bufferLength 1, which leaves no
            // byte before the terminator.
            if (string.IsNullOrEmpty(s))
            {
                return byte_array;
            }

            // copy into destination byte array
            Array.Copy(b, 0, byte_array, 0, b.Length);
            byte_array[b.Length] = 0;
            return byte_array;
        }
        public static string ToUTF8String(this byte[] buf, string fallback = "")
        {
            return GetString(buf, true, fallback);
        }

        public static byte[] ToUTF8Bytes(this string s, int bufferLength, int maxStringLength)
        {
            return GetBytes(s, bufferLength, maxStringLength, true);
        }

        /// <summary>
        /// Unlike GetBytes, this keeps no room for a terminator: text of bufferLength characters
        /// fills the whole buffer with no zero byte, and GetString then reads it to the end.
        /// </summary>
        public static byte[] ToASCIIBytes(this string s, int bufferLength)
        {
            byte[] byte_array = new byte[bufferLength];
            InitEmptyString(byte_array);

            if (string.IsNullOrEmpty(s))
            {
                return byte_array;
            }

            // trim string to maximum characters
            if (s.Length > bufferLength)
            {
                s = s.Substring(0, bufferLength);
            }

            // get byte array
            byte[] b = Encoding.ASCII.GetBytes(s);

            // copy into destination byte array
            Array.Copy(b, 0, byte_array, 0, b.Length);
            // ASCII encodes each character as one byte, so b never exceeds the buffer.
            return byte_array;
        }
        public static string ToASCIIString(this byte[] buf, string fallback = "")
        {
            return GetString(buf, false, fallback);
        }

        /// <summary>
        /// method for use when debugging conversion
        /// </summary>
        public static void TestGetBytes()
        {
            string s = "Hello World";
            byte[] expected = new byte[] { 0x48, 0x65, 0x6C, 0x6C, 0x6F, 0x00 };
            // "Hello World" is cut to five characters, whose five bytes fit within 6 - 1, and
            // index 5 stays zero.
            var result = GetBytes(s, 6, 5, true);
        }

    }
}
