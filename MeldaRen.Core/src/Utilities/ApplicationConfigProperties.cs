/*
 * Declares the text keys that name individual settings as public const strings, grouped only by
 * comments and #region markers, with no logic of its own. Each member is a compile-time constant,
 * so its value is copied into every assembly that uses it, and an edit here reaches those callers
 * only after they are rebuilt. Values mix PascalCase, camelCase and all-lowercase, several differ
 * from their constant's name, and some strings repeat under different constants. This matters
 * because C# string equality is ordinal and case-sensitive.
 */
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// Being static, the class cannot be instantiated or inherited. Because every member is const,
    /// any of them can serve as a switch case label or an attribute argument, which a static
    /// readonly field could not.
    /// </summary>
    public static class ApplicationConfigProperties
    {
        #region Themes Constants
        /// <summary>
        /// The Themes Constants region opened above encloses every constant down to the end of the
        /// class, not just theme settings. Regions only fold text in the editor and have no effect
        /// on the compiled code.
        /// </summary>
        public const string SubConfirmationTemplate = "SubConfirmationTemplate";

        public const string AccountAdaptorTwoPass = "AccountAdaptorTwoPass";
        public const string AccountName = "AccountName";
        /// <summary>
        /// AccountName, AccountPassword and Signature carry only the key text, never the
        /// credentials themselves. The values they name come from whatever store the reading code
        /// queries.
        /// </summary>
        public const string AccountPassword = "AccountPassword";
        public const string Signature = "Signature";
        public const string CurrencyCode = "CurrencyCode";

        /// <summary>
        /// LiveURL and SandBoxURL have no provider prefix in name or value, unlike WorldPayLiveURL
        /// and WpmLiveURL further down. Only their position near EnablePayPalLive groups them with
        /// it.
        /// </summary>
        public const string LiveURL = "LiveURL";
        public const string SandBoxURL = "SandBoxURL";

        public const string EnablePayPalLive = "EnablePayPalLive";

        // Civica & CC
        public const string Plus2Code = "Plus2Code";

        public const string CivicaCode = "CivicaCode";
        /// <summary>
        /// TotalDelayMinutes and CutOffMinutes name minute counts, but the constants hold only key
        /// text. Parsing the stored value into a number, and handling a missing or non-numeric
        /// entry, is left to the reading code.
        /// </summary>
        public const string TotalDelayMinutes = "TotalDelayMinutes";
        public const string CutOffMinutes = "CutOffMinutes";

        /// <summary>
        /// OnlineSites and DefaultSite are all lowercase, unlike their neighbours. DefaultSite
        /// (defaultsite) is a different string from DefaultSiteId (DefaultSiteId) and
        /// AWSDefaultSiteID (DefaultSiteID), so none of the three can stand in for another.
        /// </summary>
        public const string OnlineSites = "onlinesites";
        public const string DefaultSite = "defaultsite";

        //Event logging
        public const string EventIdForLogging = "EventIdForLogging";
        /// <summary>
        /// EventIdForLogging and MinutesForLogging are separate from EventId further down, whose
        /// value is the camelCase eventID.
        /// </summary>
        public const string MinutesForLogging = "MinutesForLogging";

        //secify the publishing settings
        public const string DatabaseName = "DatabaseName";

        public const string DatabaseServer = "DatabaseServer";
        public const string DatabaseUser = "DatabaseUser";
        public const string DatabasePassword = "DatabasePassword";
        public const string ForwardPort = "ForwardPort";
        /// <summary>
        /// The value capitalises SSL (ForceSiteToUseSSL) although the constant name writes Ssl, so
        /// searching stored configuration by the constant's name will not find it. EnableSSL below
        /// is a separate key.
        /// </summary>
        public const string ForceSiteToUseSsl = "ForceSiteToUseSSL";
        public const string UsePortForwarding = "UsePortForwarding";
        public const string EnableCaching = "EnableCaching";

        //display options
        //message to show when sql check symbol
        public const string SqlCheckMediumCount = "SqlCheckMediumCount";

        /// <summary>
        /// SqlCheckSevereCount and SqlCheckMediumCount above are two separate keys. Nothing here
        /// sets their order or checks that one threshold lies above the other.
        /// </summary>
        public const string SqlCheckSevereCount = "SqlCheckSevereCount";
        public const string EnableCallCentre = "EnableCallCentre";

        //List available themes
        public const string Theme = "Theme";

        public const string Titles = "Titles";

        //Language Options
        public const string Languagesettingvisible = "Languagesettingvisible";
        /// <summary>
        /// DefaultCulture is its own key, distinct from Culture further down (whose value is the
        /// lowercase culture) and from Areas.CurrentCulture.
        /// </summary>
        public const string DefaultCulture = "DefaultCulture";
        public const string DefaultCountry = "DefaultCountry";
        public const string PrimaryLanguage = "PrimaryLanguage";
        /// <summary>
        /// SecondaryLanguage and SecondaryLanguageNativeText use the word Secondary, while the many
        /// language-variant keys below use SecondLanguage. A text search on one spelling misses the
        /// other.
        /// </summary>
        public const string SecondaryLanguage = "SecondaryLanguage";
        public const string SecondaryLanguageNativeText = "SecondaryLanguageNativeText";
        public const string Demo = "Demo";
        public const string Beta = "Beta";
        public const string ShowW3CButons = "ShowW3CButons";

        //Google Analysis
        public const string EnableGoogleAnalytics = "EnableGoogleAnalytics";

        /// <summary>
        /// AccountId and Domain are short generic keys. AccountId is not the same string as
        /// WebOnlineAuthAccountId (WebOnlineAuthAccountID) or the camelCase UserId (userID).
        /// </summary>
        public const string AccountId = "AccountId";
        public const string Domain = "Domain";
        public const string SingleDomain = "SingleDomain";
        public const string SingleWithMultipleSubDomains = "SingleWithMultipleSubDomains";
        public const string MultipleTopLevelDomains = "MultipleTopLevelDomains";

        public const string EnableCaptcha = "EnableCaptcha";
        public const string ShowRetypeEmail = "ShowRetypeEmail";
        public const string ShowDOBOnInitialMemberSection = "ShowDOBOnInitialMemberSection";

        //Stop Double Storage
        public const string MemberIdentificationType = "MemberIdentificationType";

        /// <summary>
        /// MemberIdentificationType and MemberValidationType are distinct from AWSValidationType,
        /// whose value drops both the prefix and Member and is just ValidationType.
        /// </summary>
        public const string MemberValidationType = "MemberValidationType";

        //USM
        public const string ID = "id";

        public const string AppName = "AppName";
        public const string BookableActivityGroupIds = "BookableActivityGroupIds";
        public const string BookableActivityIds = "BookableActivityIds";

        /// <summary>
        /// From CardId down to AdditionalCards most values are camelCase; LengthException is the
        /// PascalCase exception. The Id-suffixed ones (cardID, loginID, preferredLockerID,
        /// priceLevelID, siteID, statusID, titleID, userID, eventID) write ID in capitals where the
        /// constant names write Id.
        /// </summary>
        public const string CardId = "cardID";
        public const string FirstNames = "firstNames";
        public const string HomeCountry = "homeCountry";
        public const string HomeEmail = "homeEmail";
        public const string HomeFax = "homeFax";
        public const string HomeLocality = "homeLocality";
        public const string Homeproperty = "homeproperty";
        /// <summary>
        /// The constant is named HomePostCode, but its value is homePostcode with a lowercase c,
        /// matching WorkPostcode (workPostcode).
        /// </summary>
        public const string HomePostCode = "homePostcode";
        public const string HomeRegion = "homeRegion";
        public const string HomeStreet = "homeStreet";
        public const string HomeTelephone = "homeTelephone";
        /// <summary>
        /// Each telephone key has a TAPI twin (homeTelephoneTAPI, mobileTelephoneTAPI,
        /// workTelephoneTAPI), whose constant name writes Tapi. Each twin is a separate key from
        /// its plain telephone key.
        /// </summary>
        public const string HomeTelephoneTapi = "homeTelephoneTAPI";
        public const string HomeTown = "homeTown";
        public const string HotListCard = "hotlistCard";
        public const string InheritCcWorkAddress = "inheritCCWorkAddress";
        public const string InheritHomeAddress = "inheritHomeAddress";
        public const string InheritWorkAddress = "inheritWorkAddress";
        public const string LastName = "lastName";
        public const string LoginId = "loginID";
        public const string MobileTelephone = "mobileTelephone";
        public const string MobileTelephoneTapi = "mobileTelephoneTAPI";
        public const string Password = "password";
        public const string PreferredLockerId = "preferredLockerID";
        public const string PriceLevelId = "priceLevelID";
        public const string Salutation = "salutation";
        /// <summary>
        /// SiteId is siteID, SiteIdBooking in the PCID block is SiteId, and DefaultSiteId is
        /// DefaultSiteId. Under ordinal comparison these are three different keys.
        /// </summary>
        public const string SiteId = "siteID";
        public const string StatusId = "statusID";
        public const string TitleId = "titleID";
        public const string UserId = "userID";
        public const string WorkCompany = "workCompany";
        public const string WorkCountry = "workCountry";
        public const string WorkDepartment = "workDepartment";
        public const string WorkEmail = "workEmail";
        public const string WorkFax = "workFax";
        public const string WorkJobTitle = "workJobTitle";
        public const string WorkLocality = "workLocality";
        public const string WorkPostcode = "workPostcode";
        public const string WorkProperty = "workProperty";
        public const string WorkRegion = "workRegion";
        public const string WorkStreet = "workStreet";
        public const string WorkTelephone = "workTelephone";
        public const string WorkTelephoneExtension = "workTelephoneExtension";
        public const string WorkTelephoneTapi = "workTelephoneTAPI";
        public const string WorkTown = "workTown";
        public const string WorkContactDetails = "workContactDetails";
        /// <summary>
        /// LengthException is the same string as Areas.LengthException. Identical const strings
        /// compare equal, so a receiver cannot tell which class a key came from.
        /// </summary>
        public const string LengthException = "LengthException";
        public const string EventId = "eventID";

        public const string ConnectAndKioskDetails = "connectAndKioskDetails";

        public const string CorporateDetails = "corporateDetails";
        public const string History = "history";
        public const string HomeContactDetails = "homeContactDetails";
        public const string Main = "main";
        public const string MembersPreferences = "membersPreferences";
        public const string OtherDetails = "otherDetails";
        public const string UserFields = "userFields";
        public const string AdditionalCards = "additionalCards";

        //Facebook settings
        public const string ClubDescription = "ClubDescription";

        /// <summary>
        /// The constant names write FaceBook, but both values write Facebook (FacebookAppName,
        /// FacebookPassword). ClubDescription above has no such prefix.
        /// </summary>
        public const string FaceBookAppName = "FacebookAppName";
        public const string FaceBookPassword = "FacebookPassword";

        //setting booking options
        //Future booking days
        public const string FutureBookingDays = "FutureBookingDays";

        public const string ReturnUsageOnCancel = "ReturnUsageOnCancel";
        /// <summary>
        /// AllowedLoginAttempts is the same string as AWSLoginAttempts and
        /// Areas.AllowedLoginAttempts. All three are interchangeable wherever only the text is
        /// compared.
        /// </summary>
        public const string AllowedLoginAttempts = "AllowedLoginAttempts";
        /// <summary>
        /// BookingsCutOffPeriod and BookingsCutOffType include an s (Bookings). The AWS pair
        /// AWSCutOffPeriod and AWSCutOffType lack it (BookingCutOffPeriod, BookingCutOffType), so
        /// they are different keys.
        /// </summary>
        public const string BookingsCutOffPeriod = "BookingsCutOffPeriod";
        public const string BookingsCutOffType = "BookingsCutOffType";
        /// <summary>
        /// CancellationCutOffPeriod and MoveCutOffPeriod are separate from AWSCancelCutOffPeriod,
        /// whose value is CancelCutOffPeriod.
        /// </summary>
        public const string CancellationCutOffPeriod = "CancellationCutOffPeriod";
        public const string MoveCutOffPeriod = "MoveCutOffPeriod";

        //Setting for PCID
        public const string SiteIdBooking = "SiteId";

        /// <summary>
        /// From SiteList to MaxReturnedRows the values are all lowercase, except the mixed-case
        /// allowNegativeusagecount. The matching Areas entries (SiteList, PCID,
        /// AllowNegativeUsageCount) use other casing and are different strings.
        /// </summary>
        public const string SiteList = "sitelist";
        /// <summary>
        /// PCID is pcid. The related OnlineReg2PCID stores JoinAtHomePCID and AWSPCID stores
        /// AWSPcID, so all three are distinct.
        /// </summary>
        public const string PCID = "pcid";
        public const string AllowNegativeUsageCount = "allowNegativeusagecount";
        public const string AppId = "appid";
        public const string UserName = "username";
        public const string Sequence = "sequence";
        public const string Culture = "culture";
        public const string MaxReturnedRows = "maxreturnedrows";
        public const string DefaultProvider = "DefaultProvider";

        /// <summary>
        /// The stored keys drop the Meldaren prefix. FundCode, PortalURL and ReturnURL also appear
        /// below with different casing: "fundCode", "Portalurl" and "returnURL".
        /// </summary>
        public const string MeldarenFundCode = "FundCode";
        public const string MeldarenPortalUrl = "PortalURL";
        /// <summary>
        /// MeldarenReturnText and MeldarenVatCode have no differently cased twin elsewhere in the
        /// class, unlike the three keys named above.
        /// </summary>
        public const string MeldarenReturnText = "ReturnText";
        public const string MeldarenReturnUrl = "ReturnURL";
        public const string MeldarenVatCode = "VatCode";

        //PIN Request URLs
        public const string OriginatorsId = "OriginatorsId";

        public const string MinContractIterationsDaily = "MinContractIterationsDaily";
        /// <summary>
        /// MinContractIterationsDaily, FortNightly, Monthly and Weekly are four separate keys, one
        /// per period. FortNightly has a capital N in both name and value.
        /// </summary>
        public const string MinContractIterationsFortNightly = "MinContractIterationsFortNightly";
        public const string MinContractIterationsMonthly = "MinContractIterationsMonthly";
        public const string MinContractIterationsWeekly = "MinContractIterationsWeekly";

        public const string AllowRegisteredMember = "AllowRegisteredMember";
        public const string AllowRegisteredMemberPurchase = "AllowRegisteredMemberPurchase";
        public const string SignupConnectMember = "SignupConnectMember";
        public const string SendUserConnectDetailsOnSignup = "SendUserConnectDetailsOnSignup";
        /// <summary>
        /// PhoneLookupUserID and PhoneLookupPassword sit beside ProviderLookupUserID and
        /// ProviderLookupPassword below. The two pairs are separate keys.
        /// </summary>
        public const string PhoneLookupProvider = "PhoneLookupProvider";
        public const string PhoneLookupUserID = "PhoneLookupUserID";
        public const string PhoneLookupPassword = "PhoneLookupPassword";
        public const string DirectDebitLookupProvider = "DirectDebitLookupProvider";
        public const string DirectDebitLookupLicenseKey = "DirectDebitLookupLicenseKey";
        /// <summary>
        /// DirectDebitAccountRegularExpression, like PhoneRegularExpression,
        /// MobileRegularExpression and EmailValidationExpression, names where a pattern is stored,
        /// not the pattern itself. The pattern text is whatever the configuration store returns.
        /// </summary>
        public const string DirectDebitAccountRegularExpression = "DirectDebitAccountRegularExpression";

        public const string ProviderName = "ProviderName";

        public const string ProviderLookupUserID = "ProviderLookupUserID";
        public const string ProviderLookupPassword = "ProviderLookupPassword";
        public const string ProviderLookupProfileGuid = "ProviderLookupProfileGuid";
        /// <summary>
        /// IsPhoneLookupTestMode, IsAddressLookupTestMode, IsMobileLookupTestMode and
        /// IsDirectDebitTestMode are four independent flags. Nothing here keeps them in step.
        /// </summary>
        public const string IsPhoneLookupTestMode = "IsPhoneLookupTestMode";
        public const string IsAddressLookupTestMode = "IsAddressLookupTestMode";
        public const string IsMobileLookupTestMode = "IsMobileLookupTestMode";
        public const string PhoneRegularExpression = "PhoneRegularExpression";
        public const string MobileRegularExpression = "MobileRegularExpression";

        public const string DirectDebitLookupProdReference = "DirectDebitLookupProdReference";
        public const string DirectDebitLookupUserName = "DirectDebitLookupUserName";
        public const string DirectDebitLookupPassword = "DirectDebitLookupPassword";
        public const string IsDirectDebitTestMode = "IsDirectDebitTestMode";

        /// <summary>
        /// This parameter is used only on CU web sites to enforce user not to submit multiple DD transactions due to SlowBank transfer.
        /// </summary>
        public const string AllowMultipleDirectDebitSubscriptions = "AllowMultipleDirectDebitSubscriptions";

        // Urls
        public const string PasswordForgotEmailTemplate = "PasswordForgotEmailTemplate";

        /// <summary>
        /// PasswordForgotEmailTemplate and NewMemberEmailTemplate come under a comment reading
        /// Urls. The block that follows also holds one-word keys such as Name, Address, Email and
        /// Description, so that comment does not describe every entry.
        /// </summary>
        public const string NewMemberEmailTemplate = "NewMemberEmailTemplate";
        public const string LogoURL = "LogoURL";
        public const string Description = "Description";
        public const string LinkURL = "LinkURL";
        public const string LogoToolTip = "LogoToolTip";
        public const string Name = "Name";
        public const string Address = "Address";
        public const string Email = "Email";
        public const string MembershipDetailsEmail = "MembershipDetailsEmail";
        public const string PINRequestAndBookOnlineEmail = "PINRequestAndBookOnlineEmail";
        public const string DuplicateMemberEmail = "DuplicateMemberEmail";
        public const string ForgotIdEmail = "ForgotIdEmail";
        public const string ForgotPINPasswordEmail = "ForgotPINPasswordEmail";
        public const string PINPasswordResetEmail = "PINPasswordResetEmail";
        public const string DirectDebitInstructions = "DirectDebitInstructions";
        public const string DirectDebitUpdate = "DirectDebitUpdate";
        public const string AdditionalMemberEmail = "AdditionalMemberEmail";
        public const string EnableAdditionalMembers = "EnableAdditionalMembers";
        /// <summary>
        /// SendPinRequestEmail and SendRegistrationOnlyEmail are separate keys from
        /// PINRequestAndBookOnlineEmail and RegistrationOnlyEmail further down. Note Pin versus PIN
        /// in the values.
        /// </summary>
        public const string SendPinRequestEmail = "SendPinRequestEmail";
        public const string SendRegistrationOnlyEmail = "SendRegistrationOnlyEmail";

        //Direct Debit
        public const string DirectDebitRefNumber = "DirectDebitRefNumber";

        public const string DirectDebitOINNumber = "DirectDebitOINNumber";
        /// <summary>
        /// DirectDebitWorkDays and DirectDebitMinWorkDays are two independent keys. Nothing here
        /// requires the minimum to be at or below the other value.
        /// </summary>
        public const string DirectDebitWorkDays = "DirectDebitWorkDays";
        public const string DirectDebitMinWorkDays = "DirectDebitMinWorkDays";

        public const string EnableCommideaLive = "EnableCommideaLive";
        /// <summary>
        /// The Gateway and PayerAuth keys each come as a Live and Test pair, next to the separate
        /// EnableCommideaLive flag.
        /// </summary>
        public const string CommideaLiveGateway = "CommideaLiveGateway";
        public const string CommideaTestGateway = "CommideaTestGateway";
        public const string CommideaLivePayerAuth = "CommideaLivePayerAuth";
        public const string CommideaTestPayerAuth = "CommideaTestPayerAuth";

        //Email Server Settings
        public const string Host = "Host";

        /// <summary>
        /// Host, Port, UseDefaultCredentials, EmailUserName, EmailPassword, FromEmail and
        /// EnableSSL, along with DeliveryMethod and PickupDirectoryLocation further down, match by
        /// name the parameters of IEmail.SendEmail. Its port is an int, enableSSL a bool and
        /// deliveryMethod an SmtpDeliveryMethod, so stored text must be converted before the call.
        /// </summary>
        public const string Port = "Port";
        public const string UseDefaultCredentials = "UseDefaultCredentials";
        public const string EmailUserName = "EmailUserName";
        public const string EmailPassword = "EmailPassword";
        public const string FromEmail = "FromEmail";
        public const string EnableSSL = "EnableSSL";

        //Urls
        public const string GetPinNumberURL = "GetPinNumberURL";

        public const string OnlineBookingURL = "OnlineBookingURL";
        public const string DuplicateMemberURL = "DuplicateMemberURL";
        public const string ChangePinURL = "ChangePinURL";
        public const string Phone = "Phone";

        ////Additional Member Tandc Statement
        public const string ContractTAndCStatement = "ContractTAndCStatement";

        /// <summary>
        /// The T and C statements, health questionnaire and privacy policy follow one pattern: a
        /// base key, a SecondLanguage variant and a Link variant. The internal and third-party
        /// marketing texts have the first two but no Link variant.
        /// </summary>
        public const string ContractTAndCStatementSecondLanguage = "ContractTAndCStatementSecondLanguage";
        public const string ContractTAndCStatementLink = "ContractTAndCStatementLink";

        //Additional Member Three mode of Pay Tandc Statement
        public const string PayGoTAndCStatement = "PayGoTAndCStatement";

        public const string PayGoTAndCStatementSecondLanguage = "PayGoTAndCStatementSecondLanguage";
        public const string PayGoTAndCStatementLink = "PayGoTAndCStatementLink";

        //Additional Member Health Questionnaire
        public const string ShowHealthQuestionnaire = "ShowHealthQuestionnaire";

        public const string HealthQuestionnaireStatement = "HealthQuestionnaireStatement";
        public const string HealthQuestionnaireStatementSecondLanguage = "HealthQuestionnaireStatementSecondLanguage";
        public const string HealthQuestionnaireStatementLink = "HealthQuestionnaireStatementLink";
        public const string HealthStatementUserField = "HealthStatementUserField";

        //Additional Member Promotional Consent
        public const string UseGlobalPrivacyPolicy = "UseGlobalPrivacyPolicy";

        public const string PrivacyPolicy = "PrivacyPolicy";
        public const string PrivacyPolicySecondLanguage = "PrivacyPolicySecondLanguage";
        public const string PrivacyPolicyLink = "PrivacyPolicyLink";

        public const string ShowInternalMarketing = "ShowInternalMarketing";

        public const string InternalMarketingText = "InternalMarketingText";
        public const string InternalMarketingTextSecondLanguage = "InternalMarketingTextSecondLanguage";

        public const string ShowThirdPartyMarketing = "ShowThirdPartyMarketing";

        public const string ThirdPartyMarketingText = "ThirdPartyMarketingText";
        public const string ThirdPartyMarketingTextSecondLanguage = "ThirdPartyMarketingTextSecondLanguage";

        //Emails Of Registration/Joining
        public const string PaymentDetailsEmail = "PaymentDetailsEmail";

        /// <summary>
        /// RegistrationOnlyEmail and PaymentDetailsEmail are separate keys from the Send-prefixed
        /// flags above, such as SendRegistrationOnlyEmail.
        /// </summary>
        public const string RegistrationOnlyEmail = "RegistrationOnlyEmail";

        public const string WebOnlineAuth3DSecure = "WebOnlineAuth3DSecure";
        public const string WebOnlineAuthAccountId = "WebOnlineAuthAccountID";
        public const string WebOnlineAuthMerchantId = "WebOnlineAuthMerchantID";
        public const string WebOnlineAuthPasscode = "WebOnlineAuthPasscode";
        public const string WebOnlineAuthHost = "WebOnlineAuthHost";
        /// <summary>
        /// WebOnLineAuthInterface writes OnLine with a capital L in both name and value, while the
        /// other WebOnlineAuth keys write Online. A search with one spelling misses the other.
        /// </summary>
        public const string WebOnLineAuthInterface = "WebOnLineAuthInterface";
        public const string WebOnlineAuthPortNumber = "WebOnlineAuthPortNumber";
        public const string WebOnlineAuthTimeout = "WebOnlineAuthTimeout";
        /// <summary>
        /// OnlineReg2PCID and OnlineReg2UserId store JoinAtHomePCID and JoinAtHomeUserId, so stored
        /// configuration must be searched by those values. AWSJoinAtHomeUrl stores JoinAtHomeUrl.
        /// </summary>
        public const string OnlineReg2PCID = "JoinAtHomePCID";
        public const string StartDateLookaheadPeriod = "StartDateLookaheadPeriod";
        public const string WebAvsRequired = "WebAvsRequired";
        public const string WebCvsRequired = "WebCvsRequired";
        public const string OnlineReg2UserId = "JoinAtHomeUserId";
        public const string IsDefaultAppConfigsEnabled = "IsDefaultAppConfigsEnabled";

        public const string PaymentMethod = "PaymentMethod";

        public const string UserStatus = "UserStatus";
        public const string ShowInitialDetails = "ShowInitialDetails";
        public const string ScreenProfileId = "ScreenProfileId";
        public const string ServerName = "ServerName";
        public const string DeliveryMethod = "DeliveryMethod";

        //WorldPay
        public const string EnableWorldPayLive = "EnableWorldPayLive";

        public const string LogWorldPay = "LogWorldPay";

        /// <summary>
        /// EnableWorldPayLive and LogWorldPay are PascalCase, but the currency and URL keys after
        /// them start in lowercase (worldpaycurrency, worldpayLiveURL, worldpayTestURL).
        /// </summary>
        public const string WorldPayCurrency = "worldpaycurrency";
        public const string WorldPayLiveURL = "worldpayLiveURL";
        public const string WorldPayTestURL = "worldpayTestURL";

        /// <summary>
        /// Header and footer each have a Text key and a Description key, plus SecondLanguage
        /// variants of both, four keys apiece.
        /// </summary>
        public const string HeaderText = "HeaderText";
        public const string HeaderSecondLanguageText = "HeaderSecondLanguageText";
        public const string HeaderDescription = "HeaderDescription";
        public const string HeaderSecondLanguageDescription = "HeaderSecondLanguageDescription";

        public const string FooterText = "FooterText";
        public const string FooterSecondLanguageText = "FooterSecondLanguageText";
        public const string FooterDescription = "FooterDescription";
        public const string FooterSecondLanguageDescription = "FooterSecondLanguageDescription";

        //WPM
        public const string EnableWpmLive = "enablewpmlive";

        /// <summary>
        /// From EnableWpmLive on, all five Wpm values are lowercase (enablewpmlive, logwpm,
        /// wpmcurrency, wpmliveurl, wpmtesturl), while Areas.WPM is Wpm.
        /// </summary>
        public const string LogWpm = "logwpm";

        public const string WpmCurrency = "wpmcurrency";
        public const string WpmLiveURL = "wpmliveurl";
        public const string WpmTestURL = "wpmtesturl";
        //MemberProfileOtherFieds

        public const string MemberProfileOtherFieldsText = "MemberProfileOtherFieldsText";

        //REGISTRATION SERVICE
        //Service, V1, V2 Settings
        //Token
        public const string TokenTimeOutInMinutes = "TokenTimeOutInMinutes";

        //Direct Debit
        public const string DirectDebitProviderUrl = "DirectDebitProviderUrl";

        //Pass true to indicate the detailed description of payments made
        public const string DetailedPayments = "detailedPayments";

        //Pass the Source code
        public const string Source = "source";

        //Portal URL to post payment charges details
        public const string PortalURL = "Portalurl";

        //Language property in the return URL on CUML
        public const string Language = "language";

        /// <summary>
        /// ApplySurcharge is lowercase and the URL keys after it are camelCase (returnURL, backURL,
        /// cancelURL, namespaceURL), unlike the PascalCase LiveURL and LogoURL keys above.
        /// </summary>
        public const string ApplySurcharge = "applysurcharge";
        public const string ReturnURL = "returnURL";
        public const string BackURL = "backURL";
        public const string CancelURL = "cancelURL";
        public const string NamespaceURL = "namespaceURL";
        public const string FundCode = "fundCode";
        public const string FundName = "fundName";
        /// <summary>
        /// Plus2ReferenceFormat is camelCase while CustomReferenceFormat is PascalCase. The two
        /// reference-format keys differ in first-letter case as well as in prefix.
        /// </summary>
        public const string Plus2ReferenceFormat = "plus2ReferenceFormat";
        public const string CustomReferenceFormat = "CustomReferenceFormat";

        //PIN Generation Type
        public const string Mode = "mode";

        public const string PickupDirectoryLocation = "PickupDirectoryLocation";

        /// <summary>
        /// ForcePriceLevelChange and ForceStatusChange are camelCase, but their exclusion lists,
        /// PriceLevelChangeExclusions and StatusChangeExclusions, are PascalCase.
        /// </summary>
        public const string ForcePriceLevelChange = "forcePriceLevelChange";

        public const string ForceStatusChange = "forceStatusChange";

        public const string PriceLevelChangeExclusions = "PriceLevelChangeExclusions";
        public const string StatusChangeExclusions = "StatusChangeExclusions";
        /// <summary>
        /// RegisterOnlyFlowProperty stores only RegisterOnly, without the FlowProperty part of its
        /// name.
        /// </summary>
        public const string RegisterOnlyFlowProperty = "RegisterOnly";
        public const string AllowSubscriptionRenewals = "AllowSubscriptionRenewals";

        public const string WSEntryPointID = "WSEntryPointID";

        public const string EmailValidationExpression = "EmailValidationExpression";
        public const string EmailValidationMode = "EmailValidationMode";

        public const string DirectDebitInstructionLocation = "DirectDebitInstructionLocation";
        /// <summary>
        /// DirectDebitPdfTemplate stores DirectDebitPDFTemplate, with PDF in capitals.
        /// DirectDebitInstructionLocation above is a separate key.
        /// </summary>
        public const string DirectDebitPdfTemplate = "DirectDebitPDFTemplate";

        public const string WSPaymentMethod = "WSPaymentMethod";

        public const string RollMembershipRenewal = "RollMembershipRenewal";

        public const string NumberOfEFTDates = "NumberOfEFTDates";

        public const string UseRealCutOffDate = "UseRealCutOffDate";

        public const string ShowExpiredSubscriptionPeriod = "ShowExpiredSubscriptionPeriod";

        public const string ShowPrioritySubscriptions = "ShowPrioritySubscriptions";

        public const string ChargeOneOffFeeByDd = "ChargeOneOffFeeByDD";
        public const string SubscriptionTypeGroups = "SubscriptionTypeGroups";

        public const string GracePeriod = "GracePeriod";

        /// <summary>
        /// GracePeriod and EarliestRenewalPeriod are independent keys. Nothing here sets their
        /// units or requires either to be positive.
        /// </summary>
        public const string EarliestRenewalPeriod = "EarliestRenewalPeriod";

        /// <summary>
        /// ChargeProRataOn stores ChargeProRata, without On. The two constants directly after it
        /// hold the short words InitialPayment and FirstDD.
        /// </summary>
        public const string ChargeProRataOn = "ChargeProRata";

        public const string ChargeProRataOnInitialPayment = "InitialPayment";
        public const string ChargeProRataOnFirstDD = "FirstDD";

        /// <summary>
        /// DetailedOneOffPayments is PascalCase, while DetailedPayments above is the camelCase
        /// detailedPayments.
        /// </summary>
        public const string DetailedOneOffPayments = "DetailedOneOffPayments";
        public const string ShowMembershipTerm = "ShowMembershipTerm";

        public const string GlobalConcessionMessage = "GlobalConcessionMessage";

        public const string ShowOfficeOnly = "ShowOfficeOnly";

        public const string AllowOneOffAdjustments = "AllowOneOffAdjustments";

        /// <summary>
        /// UserFieldsToClear is PascalCase and differs from UserFields (userFields) and
        /// HealthStatementUserField, though all three share the words.
        /// </summary>
        public const string UserFieldsToClear = "UserFieldsToClear";

        //Mifare Card ID (UID)
        public const string ShowCardID = "ShowCardID";

        /// <summary>
        /// ShowCardID and CardIDType write ID in capitals, as does CardId's value cardID, but the
        /// three are separate keys.
        /// </summary>
        public const string CardIDType = "CardIDType";
        #region Mobile Payment Manager

        public const string PaymentManagerUrl = "PaymentManagerUrl";
        public const string PaymentManagerAppId = "PaymentManagerAppId";
        /// <summary>
        /// SecurityUrl stores just Url, the shortest and most generic value in the Mobile Payment
        /// Manager region. Areas.Security is a separate string.
        /// </summary>
        public const string SecurityUrl = "Url";
        #endregion

        /// <summary>
        /// MWS_LoginUserAllowed stores LoginUserAllowed, without the MWS_ part of its name.
        /// </summary>
        public const string MWS_LoginUserAllowed = "LoginUserAllowed";

        #region AWS

        /// <summary>
        /// Most AWS-prefixed constants drop the prefix from their value, so AWSPaymentManagerAppId
        /// and PaymentManagerAppId are the same string, as are AWSFutureBookingDays and
        /// FutureBookingDays. Only AWSPCID (AWSPcID) and AWSBookOnly keep the prefix in their
        /// values.
        /// </summary>
        public const string AWSPaymentManagerAppId = "PaymentManagerAppId";
        public const string AWSPaymentManagerBaseUrl = "PaymentManagerBaseUrl";
        public const string AWSPreferredPaymentProvider = "PreferredPaymentProvider";
        public const string AWSFutureBookingDays = "FutureBookingDays";
        public const string AWSVisibleTillMidnight = "VisibleTillMidnight";
        public const string AWSJoinAtHomeUrl = "JoinAtHomeUrl";

        public const string AWSRequireImmediatePayment = "RequireImmediatePayment";
        public const string AWSAllowSelfRegistration = "AllowSelfRegistration";
        public const string AWSPaymentCompleteReturnUrl = "PaymentCompleteReturnUrl";
        public const string AWSImageUrl = "ImageUrl";

        public const string AWSUserId = "UserId";
        public const string AWSPCID = "AWSPcID";
        public const string AWSBookOnly = "AWSBookOnly";
        public const string AWSValidationType = "ValidationType";
        public const string AWSLoginType = "LoginType";
        public const string AWSAllowMultipleEmailLogins = "AllowMultipleEmailLogins";
        public const string AWSActivityTimeSpan = "ActivityTimeSpan";
        public const string AWSLoginAttempts = "AllowedLoginAttempts";
        public const string AWSDefaultSiteID = "DefaultSiteID";

        public const string AWSUseWaitingList = "UseWaitingList";
        public const string AWSCutOffType = "BookingCutOffType";
        public const string AWSCutOffPeriod = "BookingCutOffPeriod";
        public const string AWSCancellationCutOffType = "BookingCutOffType";
        public const string AWSCancelCutOffPeriod = "CancelCutOffPeriod";
        public const string AWSGenerateUrls = "GenerateUrls";
        public const string AWSPastBookingsPeriod = "PastBookingsPeriod";

        public const string AWSBookedZeroPrice = "BookedZeroPrice";
        public const string AWSBookedPaid = "BookedPaid";
        public const string AWSBookedUnpaid = "BookedUnpaid";
        public const string AWSBookedWaitingList = "BookedWaitingList";
        public const string AWSBookedPaidUsage = "BookedPaidUsage";
        public const string AWSBookedPaidSubscription = "BookedPaidSubscription";

        #endregion

        //Member Capture Settings

        //checkbox can be false, true or use_global_value
        public const string DefaultCheckboxValue = "DefaultCheckboxValue";

        /// <summary>
        /// DefaultPriceLevel and DefaultStatus are separate from the camelCase PriceLevelId
        /// (priceLevelID) and StatusId (statusID) keys.
        /// </summary>
        public const string DefaultPriceLevel = "DefaultPriceLevel";
        public const string DefaultSiteId = "DefaultSiteId";
        public const string DefaultStatus = "DefaultStatus";
        public const string DefaultTitleId = "DefaultTitleId";
        public const string DuplicateCheckIgnoreStatuses = "DuplicateCheckIgnoreStatuses";
        /// <summary>
        /// InitialCaptureDetails differs from ShowInitialDetails and ShowDOBOnInitialMemberSection
        /// above; the three are separate keys.
        /// </summary>
        public const string InitialCaptureDetails = "InitialCaptureDetails";

        ////////////////////////START - ADDITIONAL JOINER - MEMBER CAPTURE SETTINGS
        public const string AdhereToPlus2ProRataLogic = "AdhereToPlus2ProRataLogic";

        public const string ApplyBankAccountToLink = "ApplyBankAccountToLink";
        public const string BankAccountReqdForEFTSub = "BankAccountReqdForEFTSub";

        /// <summary>
        /// HeaderToDisplay stores HeaderSetting, which matches none of the HeaderText or
        /// HeaderDescription keys above.
        /// </summary>
        public const string HeaderToDisplay = "HeaderSetting";

        /// <summary>
        /// InternalMarketingPreselected and ExternalMarketingPreselected use External where the
        /// show-flag above uses ThirdParty (ShowThirdPartyMarketing). The words do not line up
        /// across the pairs.
        /// </summary>
        public const string InternalMarketingPreselected = "InternalMarketingPreselected";
        public const string ExternalMarketingPreselected = "ExternalMarketingPreselected";

        public const string DefaultPrimaryPhoneType = "DefaultPrimaryPhoneType";
        public const string DefaultSecondaryPhoneType = "DefaultSecondaryPhoneType";
        public const string ReceptionOfficeConcessionMessage = "ReceptionOfficeConcessionMessage";
        public const string ReceptionNoteMessage = "ReceptionNoteMessage";
        /// <summary>
        /// The reception and corporate reception messages are four separate keys. The pairs order
        /// their words differently: ReceptionOfficeConcessionMessage versus
        /// CorporateReceptionOfficeMessage.
        /// </summary>
        public const string CorporateReceptionNoteMessage = "CorporateReceptionNoteMessage";
        public const string CorporateReceptionOfficeMessage = "CorporateReceptionOfficeMessage";
        public const string RequiredCorporateCorrespondence = "RequiredCorporateCorrespondence";

        #endregion Themes Constants
    }
}
