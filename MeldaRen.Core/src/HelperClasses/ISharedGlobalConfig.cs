/*
 * Exposes global switches and settings for loyalty points, cashless payment, prospects and a
 * terms-and-conditions URL.
 */
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.HelperClasses
{
    public interface ISharedGlobalConfig
    {
        bool IsLoyaltyEnabled();
        string LoyaltyName();
        /// <summary>
        /// Takes a point count and returns a decimal amount, while LoyaltyPointValue takes no
        /// count.
        /// </summary>
        decimal LoyaltyPointsValue(int points);
        decimal LoyaltyPointValue();
        string LoyaltyPointsProduct();
        string LoyaltyPointsPaymentMethod();

        bool IsCashlessEnabled(ApplicationFacingType facingType = ApplicationFacingType.MemberFacing);
        string CashlessPaymentMethod();

        bool IsProspectEnabled();
        string GetTermsAndConditionsURLForRCP();
    }
}
