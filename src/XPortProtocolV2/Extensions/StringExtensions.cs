/*
 * Helpers for fixed-width text fields padded with '*' and for values stored as tenths.
 */
namespace XPortProtocolV2.Extensions
{
    using System;
    using System.Globalization;
    using System.Linq;

    public static class StringExtensions
    {
        public static byte[] EncodeString(this string content, int fixedLength)
        {
            var contentFixedLengthArr = new byte[fixedLength];
            // Because the array is prefilled with '*', a short string ends in padding: "Skib" at
            // width 8 becomes "Skib****". Take cuts longer encodings to fixedLength.
            contentFixedLengthArr.ZeroWith(42); //42 == '*'

            var array = CodePage865.Encode(content).ToList().Take(fixedLength).ToArray();

            Array.Copy(array, contentFixedLengthArr, array.Length);

            return contentFixedLengthArr;
        }

        private static void ZeroWith(this byte[] inArr, byte zeroWith)
        {
            for (int i = 0; i < inArr.Length; i++)
            {
                inArr[i] = zeroWith;
            }
        }

        public static string RemoveSpaces(this string stringWithWhiteSpaces)
        {
            // Only the space character is removed; tabs and other white space stay.
            return stringWithWhiteSpaces.Replace(" ", "");
        }

        public static string ToDivideBy10ToString(this string self)
        {
            if (self == "Fejl")
                return self;

            var myCi = new CultureInfo("da-DK");

            byte.TryParse(self, out byte num);
            // Reverses ToByteFromDecimalString: "215" gives "21,5" and "5" gives "00,5". Text that
            // does not parse as a byte becomes 0 and gives "00,0".
            return (num / 10.0).ToString("00.0", myCi);
        }
    }
}
