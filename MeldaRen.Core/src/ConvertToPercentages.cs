/*
 * Converts a discount given as a percentage or an amount into one of four output forms, chosen by
 * ConverterFactory from a DiscountType. Each converter implements IConvertTo, so a caller asks the
 * factory once and then calls FromPercentage, FromAmount or FromNone without branching on the
 * type.
 */
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Utilities
{
    public static class ConverterFactory
    {
        public static IConvertTo Create(DiscountType type)
        {
            switch (type)
            {
                case DiscountType.Percentage:
                    return new ConvertToPercentage();
                case DiscountType.Amount:
                    return new ConvertToAmount();
                case DiscountType.Fix:
                    return new ConvertToFix();
                case DiscountType.FixMemberPrice:
                    return new ConvertToFixMemberPrice();
            }
            // Any DiscountType not matched above yields null, so callers must check before use.
            return null;
        }
    }

    class ConvertToFixMemberPrice : IConvertTo
    {
        public decimal FromPercentage(decimal baseAmount, decimal percentage)
        {
            // The percentage is ignored and the base is returned unchanged: FromPercentage(200,
            // 10) gives 200.
            return baseAmount;
        }

        public decimal FromAmount(decimal baseAmount, decimal amount)
        {
            return baseAmount - amount;
        }

        public decimal FromNone()
        {
            return 0M;
        }
    }

    public class ConvertToAmount : IConvertTo
    {
        public decimal FromPercentage(decimal baseAmount, decimal percentage)
        {
            return baseAmount*percentage/100M;
        }

        public decimal FromAmount(decimal baseAmount, decimal amount)
        {
            return amount;
        }

        public decimal FromNone()
        {
            return 0M;
        }
    }

    public class ConvertToFix : IConvertTo
    {
        public decimal FromPercentage(decimal baseAmount, decimal percentage)
        {
            // Gives the price left after the discount: FromPercentage(200, 10) gives 200 - 20 =
            // 180.
            return baseAmount - (baseAmount*percentage/100M);
        }

        public decimal FromAmount(decimal baseAmount, decimal amount)
        {
            return baseAmount - amount;
        }

        public decimal FromNone()
        {
            return 0M;
        }
    }

    public class ConvertToPercentage : IConvertTo
    {
        public decimal FromPercentage(decimal baseAmount, decimal percentage)
        {
            return percentage;
        }

        public decimal FromAmount(decimal baseAmount, decimal amount)
        {
            // Expresses the amount as a share of the base: FromAmount(200, 50) gives 25. A base of
            // 0 throws DivideByZeroException.
            return (amount/baseAmount)*100M;
        }

        public decimal FromNone()
        {
            return 0M;
        }
    }
}
