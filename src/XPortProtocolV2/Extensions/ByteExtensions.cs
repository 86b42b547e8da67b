/*
 * Parses a Danish-format decimal such as "21,5" into tenths as a byte, giving 215; anything that
 * fails to parse gives 0.
 */
namespace XPortProtocolV2.Extensions
{
    using System.Globalization;

    public static class ByteExtensions
    {
        public static byte ToByteFromDecimalString(this string self)
        {
            var myCi = new CultureInfo("da-DK");

            byte data = 0;
            if (double.TryParse(self, NumberStyles.AllowDecimalPoint, myCi, out double output))
            {
                // The cast truncates, so "21,57" also gives 215. "21.5" fails because da-DK treats
                // '.' as a group separator.
                data = (byte)(output * 10);
            }

            return data;
        }
    }
}
