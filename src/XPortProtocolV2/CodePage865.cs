/*
 * Converts between strings and code page 865 bytes using Portable.Text's Encoding, the only
 * Encoding type imported here.
 */
using System;
using Portable.Text;

namespace XPortProtocolV2
{
    public static class CodePage865
    {
        public static byte[] Encode(string str)
        {
            var s = Encoding.GetEncoding(865);
            return s.GetBytes(str);
        }

        /// <summary>
        /// Copies count bytes starting at fromIndex into a new array before decoding; Array.Copy
        /// throws if that range runs past the end of arr.
        /// </summary>
        public static string Decode(byte[] arr, int fromIndex, int count)
        {
            var temp = new byte[count];
            Array.Copy(arr, fromIndex, temp, 0, count);
            return Portable.Text.Encoding.GetEncoding(865).GetString(temp);
        }

        public static int GetByteCount(string str)
        {
            var s = Encoding.GetEncoding(865);
            return s.GetByteCount(str);
        }
    }
}
