/*
 * Reads member-facing settings through one AppConfigHelper, always under the MemberFacingGlobal
 * app id, and turns the raw values into typed results. Password settings come from the
 * SecurePassword section. The complexity setting picks which regex and message keys are read, so
 * GetPasswordRegex and GetPasswordComplexityMessage both start by calling GetPasswordComplexity.
 * Linked-member and consent settings are single reads, each with a final default argument. The
 * midnight-offset, party price-level and class-specific lookups fetch whole configuration lists
 * and then filter or pair their properties by key, site, property group or area. ClearCache passes
 * through to the shared helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MeldaRen.Core.Data;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.HelperClasses
{
    public class MemberFacingConfig
    {
        /// <summary>
        /// Section name passed for every password-related read.
        /// </summary>
        public const string SecurePassword = "SecurePassword";
        /// <summary>
        /// Configuration name that GetMidnightOffsetSettings lists from the GeneralSettings
        /// section.
        /// </summary>
        public const string ClassConfiguration = "ClassConfiguration";
        /// <summary>
        /// App id passed to every lookup in this class.
        /// </summary>
        public const string MemberFacingGlobalAppId = "MemberFacingGlobal";

        public enum PasswordComplexity
        {
            Low,
            Medium,
            High
        };

        /// <summary>
        /// Shared by all methods, so ClearCache acts on the same instance that every read uses.
        /// </summary>
        private AppConfigHelper _appConfigHelper = new AppConfigHelper(true);

        public PasswordComplexity GetPasswordComplexity()
        {
            string complexity = this._appConfigHelper.GetWebConfigValue<string>(
                "PasswordComplexity",
                SecurePassword,
                MemberFacingGlobalAppId,
                "low");

            // Compared case-insensitively. Any text other than medium or high, including the "low"
            // passed as the last argument, maps to Low.
            switch (complexity.ToLowerInvariant())
            {
                case "medium":
                    return PasswordComplexity.Medium;
                case "high":
                    return PasswordComplexity.High;
                default:
                    return PasswordComplexity.Low;
            }
        }

        /// <summary>
        /// The regex key follows the complexity level, and High is served by the default branch.
        /// The empty string is passed as the last argument.
        /// </summary>
        public string GetPasswordRegex()
        {
            PasswordComplexity complexity = this.GetPasswordComplexity();
            switch (complexity)
            {
                case PasswordComplexity.Low:
                    return this._appConfigHelper.GetWebConfigValue<string>(
                        "PasswordRegexLevelLow",
                        SecurePassword,
                        MemberFacingGlobalAppId,
                        "");
                case PasswordComplexity.Medium:
                    return this._appConfigHelper.GetWebConfigValue<string>(
                        "PasswordRegexLevelMedium",
                        SecurePassword,
                        MemberFacingGlobalAppId,
                        "");
                default:
                    return this._appConfigHelper.GetWebConfigValue<string>(
                        "PasswordRegexLevelHigh",
                        SecurePassword,
                        MemberFacingGlobalAppId,
                        "");
            }
        }

        /// <summary>
        /// Returns a value indicating whether making bookings for another member is enabled
        /// </summary>
        public bool IsBookingForLinkedEnabled()
        {
            // All three linked-member flags and the max age are read from this same section, each
            // under its own key, with false or 0 as the last argument.
            string linkedMemberBooking = "LinkedMemberBooking";
            bool result = this._appConfigHelper.GetWebConfigValue<bool>(
                "MakeBookingsForLinkedMembers",
                linkedMemberBooking,
                MemberFacingGlobalAppId,
                false);

            return result;
        }

        /// <summary>
        /// Returns a value indicating whether making payments for another member is enabled
        /// </summary>
        public bool IsPayingForLinkedEnabled()
        {
            string linkedMemberBooking = "LinkedMemberBooking";
            bool result = this._appConfigHelper.GetWebConfigValue<bool>(
                "MakePaymentsForLinkedMembers",
                linkedMemberBooking,
                MemberFacingGlobalAppId,
                false);

            return result;
        }

        /// <summary>
        /// Returns a value indicating whether managing bookings for another member is enabled
        /// </summary>
        public bool IsManagingBookingsForLinkedEnabled()
        {
            string linkedMemberBooking = "LinkedMemberBooking";
            bool result = this._appConfigHelper.GetWebConfigValue<bool>(
                "ManageBookingsForLinkedMembers",
                linkedMemberBooking,
                MemberFacingGlobalAppId,
                false);

            return result;
        }

        /// <summary>
        /// Returns the max age of a linked member.
        /// </summary>
        public int GetAgeRestrictionForLinkedMembers()
        {
            string linkedMemberBooking = "LinkedMemberBooking";
            int result = this._appConfigHelper.GetWebConfigValue<int>(
                "LinkedMembersMaxAge",
                linkedMemberBooking,
                MemberFacingGlobalAppId,
                0);

            return result;
        }

        public string GetPasswordComplexityMessage()
        {
            PasswordComplexity complexity = this.GetPasswordComplexity();
            switch (complexity)
            {
                case PasswordComplexity.Low:
                    return this._appConfigHelper.GetWebConfigValue<string>(
                        "PasswordMessageLevelLow",
                        SecurePassword,
                        MemberFacingGlobalAppId,
                        "");
                case PasswordComplexity.Medium:
                    return this._appConfigHelper.GetWebConfigValue<string>(
                        "PasswordMessageLevelMedium",
                        SecurePassword,
                        MemberFacingGlobalAppId,
                        "");
                default:
                    return this._appConfigHelper.GetWebConfigValue<string>(
                        "PasswordMessageLevelHigh",
                        SecurePassword,
                        MemberFacingGlobalAppId,
                        "");
            }
        }

        /// <summary>
        /// The setting is read as an int and then converted, so 0 gives false and any non-zero
        /// value, such as 1 or 2, gives true.
        /// </summary>
        public bool IsSecurePasswordSet()
        {
            return Convert.ToBoolean(this._appConfigHelper.GetWebConfigValue<int>(
                "UseStrongPassword",
                SecurePassword,
                MemberFacingGlobalAppId,
                0));
        }

        /// <summary>
        /// Returns the int form of SearchTypeEnum. It is Card only for "cardid" in any case, and
        /// Member for everything else, including the "memberid" passed as the last argument.
        /// </summary>
        public int GetPasswordResetMemberIdentifier()
        {
            string identifier = this._appConfigHelper.GetWebConfigValue<string>(
                "PasswordResetMemberIdentifier",
                SecurePassword,
                MemberFacingGlobalAppId,
                "memberid");
            switch (identifier.ToLowerInvariant())
            {
                case "cardid":
                    return (int)SearchTypeEnum.Card;
                default:
                    return (int)SearchTypeEnum.Member;
            }
        }

        /// <summary>
        /// Returns the MidnightOffset value as a whole number. It prefers an entry whose SiteId
        /// matches the site case-insensitively, then the entry with an empty SiteId, then 0. A null
        /// or empty site becomes the empty string, so it picks the global entry directly. Any
        /// exception is logged and yields 0.
        /// </summary>
        public int GetMidnightOffsetSettingsForSite(string site)
        {
            if (string.IsNullOrEmpty(site))
            {
                site = string.Empty;
            }
            try
            {
                // Flattens the properties of every ClassConfiguration entry and keeps only the
                // MidnightOffset ones. When several match a site, FirstOrDefault takes the first
                // in list order.
                var values = GetMidnightOffsetSettings().SelectMany(s => s.AppConfigurationProperties).Where(t => t.PropertyKey == "MidnightOffset").ToList();
                var MidnightOffsetSettingsForSite = values.Where(p => p.SiteId.ToLower() == site.ToLower()).FirstOrDefault();
                var MidnightOffsetSettingsForGlobal = values.Where(p => p.SiteId.ToLower() == string.Empty).FirstOrDefault();

                if (MidnightOffsetSettingsForSite != null)
                {
                    decimal val;
                    // A value that does not parse leaves val at 0. The int cast truncates toward
                    // zero, so "1.75" gives 1 and "-0.5" gives 0.
                    decimal.TryParse(MidnightOffsetSettingsForSite.PropertyValue, out val);
                    int returnvalue = (int) val;
                    return returnvalue;
                }
                else if (MidnightOffsetSettingsForGlobal != null)
                {
                    decimal val;
                    decimal.TryParse(MidnightOffsetSettingsForGlobal.PropertyValue, out val);
                    int returnvalue = (int)val;
                    return returnvalue;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                MeldaRen.Core.Errors.AppException.LogError(string.Format("Error in GetMidnightOffsetSettingsForSite for site {0}", site), ex);
                return 0;
            }
        }

        /// <summary>
        /// Uses the same site, then global, then zero lookup as GetMidnightOffsetSettingsForSite,
        /// but returns the parsed decimal without truncation. So "1.75" stays 1.75, and unparsable
        /// text gives 0.
        /// </summary>
        public decimal GetMidnightOffsetSettings(string site)
        {
            if (string.IsNullOrEmpty(site))
            {
                site = string.Empty;
            }
            try
            {
                var values = GetMidnightOffsetSettings().SelectMany(s => s.AppConfigurationProperties).Where(t => t.PropertyKey == "MidnightOffset").ToList();
                MeldaRen.Core.Transport.AppConfigurationProperty MidnightOffsetSettingsForSite = values.Where(p => p.SiteId.ToLower() == site.ToLower()).FirstOrDefault();
                MeldaRen.Core.Transport.AppConfigurationProperty MidnightOffsetSettingsForGlobal = values.Where(p => p.SiteId.ToLower() == string.Empty).FirstOrDefault();

                if (MidnightOffsetSettingsForSite != null)
                {
                    decimal value;
                    decimal.TryParse(MidnightOffsetSettingsForSite.PropertyValue, out value);
                    
                    return value;
                }
                else if (MidnightOffsetSettingsForGlobal != null)
                {
                    decimal value;
                    decimal.TryParse(MidnightOffsetSettingsForGlobal.PropertyValue, out value);
                    return value;
                }
                else
                {
                    return decimal.Zero;
                }
            }
            catch (Exception ex)
            {
                MeldaRen.Core.Errors.AppException.LogError(string.Format("Error in GetMidnightOffsetSettings for site {0}", site), ex);
                return decimal.Zero;
            }
        }

        /// <summary>
        /// Returns a mapping of price levelId to the maximum number a member can book for the price level
        /// </summary>
        internal Dictionary<string, int> GetPartyBookingPriceLevelRestrictions()
        {
            string partyConfigurationSectionName = "BookingsSettings";
            string configurationName = "GlobalPriceLevels";
            // Keys are matched ignoring case, and each price-level id is also stored upper-cased.
            Dictionary<string, int> priceLevelRestrictions = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);

            List<MeldaRen.Core.Transport.AppConfiguration> configuration
                = this._appConfigHelper.GetListOfWebConfigValues(
                    configurationName,
                    partyConfigurationSectionName,
                    MemberFacingGlobalAppId);

            if (configuration != null)
            {
                List<MeldaRen.Core.Transport.AppConfigurationProperty> priceLevelIds
                    = configuration.SelectMany(s => s.AppConfigurationProperties)
                                   .Where(t => StringComparer.InvariantCultureIgnoreCase.Compare(t.PropertyKey, "PriceLevelId") == 0)
                                   .ToList();

                List<MeldaRen.Core.Transport.AppConfigurationProperty> priceLevelMaxPeople
                    = configuration.SelectMany(s => s.AppConfigurationProperties)
                                   .Where(t => StringComparer.InvariantCultureIgnoreCase.Compare(t.PropertyKey, "MaxNumberOfPeople") == 0)
                                   .ToList();

                foreach (var priceLevel in priceLevelIds)
                {
                    // Pairs each PriceLevelId with the MaxNumberOfPeople in the same
                    // PropertyGroup. First throws if that group has none, and the Add below throws
                    // on a repeated price-level id (ignoring case); both exceptions reach the
                    // caller. For example, group 1 holding PriceLevelId "ab" and MaxNumberOfPeople
                    // "4" yields an "AB" entry holding the converted "4".
                    int allowedQuantity = priceLevelMaxPeople.First(s => s.PropertyGroup == priceLevel.PropertyGroup).PropertyValue.ToInt();
                    priceLevelRestrictions.Add(priceLevel.PropertyValue.ToUpper(), allowedQuantity);
                }
            }

            return priceLevelRestrictions;
        }

        /// <summary>
        /// Works in two steps. The first ClassSpecificConfig entry supplies an AreaId, and then
        /// each Activity entry under that area contributes its first property's value as a
        /// ClassSpecificId. With no ClassSpecificConfig entry the result is empty.
        /// </summary>
        public IEnumerable<ClassSpecificDetails> GetClassSpecificClassIds()
        {
            // FirstOrDefault can give null here, and then there are no class-specific ids.
            MeldaRen.Core.Transport.AppConfiguration classSpecificConfig = this._appConfigHelper
                .GetListOfWebConfigValues("ClassSpecificConfig", "BookingsSettings", MemberFacingConfig.MemberFacingGlobalAppId)
                .FirstOrDefault();
            if (classSpecificConfig == null)
            {
                return Enumerable.Empty<ClassSpecificDetails>();
            }

            List<MeldaRen.Core.Transport.AppConfiguration> configuration =
                            this._appConfigHelper.GetListOfWebConfigValues("Activity", "BookingsSettings", MemberFacingConfig.MemberFacingGlobalAppId, classSpecificConfig.AreaId);

            // The projection is deferred, so the properties are read only when the caller
            // enumerates the result, and again on each enumeration.
            IEnumerable<MeldaRen.Core.Transport.AppConfigurationProperty> searchResults = configuration.Select(x => x.AppConfigurationProperties.FirstOrDefault());

            IEnumerable<ClassSpecificDetails> result = searchResults.Select(x => new ClassSpecificDetails { ClassSpecificId = x.PropertyValue, AreaId = x.AreaId });

            return result;

        }

        /// <summary>
        /// Builds one PartyDetails per PriceLevelId property of the first configuration with the
        /// given name. Each takes the MaxNumberOfPeople from the same PropertyGroup.
        /// </summary>
        public List<PartyDetails> GetPartyDetails(string name, int? parentArea)
        {
            MeldaRen.Core.Transport.AppConfiguration configuration = this._appConfigHelper.GetListOfWebConfigValues(
                name,
                "BookingsSettings",
                MemberFacingGlobalAppId,
                parentArea).FirstOrDefault();

            // Stays null when no configuration is found, so callers get null rather than an empty
            // list. A configuration with no PriceLevelId properties gives an empty list instead.
            List<PartyDetails> priceLevelList = null;

            if (configuration != null)
            {
                priceLevelList = new List<PartyDetails>();
                IEnumerable<MeldaRen.Core.Transport.AppConfigurationProperty> priceLevels = configuration.AppConfigurationProperties.Where(x => x.PropertyKey == "PriceLevelId");

                foreach (var eachPriceLevel in priceLevels)
                {
                    MeldaRen.Core.Transport.AppConfigurationProperty maxQty = configuration.AppConfigurationProperties.FirstOrDefault(x => x.PropertyKey == "MaxNumberOfPeople" && x.PropertyGroup == eachPriceLevel.PropertyGroup);

                    PartyDetails party = new PartyDetails();
                    party.PriceLevelId = eachPriceLevel.PropertyValue;
                    // A missing or empty max leaves MaxNumberOfPeople at its default.
                    if (maxQty != null && !string.IsNullOrEmpty(maxQty.PropertyValue))
                    {
                        party.MaxNumberOfPeople = maxQty.PropertyValue.ToInt();
                    }

                    priceLevelList.Add(party);
                }
            }

            return priceLevelList;
        }
        
        /// <summary>
        /// Both midnight-offset methods filter this list. It is returned straight from the helper.
        /// </summary>
        public List<MeldaRen.Core.Transport.AppConfiguration> GetMidnightOffsetSettings()
        {
            return this._appConfigHelper.GetListOfWebConfigValues(ClassConfiguration, "GeneralSettings", MemberFacingGlobalAppId);
        }
        
        /// <summary>
        /// Delegates to the shared helper instance.
        /// </summary>
        public void ClearCache()
        {
            this._appConfigHelper.ClearCache();
        }

        /// <summary>
        /// Reads from the Consent section, with false passed as the last argument.
        /// </summary>
        public bool RequireParentalConsent()
        {
            bool result = this._appConfigHelper.GetWebConfigValue<bool>(
                "RequireParentalConsent",
                "Consent",
                MemberFacingGlobalAppId,
                false);

            return result;
        }

        /// <summary>
        /// Reads from the Consent section, with 0 passed as the last argument.
        /// </summary>
        public int ParentalConsentMaxAge()
        {
            int result = this._appConfigHelper.GetWebConfigValue<int>(
                "ParentalConsentMaxAge",
                "Consent",
                MemberFacingGlobalAppId,
                0);

            return result;
        }
    }
}
