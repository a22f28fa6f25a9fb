using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;

namespace RENDANOR.Common
{
    public static class Utils
    {
        /// <summary>
        /// How a date and a time are written (separated by a line break) and read back.
        /// </summary>
        public const string DateFormat = "dd.MM.yyyy";
        public const string TimeFormat = "HH:mm:ss";

        /// <summary>
        /// Reads a date and time written as DateFormat and TimeFormat, separated by a line break
        /// or a space; empty or unreadable text gives DateTime.MinValue.
        /// </summary>
        public static DateTime ParseDateAndTime(string text)
        {
            DateTime result;
            if (DateTime.TryParseExact((text ?? "").Trim().Replace('\n', ' '), DateFormat + " " + TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// The first whole number in the text ("%.2f" gives 2); defaultValue when it has none.
        /// </summary>
        public static double ExtractNumberFromString(string text, double defaultValue)
        {
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(text ?? "", @"\d+");
            return match.Success ? double.Parse(match.Value, CultureInfo.InvariantCulture) : defaultValue;
        }

        /// <summary>
        /// The value stored under key; a missing key throws KeyNotFoundException.
        /// </summary>
        public static object GetExpandoValue(this ExpandoObject expando, string key)
        {
            return ((IDictionary<string, object>)expando)[key];
        }
    }
}
