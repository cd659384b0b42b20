/*
 * Restriction kinds for subscription purchase, with message keys for two of them.
 */
namespace MeldaRen.Core.Constants.Subscriptions
{
    public enum SubRestriction
    {
        None,
        Gender,
        PurchaseNotAllowed,
        AllRestrictionsApply
    }

    public static class SubTypeRestrictionMessages
    {
        /// <summary>
        /// Each key's string is its own name.
        /// </summary>
        public const string GenderRestriction = "GenderRestriction";
        public const string PurchaseNotAllowedRestriction = "PurchaseNotAllowedRestriction";
    }
}
