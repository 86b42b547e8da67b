/*
 * Supplies the da-DK culture, created anew on each call, and a shared hour-minute-day-month-year
 * format pattern.
 */
using System.Globalization;

namespace XPortProtocolV2
{
    static class AppConfig
    {
        public static CultureInfo GetCulture()
        {
            return new CultureInfo(CultureString);
        }

        static readonly string CultureString = "da-DK";
        public static readonly string DateTimeString = "HH:mm dd-MM-yyyy";
    }
}
