using System;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Tax splitting and rounding of money amounts. Tax rates are percentages (20 means 20%), and
    /// amounts are per unit, so a line's gross is amount times quantity.
    /// </summary>
    public static class TaxAndRoundingHelper
    {
        /// <summary>
        /// Rounds half away from zero rather than to even, so 2.345 gives 2.35.
        /// </summary>
        public static decimal SafeRound(decimal value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Net part of a gross line, rounded to 2 places: 12.00 at 20% gives 10.00.
        /// </summary>
        public static decimal CalculateNetAmountFromGross(decimal grossAmount, int quantity, decimal taxRate)
        {
            decimal gross = grossAmount * quantity;
            if (taxRate == 0m)
                return SafeRound(gross, 2);
            return SafeRound(gross * 100m / (100m + taxRate), 2);
        }

        /// <summary>
        /// Tax part of a gross line: the gross less its rounded net, so net and tax always add up
        /// to the gross.
        /// </summary>
        public static decimal CalculateTaxAmountFromGross(decimal grossAmount, int quantity, decimal taxRate)
        {
            return SafeRound(grossAmount * quantity, 2) - CalculateNetAmountFromGross(grossAmount, quantity, taxRate);
        }
    }
}
