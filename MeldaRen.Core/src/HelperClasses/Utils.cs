using System;
using System.Xml.Serialization;
using MeldaRen.Core.Utilities;
using EncryptionManager;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.HelperClasses
{
    public static class Utils
    {
        /// <summary>
        /// Rounds down to a whole multiple of timeSpan counted from DateTime.MinValue, e.g. 10:47
        /// with 15 minutes gives 10:45.
        /// </summary>
        public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan)
        {
            // Guards against a modulo by zero ticks, which would throw.
            if (timeSpan == TimeSpan.Zero) return dateTime;
            return dateTime.AddTicks(-(dateTime.Ticks % timeSpan.Ticks));
        }

        /// <summary>
        /// Format Currency to string taking culture into consideration.
        /// </summary>
        /// <param name="figure">Figure to convert.</param>
        /// <param name="culture">The culture in which format currency, if passed. Invariant culture if not passed.</param>
        /// <returns>Currency in string format according to culture.</returns>
        /// <example>
        /// <code>
        /// Utils.FormatCurrency(12, en-US); // Will Return $12.00.
        /// Utils.FormatCurrency(12, en-GB); // Will Return £12.00.
        /// Utils.FormatCurrency(12, String.Empty); // Will Return ¤12.00.
        /// </code>
        /// </example>
        public static string FormatCurrency(string figure, string culture)
        {
            // If parsing fails, TryParse leaves value at zero, so text that isn't a number formats
            // as zero currency.
            decimal value = new decimal(0.0);
            decimal.TryParse(figure, out value);
            return FormatCurrency(value, culture);
        }
        
        public static string FormatCurrency(decimal figure, string culture)
        {
            // An empty culture name gives the invariant culture; an unknown name throws
            // CultureNotFoundException.
            System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(culture);

            // ar-SA takes its number layout from en-GB, then swaps the pound sign for the SAR
            // prefix, e.g. 12 becomes "SAR 12.00".
            if (culture == "ar-SA")
            {
                cultureInfo = System.Globalization.CultureInfo.GetCultureInfo("en-GB");

                string result = figure.ToString("C", cultureInfo);
                return result.Replace("£", "SAR ");
            }
            else
            {
                return figure.ToString("C", cultureInfo);
            }
        }
    }
}
