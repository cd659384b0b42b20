/*
 * Declares area names as public const strings, a second set of keys beside
 * ApplicationConfigProperties. Nothing in this class links an area to the properties it might
 * hold; any such pairing is made by the code that reads them. Several values repeat each other or
 * match other classes' keys exactly, which matters because C# string comparison is ordinal and
 * case-sensitive.
 */
namespace MeldaRen.Core.Utilities
{
    public static class Areas
    {
        public const string USMSettings = "USMSettings";
        public const string DatabasSettings = "DatabasSettings";
        public const string DisplayOptions = "DisplayOptions";
        public const string GoogleAnalytics = "GoogleAnalytics";
        public const string EmailSettings = "EmailSettings";
        public const string SiteSettings = "SiteSettings";
        public const string AppConfigurations = "AppConfigurations";
        public const string GeneralSettingsBookings = "GeneralSettingsBookings";
        public const string TaxCode = "TaxCode";
        /// <summary>
        /// PcId stores PCID in capitals, while ApplicationConfigProperties.PCID is the lowercase
        /// pcid.
        /// </summary>
        public const string PcId = "PCID";
        /// <summary>
        /// FutureBookingDays, and AllowedLoginAttempts below, hold the same text as the
        /// ApplicationConfigProperties keys of those names. The same string can be an area here and
        /// a property there.
        /// </summary>
        public const string FutureBookingDays = "FutureBookingDays";
        public const string SiteList = "SiteList";
        public const string AllBookableActivities = "AllBookableActivities";
        public const string BookableActivities = "BookableActivities";
        public const string AllowNegativeUsageCount = "AllowNegativeUsageCount";
        public const string Settings = "Settings";
        public const string MaxLength = "MaxLength";
        public const string LengthException = "LengthException";
        public const string EventLog = "EventLog";
        public const string MemberRetrieveAccess = "MemberRetrieveAccess";
        public const string MemberEditAccess = "MemberEditAccess";
        public const string MemberCreateRequiredParts = "MemberCreateRequiredParts";
        public const string BookingConfigurations = "BookingConfigurations";
        public const string BookingConfigInfo = "BookingConfigInfo";
        public const string AllowedLoginAttempts = "AllowedLoginAttempts";
        public const string UserLogins = "UserLogins";
        public const string WizardSteps = "WizardSteps";
        public const string CurrentTheme = "CurrentTheme";
        public const string CurrentCulture = "CurrentCulture";
        public const string Payments = "Payments";
        public const string MeldarenDemo = "MeldarenDemo";
        public const string Subscriptions = "Subscriptions";
        public const string OfficeOnly = "OfficeOnly";
        public const string ProviderSettings = "ProviderSettings";
        public const string DirectDebitLookUpSettings = "DirectDebitLookUpSettings";
        public const string PaymentLogos = "PaymentLogos";
        public const string FinishPageLogos = "FinishPageLogos";
        public const string CompanyInfo = "CompanyInfo";
        public const string DirectDebitSettings = "DirectDebitSettings";
        public const string SMTP = "SMTP";
        public const string URLList = "URLList";
        public const string Capita = "Capita";
        public const string Civica = "Civica";
        /// <summary>
        /// CivicaTaxCode is the same string as TaxCode above, so the two constants cannot be told
        /// apart once passed as text.
        /// </summary>
        public const string CivicaTaxCode = "TaxCode";
        public const string PayPal = "PayPal";
        public const string WorldPay = "WorldPay";
        public const string Paris = "Paris";
        /// <summary>
        /// WPM stores the mixed-case Wpm, unlike the all-lowercase wpm keys in
        /// ApplicationConfigProperties.
        /// </summary>
        public const string WPM = "Wpm";
        public const string WaitingLists = "WaitingLists";
        public const string VATCodes = "VATCodes";
        /// <summary>
        /// The MWS-prefixed areas keep the prefix in their values, unlike the AWS-prefixed ones at
        /// the end.
        /// </summary>
        public const string MWSEntryPoints = "MWSEntryPoints";
        public const string MWSPaymentMethod = "MWSPaymentMethod";
        public const string MWSEFTDates = "MWSEFTDates";
        public const string MWSPaymentManager = "MWSPaymentManager";
        public const string MWSWhitelistSettings = "MWSWhitelistSettings";
        public const string Security = "Security";

        /// <summary>
        /// The AWS-prefixed areas drop the prefix, so AWSSettings equals Settings, AWSPayments
        /// equals Payments and AWSBookingConfigInfo equals BookingConfigInfo. Only the constant
        /// name differs.
        /// </summary>
        public const string AWSSettings = "Settings";
        public const string AWSPaymentManager = "PaymentManager";
        public const string AWSRegistration = "Registration";
        public const string AWSPayments = "Payments";
        public const string AWSBookingConfigInfo = "BookingConfigInfo";
        public const string AWSAdminSettings = "AdminSettings";
        public const string AWSActivityPriceDescription = "ActivityPriceDescription";
        public const string AWSMyBookingMessages = "MyBookingMessages";

        //Member Capture Settings
        public const string MemberCaptureSettings = "MemberCaptureSettings";
    }
}
