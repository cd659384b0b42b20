/*
 * Contract for deriving a decimal from a base amount by percentage, by fixed amount, or by
 * neither.
 */
namespace MeldaRen.Core.Utilities
{
    public interface IConvertTo
    {
        decimal FromPercentage(decimal baseAmount, decimal percentage);

        decimal FromAmount(decimal baseAmount, decimal amount);

        decimal FromNone();
    }
}
