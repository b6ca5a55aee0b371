/*
 * Moves strings in and out of fixed-size byte buffers, with small sbyte and bool/int helpers.
 */
using System;
using System.Text;

namespace MelsaRia.Tools
{
    public static class axConvert
    {
        public static byte[] StrToByteArray(string s, int len)
        {
            string str = s;

            if (str == null)
                str = string.Empty;

            byte[] arr = new byte[len];
            // Bytes past the encoded text stay zero, the terminator ByteArrayToString stops at;
            // text that encodes to more than len bytes throws.
            new UTF8Encoding().GetBytes(str, 0, str.Length, arr, 0);

            return arr;
        }

        public static string ByteArrayToString(ref byte[] b)
        {
            if (b == null)
                return "";

            if (b != null && b[0] == 0)
                return "";

            StringBuilder sb = new StringBuilder();
            for (int n = 0; n < b.Length; n++)
            {
                if (b[n] == 0 || b[n] == 255)
                    break;

                // Each byte becomes the char with the same code, so UTF-8 is not decoded back. For
                // example, "AB" in a 4-byte buffer (41 42 00 00) returns "AB".
                char c = Convert.ToChar(b[n]);
                sb.Append(c);
            }
            return sb.ToString();
        }

        public static sbyte[] ToSByteArray(byte[] buf)
        {
            sbyte[] sb = new sbyte[buf.Length];
            for (int i = 0; i < buf.Length; i++)
            {
                // Unchecked cast: 200 becomes -56.
                sb[i] = (sbyte)buf[i];
            }
            return sb;
        }

        internal static bool IntToBool(int value)
        {
            // Only 1 is true; 2 or -1 give false.
            return value == 1;
        }

        internal static int BoolToInt(bool value)
        {
            return value ? 1 : 0;
        }
    }
}
