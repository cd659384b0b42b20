using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core
{
    /// <summary>
    /// Formatting of amounts as extension methods, for code anywhere in MeldaRen.Core. The currency
    /// format itself is Utils.FormatCurrency: the culture's currency pattern, the invariant culture
    /// for an empty name, and "SAR " in place of the pound sign for ar-SA.
    /// </summary>
    public static class FormatExtensions
    {
        public static string FormatCurrency(this decimal figure, string culture)
        {
            return Utils.FormatCurrency(figure, culture);
        }

        /// <summary>
        /// Text that is not a number formats as zero.
        /// </summary>
        public static string FormatCurrency(this string figure, string culture)
        {
            return Utils.FormatCurrency(figure, culture);
        }
    }
}
