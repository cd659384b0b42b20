/*
 * Declares category names as public const strings, a third key set. SiteSettings, EmailSettings
 * and USMSettings repeat the text of the Areas constants with those names, so a bare string does
 * not show which class it came from.
 */
namespace MeldaRen.Core.Utilities
{
    public static class Categories
    {
        public const string GeneralSettings = "GeneralSettings";
        public const string Bookings = "Bookings";
        public const string BookingSettings = "BookingSettings";
        public const string SubscriptionSettings = "SubscriptionSettings";
        public const string PaymentSettings = "PaymentSettings";
        public const string RegistrationSettings = "RegistrationSettings";
        /// <summary>
        /// PcIdSettings stores PCIDSettings, with PCID in capitals.
        /// </summary>
        public const string PcIdSettings = "PCIDSettings";
        public const string SiteSettings = "SiteSettings";
        public const string MemberSettings = "MemberSettings";
        public const string DirectDebit = "DirectDebit";
        public const string EmailSettings = "EmailSettings";
        public const string DefaultSettings = "DefaultSettings";
        public const string USMSettings = "USMSettings";
        public const string PaymentInterfaceSettings = "PaymentInterfaceSettings";
        public const string EntryPointSettings = "EntryPointSettings";
        public const string MWSPaymentMethodSettings = "MWSPaymentMethodSettings";
        public const string MWSEFTDatesSettings = "MWSEFTDatesSettings";
    }
}
