/*
 * Exposes shared application settings (loyalty, cashless, promotions, prospects, privacy, consent,
 * service URLs and document folders) through one instance of AppConfigHelper, and every lookup
 * uses the SharedGlobal app id. Most members read one value from a named section, with a default,
 * on every call, and cache nothing. The cashless members also check the configured payment methods
 * through PaymentMethodDetails. IsCashlessEnabled combines the flag with CashlessPaymentMethod and
 * CashlessUsagePaymentMethod, and reports on by itself only when those checks pass. The path
 * members build folders under the base path from MemberDocuments, and two of them create the
 * folder on disk.
 */
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Data;
using MeldaRen.Core.Errors;
using System;
using PaymentMethodDetails = MeldaRen.Core.Buisness.PaymentMethodDetails;


namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Implements ISharedGlobalConfig and holds no state beyond the config helper, so any instance
    /// gives the same results for the same stored settings.
    /// </summary>
    public class SharedGlobalConfig : ISharedGlobalConfig
    {
        /// <summary>
        /// App id passed to every GetWebConfigValue call here, so all these settings live under one
        /// shared application scope.
        /// </summary>
        public const string SharedGlobalAppId = "SharedGlobal";
        /// <summary>
        /// One helper per instance, shared by every method; each method queries it again rather
        /// than keeping earlier results.
        /// </summary>
        AppConfigHelper _appConfigHelper = new AppConfigHelper(false);

        public bool IsLoyaltyEnabled()
        {
            // Read as a string and parsed below, so a value that is not a boolean does not reach
            // the caller as an error.
            string value = _appConfigHelper.GetWebConfigValue<string>("UseLoyaltyPoints", "LoyaltyPointsSettings", SharedGlobalAppId, "false");
            bool b = false;
            // TryParse ignores case, so "True" or "TRUE" enables loyalty, while values such as
            // "yes" or "1" fail and leave b false.
            bool.TryParse(value, out b);
            return b;
        }
        public string LoyaltyName()
        {
            return _appConfigHelper.GetWebConfigValue<string>("LoyaltyName", "LoyaltyMessages", SharedGlobalAppId, "Loyalty Points");
        }

        public decimal LoyaltyPointsValue(int points)
        {
            // Scales the configured point value by the count, e.g. a value of 0.05 and 200 points
            // gives 10.00; with no setting the default of 0.00 makes every amount zero.
            return LoyaltyPointValue() * points;
        }
        public decimal LoyaltyPointValue()
        {
            return _appConfigHelper.GetWebConfigValue<decimal>("LoyaltyPointValue", "LoyaltyPointsSettings", SharedGlobalAppId, 0.00m);
        }
        [Obsolete("Please use LoyaltyPointsDescription()")]
        public string LoyaltyPointsProduct()
        {
            // Kept only for callers of the old name and always returns an empty string.
            return "";
        }
        public string LoyaltyPointsDescription()
        {
            return _appConfigHelper.GetWebConfigValue<string>("LoyaltyDesc", "LoyaltyPointsSettings", SharedGlobalAppId, "");
        }
        public string LoyaltyPointsPaymentMethod()
        {
            return _appConfigHelper.GetWebConfigValue<string>("LoyaltyPointsPaymentMethod", "LoyaltyPointsSettings", SharedGlobalAppId, "");
        }

        public bool IsCashlessEnabled(ApplicationFacingType facingType = ApplicationFacingType.MemberFacing)
        {
            string value = _appConfigHelper.GetWebConfigValue<string>("UseCashlessAccount", "CashlessSettings", SharedGlobalAppId, "false");
            bool b = false;
            bool.TryParse(value, out b);
            // The flag alone is not enough: both payment methods are validated below, and a failed
            // check turns cashless off.
            if (b)
            {
                string cashlessPM = CashlessPaymentMethod();
                string cashlessUsagePM = CashlessUsagePaymentMethod();

                if (string.IsNullOrEmpty(cashlessPM))
                {
                    // The raw setting is read again for the log message because
                    // CashlessPaymentMethod blanks a method it rejects, which would hide the
                    // configured value.
                    string invalidCashlessPaymentMethod = _appConfigHelper.GetWebConfigValue<string>("CashlessPaymentMethod", "CashlessSettings", SharedGlobalAppId, "");
                    AppException.LogMessage(string.Format("Cashless is invoked but the cashless payment method '{0}' must be a valid cashless payment method", invalidCashlessPaymentMethod));
                    // When the main method is invalid the usage method is not checked, so only
                    // this one message is logged.
                    b = false;
                }
                else if (string.IsNullOrEmpty(cashlessUsagePM) &&
                    facingType == ApplicationFacingType.MemberFacing)
                {
                    //make sure that this only gets valid for member facing apps
                    string invalidCashlessUsagePM = _appConfigHelper.GetWebConfigValue<string>("CashlessUsagePaymentMethod", "CashlessSettings", SharedGlobalAppId, "");
                    // Only member-facing callers need a usage (top-up) method; other facing types
                    // can have cashless on without one.
                    AppException.LogMessage(string.Format("Cashless is invoked but the used cashless payment method '{0}' must be a valid payment method which is of type cashless topup", invalidCashlessUsagePM));
                    b = false;
                }
            }
            return b;
        }

        public string CashlessPaymentMethod()
        {
            string paymentMethod = _appConfigHelper.GetWebConfigValue<string>("CashlessPaymentMethod", "CashlessSettings", SharedGlobalAppId, "");
            if (!string.IsNullOrEmpty(paymentMethod))
            {
                PaymentMethodDetails pmd = new PaymentMethodDetails();
                CollectionInterfaceInd cInd = pmd.GetCollectionInterfaceInd(paymentMethod);
                // A top-up method is rejected as the main cashless method, so a Cashless_Account
                // type here yields an empty string.
                if (cInd == CollectionInterfaceInd.Cashless_Account)  // Cashless_Account is being used to refer to "Cashless Top up" payment method
                {
                    paymentMethod = "";
                }
            }
            return paymentMethod;

        }


        public string CashlessUsagePaymentMethod()
        {
            // The reverse of CashlessPaymentMethod: the usage method is kept only when its type is
            // Cashless_Account, and any other type yields an empty string.
            string paymentMethod = _appConfigHelper.GetWebConfigValue<string>("CashlessUsagePaymentMethod", "CashlessSettings", SharedGlobalAppId, "");
            if (!string.IsNullOrEmpty(paymentMethod))
            {
                PaymentMethodDetails pmd = new PaymentMethodDetails();
                CollectionInterfaceInd cInd = pmd.GetCollectionInterfaceInd(paymentMethod);
                if (cInd != CollectionInterfaceInd.Cashless_Account)
                {
                    paymentMethod = "";
                }
            }
            return paymentMethod;

        }

        public string CashlessDescription()
        {
            return _appConfigHelper.GetWebConfigValue<string>("CashlessDesc", "CashlessSettings", SharedGlobalAppId, "");
        }

        public bool IsPromotionsEnabled()
        {
            string value = _appConfigHelper.GetWebConfigValue<string>("InvokePromotions", "PromotionSettings", SharedGlobalAppId, "false");
            bool b = false;
            bool.TryParse(value, out b);
            return b;
        }
        public string BPMUrl()
        {
            return _appConfigHelper.GetWebConfigValue<string>("BpmUrl", "SystemURLs", SharedGlobalAppId, "");
        }
        public string EmailManagerUrl()
        {
            return _appConfigHelper.GetWebConfigValue<string>("EmailManagerUrl", "SystemURLs", SharedGlobalAppId, "");
        }
        public string AttachmentPath()
        {
            // A new MemberDocuments is built on each call; an empty or null base path is returned
            // as is, with no folder created.
            MemberDocuments helper = new MemberDocuments();
            string baseDocPath = helper.GetBaseDocumentPath();

            if (!string.IsNullOrEmpty(baseDocPath))
            {
                // Adds a separator only when missing, e.g. "D:\Docs" and "D:\Docs\" both become
                // "D:\Docs\Email\AttachmentsTemp".
                if (!baseDocPath.EndsWith("\\")) baseDocPath += "\\";
                baseDocPath += "Email\\AttachmentsTemp";

                // CreateDirectory does nothing if the folder exists, so calling this repeatedly is
                // harmless; an I/O or permission failure surfaces here as an exception.
                System.IO.Directory.CreateDirectory(baseDocPath);
                // The trailing separator is added after creation, so callers can append a file
                // name directly.
                baseDocPath += "\\";
            }

            return baseDocPath;
        }

        public string DocumentsPath()
        {
            MemberDocuments helper = new MemberDocuments();
            string baseDocPath = helper.GetBaseDocumentPath();

            // Unlike the attachment paths, this adds only the trailing separator and creates no
            // folder.
            if (!string.IsNullOrEmpty(baseDocPath))
            {
                if (!baseDocPath.EndsWith("\\")) baseDocPath += "\\";
            }

            return baseDocPath;
        }

        public string StaticAttachmentPath()
        {
            MemberDocuments helper = new MemberDocuments();
            string baseDocPath = helper.GetBaseDocumentPath();

            if (!string.IsNullOrEmpty(baseDocPath))
            {
                if (!baseDocPath.EndsWith("\\")) baseDocPath += "\\";
                // Same pattern as AttachmentPath but for the permanent Attachments folder, e.g.
                // "D:\Docs\Email\Attachments\".
                baseDocPath += "Email\\Attachments";

                System.IO.Directory.CreateDirectory(baseDocPath);
                baseDocPath += "\\";
            }

            return baseDocPath;
        }
        public bool IsProspectEnabled()
        {
            string value = _appConfigHelper.GetWebConfigValue<string>("InvokeProspects", "ProspectsSettings", SharedGlobalAppId, "false");
            bool b = false;
            bool.TryParse(value, out b);
            return b;
        }

        public string PrivacyPolicyType()
        {
            return _appConfigHelper.GetWebConfigValue<string>("PrivacyPolicyType", "PrivacyPolicy", SharedGlobalAppId, "");
        }
        public string PrivacyPolicy()
        {
            return _appConfigHelper.GetWebConfigValue<string>("PrivacyPolicy", "PrivacyPolicy", SharedGlobalAppId, "");
        }

        public string PrivacyPolicySecondLanguage()
        {
            return _appConfigHelper.GetWebConfigValue<string>("PrivacyPolicySecondLanguage", "PrivacyPolicy", SharedGlobalAppId, "");
        }

        public string PrivacyPolicyLink()
        {
            return _appConfigHelper.GetWebConfigValue<string>("PrivacyPolicyLink", "PrivacyPolicy", SharedGlobalAppId, "");
        }

        [Obsolete("Use MemberFacingConfig.RequireParentalConsent() instead")]
        public bool RequireParentalConsent()
        {
            // Delegates to a fresh MemberFacingConfig on each call, so this and the next method
            // always match that class.
            MemberFacingConfig memberConfig = new MemberFacingConfig();
            return memberConfig.RequireParentalConsent();
        }

        [Obsolete("Use MemberFacingConfig.ParentalConsentMaxAge() instead")]
        public int ParentalConsentMaxAge()
        {
            MemberFacingConfig memberConfig = new MemberFacingConfig();
            return memberConfig.ParentalConsentMaxAge();
        }

        public int ParentalConsentMarketingMaxAge()
        {
            // A missing setting gives 0 as the maximum age.
            return _appConfigHelper.GetWebConfigValue<int>("ParentalConsentMarketingMaxAge", "Consent", SharedGlobalAppId, 0);
        }

        public string PleaseNoteMessage()
        {
            return _appConfigHelper.GetWebConfigValue<string>("MembershipConsentPleaseNote", "Consent", SharedGlobalAppId, string.Empty);
        }

        public string PleaseNoteMessageSecondLanguage()
        {
            return _appConfigHelper.GetWebConfigValue<string>("MembershipConsentPleaseNoteSecondLanguage", "Consent", SharedGlobalAppId, string.Empty);
        }

        public bool GetDataExtractOption()
        {
            // Read directly as bool, unlike the flags above that parse a string, so how odd values
            // convert depends on AppConfigHelper.
            return _appConfigHelper.GetWebConfigValue<bool>("ShowDataExtractOption", "Consent", SharedGlobalAppId, false);
        }

        public string GetTermsAndConditionsURLForRCP()
        {
            return _appConfigHelper.GetWebConfigValue<string>("RCPTsAndCsLink", "RCPSettings", SharedGlobalAppId, "");
        }
    }


}
