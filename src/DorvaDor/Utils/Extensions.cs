/*
 * Helpers for strings and collections: adding many items to an ObservableCollection, parsing and
 * range checks on numbers typed as text, and number and date formatting in Danish culture.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Utils
{
    public static class Extensions
    {
        private static readonly CultureInfo DanishCulture = new CultureInfo("da-DK");

        /// <summary>
        /// Adds the items one at a time, so each one raises its own CollectionChanged event.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Throws on text that is not a whole number from 0 to 255, unlike the TryParse checks
        /// below, which return false.
        /// </summary>
        public static byte AsByte(this string value)
        {
            return byte.Parse(value);
        }

        public static int AsInt(this object value)
        {
            return Convert.ToInt32(value);
        }

        public static bool IsAscii(this string value)
        {
            return value.All(c => c < 128);
        }

        /// <summary>
        /// Gives true for an empty string, since All holds when there are no characters; a leading
        /// sign or space gives false.
        /// </summary>
        public static bool IsNumber(this string value)
        {
            return value.All(c => c >= '0' && c <= '9');
        }

        public static bool IsValueBetween0And255(this string value)
        {
            return int.TryParse(value, out var number) && number >= 0 && number <= 255;
        }

        /// <summary>
        /// Both bounds are inclusive: with max 4, "1" to "4" pass, and "0" and "5" fail.
        /// </summary>
        public static bool IsValueBetween1AndX(this string value, byte max)
        {
            return int.TryParse(value, out var number) && number >= 1 && number <= max;
        }

        public static bool IsValueAbove1(this string value)
        {
            return int.TryParse(value, out var number) && number > 1;
        }

        public static double ParseToDoubleDanishCulture(this string value)
        {
            return double.Parse(value, DanishCulture);
        }

        public static string ToStringDanishFormat(this DateTime value)
        {
            return value.ToString("HH:mm dd-MM-yyyy", DanishCulture);
        }
    }
}
