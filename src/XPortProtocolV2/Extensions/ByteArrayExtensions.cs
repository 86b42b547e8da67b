/*
 * Converts between byte arrays and hex text, and sets single bits of a byte array in place.
 */
namespace XPortProtocolV2.Extensions
{
    using System;

    internal static class ByteArrayExtensions
    {
        public static string ToHexString(this byte[] self)
        {
            // BitConverter gives upper-case pairs joined by dashes, such as "0A-FF", which becomes
            // "0AFF".
            return BitConverter.ToString(self).Replace("-", string.Empty);
        }

        public static byte[] HexToByteArray(this string hex)
        {
            if (hex == null)
                return new byte[0];

            // Only ' ' is stripped. With an odd length the last Substring throws, and a pair that
            // is not hex makes Convert.ToByte throw FormatException.
            hex = hex.RemoveSpaces();

            int numberChars = hex.Length;
            var bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);

            return bytes;
        }

        public static byte[] SetBit(this byte[] self, int index, bool value)
        {
            // The bit index counts across bytes, so index 10 means byte 1, bit 2, mask 0x04. The
            // array itself is changed and then returned.
            int bitNo = index / 8;
            int bitOffset = index % 8;
            var mask = (byte)(1 << bitOffset);
            self[bitNo] = (byte)(value ? self[bitNo] | mask : self[bitNo] & ~mask);
            return self;
        }
    }
}
