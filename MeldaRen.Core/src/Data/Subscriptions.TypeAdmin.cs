/*
 * Reads, pages and counts subscription types and subscription type groups through stored
 * procedures, and saves edits to a subscription type. It also works out contract and cancellation
 * terms for a subscription, and inserts subscriptions and their discounted products. Every
 * database call uses one parameter collection on the instance, so each method follows the same
 * order: call ResetParameters, add inputs with SetInputParameter, then execute. Row readers turn
 * DBNull into null, into an empty int?, or into the -1 marker, so callers can tell a missing
 * column value apart from a real zero.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Subscriptions Data Class
    /// </summary>
    public partial class Subscriptions : BaseDataObject, ISubscriptionData
    {
        #region Public Methods

        /// <summary>
        /// Gets one page of subscription types for the given group and type filters, sorted by the
        /// sortBy and sortOrder codes, which are passed to the procedure unchanged. Each DataTable
        /// row becomes a SubType, and the cancellation notice text is split into its two numeric
        /// parts.
        /// </summary>
        public List<SubType> GetSubsTypesWithPaging(string subsTypeGroupId, string subTypeId, int pageNumber, int pageSize, int sortBy, int sortOrder)
        {
            // Clears parameters left over from any earlier call on this instance, because they
            // would otherwise be sent along with this procedure.
            ResetParameters();
            SetInputParameter("@SubTypeGroupID", System.Data.SqlDbType.NVarChar, subsTypeGroupId);
            SetInputParameter("@SubTypeId", System.Data.SqlDbType.NVarChar, subTypeId);
            SetInputParameter("@SortBy", System.Data.SqlDbType.Int, sortBy);
            SetInputParameter("@SortOrder", System.Data.SqlDbType.Int, sortOrder);
            SetInputParameter("@PageNo", System.Data.SqlDbType.Int, pageNumber);
            SetInputParameter("@PageSize", System.Data.SqlDbType.Int, pageSize);

            // The procedure applies paging from @PageNo and @PageSize, so the table holds at most
            // one page of rows.
            DataTable dt = ExecuteDataTable("GCUSP_SearchSubsType", CommandType.StoredProcedure);
            List<SubType> lstSubType = new List<SubType>();
            foreach (DataRow dr in dt.Rows)
            {
                // Nullable int and string columns map DBNull to null. The age columns go through
                // Convert.ToInt16, so their values must fit in a short. A null ConcessionType
                // becomes -1, which UpdateSubsType turns back into null. Convert.ToString turns a
                // DBNull concession message into an empty string. The last two columns are named
                // by the NewMembershipEmailId and BlockNewMembershipEmail members rather than by
                // string literals.
                SubType subType = new SubType
                                 {
                                     ID = dr["ID"] == DBNull.Value ? null : Convert.ToString(dr["ID"]),
                                     Description = dr["DESCRIPTION"] == DBNull.Value ? null : Convert.ToString(dr["DESCRIPTION"]),
                                     SecondLanguageDescription = dr["SECONDLANGUAGEDESCRIPTION"] == DBNull.Value ? null : Convert.ToString(dr["SECONDLANGUAGEDESCRIPTION"]),
                                     AccumulateUsageInd = dr["ACCUMULATEUSAGESIND"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["ACCUMULATEUSAGESIND"]),
                                     Units = dr["UNITS"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["UNITS"]),
                                     UnitType = dr["UNITSTYPE"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["UNITSTYPE"]),
                                     StartupType = dr["STARTUPTYPE"] == DBNull.Value ? null : Convert.ToString(dr["STARTUPTYPE"]),
                                     LookAheadPeriod = dr["LOOKAHEADPERIOD"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["LOOKAHEADPERIOD"]),
                                     WebPromotion = dr["WEBPROMOTION"] == DBNull.Value ? null : Convert.ToString(dr["WEBPROMOTION"]),
                                     WebPromotionSecondLanguage = dr["WEBPROMOTIONSECONDLANGUAGE"] == DBNull.Value ? null : Convert.ToString(dr["WEBPROMOTIONSECONDLANGUAGE"]),
                                     WebComments = dr["WEBCOMMENTS"] == DBNull.Value ? null : Convert.ToString(dr["WEBCOMMENTS"]),
                                     WebCommnetsSecondLanguage = dr["WEBCOMMENTSSECONDLANGUAGE"] == DBNull.Value ? null : Convert.ToString(dr["WEBCOMMENTSSECONDLANGUAGE"]),
                                     PriceLevelId = dr["PRICELEVELID"] == DBNull.Value ? null : Convert.ToString(dr["PRICELEVELID"]),
                                     StatusId = dr["STATUSID"] == DBNull.Value ? null : Convert.ToString(dr["STATUSID"]),
                                     EarlistRenewalDuration = dr["EARLIESTRENEWALDURATION"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["EARLIESTRENEWALDURATION"]),
                                     GracePeriod = dr["GRACEPERIOD"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["GRACEPERIOD"]),
                                     Duration = dr["DURATION"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["DURATION"]),
                                     DurationType = dr["DURATIONTYPE"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["DURATIONTYPE"]),
                                     PriceLevel = dr["PRICELEVEL"] == DBNull.Value ? null : Convert.ToString(dr["PRICELEVEL"]),
                                     NumberOfDays = dr["NOOFDAYS"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["NOOFDAYS"]),
                                     Status = dr["STATUS"] == DBNull.Value ? null : Convert.ToString(dr["STATUS"]),
                                     RestrictedSubTypeId = dr["RestrictedSubTypeId"] == DBNull.Value ? null : Convert.ToString(dr["RestrictedSubTypeId"]),
                                     MinimumAge = dr["MinimumAge"] == DBNull.Value ? new int?() : (int)Convert.ToInt16(dr["MinimumAge"]),
                                     MaximumAge = dr["MaximumAge"] == DBNull.Value ? new int?() : (int)Convert.ToInt16(dr["MaximumAge"]),
                                     ConcessionType = dr["ConcessionType"] == DBNull.Value ? -1 : Convert.ToInt16(dr["ConcessionType"]),
                                     ConcessionMessage = Convert.ToString(dr["ConcessionMessage"]),
                                     SecondLanguageConcessionMessage = Convert.ToString(dr["SecondLanguageConcessionMessage"]),
                                     NewMembershipEmailId = dr[NewMembershipEmailId] == DBNull.Value ? new int?() : Convert.ToInt32(dr[NewMembershipEmailId]),
                                     BlockNewMembershipEmail = Convert.ToBoolean(dr[BlockNewMembershipEmail])
                                 };
                // Cancellation_NoticePeriod holds "duration:type". A DBNull value gives an empty
                // string from ToString, so it is skipped here and both cancellation fields keep
                // their defaults.
                if (dr["Cancellation_NoticePeriod"] != null && !string.IsNullOrEmpty(dr["Cancellation_NoticePeriod"].ToString()))
                {
                    string[] noticePeriod = Convert.ToString(dr["Cancellation_NoticePeriod"]).Split(':');
                    // Only a value with exactly one colon is used. For example, "3:2" gives
                    // duration 3 and type 2, and ":2" gives 0 and 2. Values such as "3" or "3:2:1"
                    // leave the fields at their defaults, and a part that is not numeric makes
                    // Convert.ToInt32 throw.
                    if (noticePeriod.Count() == 2)
                    {
                        subType.CancellationNoticeDuration = string.IsNullOrEmpty(noticePeriod[0]) ? 0 : Convert.ToInt32(noticePeriod[0]);
                        subType.CancellationNoticeDurationType = string.IsNullOrEmpty(noticePeriod[1]) ? 0 : Convert.ToInt32(noticePeriod[1]);
                    }
                }
                lstSubType.Add(subType);
            }
            return lstSubType;
        }
        /// <summary>
        /// Counts the subscription types that match the same two filters as GetSubsTypesWithPaging.
        /// A caller can pair the two, for example a count of 45 with a page size of 10 means 5
        /// pages.
        /// </summary>
        public int GetSubsTypesCount(string subsTypeGroupId, string subTypeId)
        {
            ResetParameters();
            SetInputParameter("@SubTypeGroupID", System.Data.SqlDbType.NVarChar, subsTypeGroupId);
            SetInputParameter("@SubTypeId", System.Data.SqlDbType.NVarChar, subTypeId);

            // Convert.ToInt32 turns a null scalar into 0, so an empty result gives a count of
            // zero.
            int count = Convert.ToInt32(ExecuteScalar("GCUSP_SearchSubTypesCount"));
            return count;
        }

        /// <summary>
        /// Gets one page of subscription type groups for the group filter and sort codes. Each
        /// nullable column maps DBNull to null or to an empty int?.
        /// </summary>
        public List<SubsTypeGroup> GetSubsTypeGroupsWithPaging(string subsTypeGroupId, int pageNumber, int pageSize, int sortBy, int sortOrder)
        {
            ResetParameters();
            SetInputParameter("@SubTypeGroupID", System.Data.SqlDbType.NVarChar, subsTypeGroupId);
            SetInputParameter("@SortBy", System.Data.SqlDbType.Int, sortBy);
            SetInputParameter("@SortOrder", System.Data.SqlDbType.Int, sortOrder);
            SetInputParameter("@PageNo", System.Data.SqlDbType.Int, pageNumber);
            SetInputParameter("@PageSize", System.Data.SqlDbType.Int, pageSize);

            DataTable dt = ExecuteDataTable("GCUSP_SearchSubsTypeGroups", CommandType.StoredProcedure);
            List<SubsTypeGroup> lstSubTypeGroup = new List<SubsTypeGroup>();
            foreach (DataRow dr in dt.Rows)
                lstSubTypeGroup.Add(new SubsTypeGroup
                {
                    ID = dr["ID"] == DBNull.Value ? null : Convert.ToString(dr["ID"]),
                    Description = dr["DESCRIPTION"] == DBNull.Value ? null : Convert.ToString(dr["DESCRIPTION"]),
                    SecondLanguageDescription = dr["SECONDLANGUAGEDESCRIPTION"] == DBNull.Value ? null : Convert.ToString(dr["SECONDLANGUAGEDESCRIPTION"]),
                    WebComments = dr["WEBCOMMENTS"] == DBNull.Value ? null : Convert.ToString(dr["WEBCOMMENTS"]),
                    WebCommentsSecondLanguage = dr["WEBCOMMENTSSECONDLANGUAGE"] == DBNull.Value ? null : Convert.ToString(dr["WEBCOMMENTSSECONDLANGUAGE"]),
                    NewMembershipEmailId = dr["NEWMEMBERSHIPEMAILID"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["NEWMEMBERSHIPEMAILID"]),
                    RenewMembershipEmailId = dr["RENEWMEMBERSHIPEMAILID"] == DBNull.Value ? new int?() : Convert.ToInt32(dr["RENEWMEMBERSHIPEMAILID"]),
                     
                });
            return lstSubTypeGroup;
        }
        /// <summary>
        /// Counts the groups that match the same filter as GetSubsTypeGroupsWithPaging.
        /// </summary>
        public int GetSubsTypeGroupsCount(string subsTypeGroupId)
        {
            ResetParameters();
            SetInputParameter("@SubTypeGroupID", System.Data.SqlDbType.NVarChar, subsTypeGroupId);

            int count = Convert.ToInt32(ExecuteScalar("GCUSP_SearchSubTypeGroupsCount"));
            return count;
        }

        /// <summary>
        /// Saves every editable field of a subscription type and then rebuilds its group
        /// restrictions from RestrictedSubGroupIds. Any exception is logged and then rethrown
        /// unchanged.
        /// </summary>
        public void UpdateSubsType(SubType subType)
        {
            try
            {
                ResetParameters();
                SetInputParameter("@ID", System.Data.SqlDbType.NVarChar, subType.ID);
                SetInputParameter("@Description", System.Data.SqlDbType.NVarChar, subType.Description);
                SetInputParameter("@SecondLanguageDescription", System.Data.SqlDbType.NVarChar, subType.SecondLanguageDescription);
                SetInputParameter("@AccumulateUsagesInd", System.Data.SqlDbType.Int, subType.AccumulateUsageInd);
                SetInputParameter("@Units", System.Data.SqlDbType.Int, subType.Units);
                SetInputParameter("@UnitType", System.Data.SqlDbType.Int, subType.UnitType);
                // StartupType is held as a string on SubType but is sent as an Int parameter here.
                SetInputParameter("@StartupType", System.Data.SqlDbType.Int, subType.StartupType);
                SetInputParameter("@LookAheadPeriod", System.Data.SqlDbType.Int, subType.LookAheadPeriod);
                SetInputParameter("@WebPromotion", System.Data.SqlDbType.NVarChar, subType.WebPromotion);
                SetInputParameter("@WebPromotionSecondLanguage", System.Data.SqlDbType.NVarChar, subType.WebPromotionSecondLanguage);
                SetInputParameter("@WebComments", System.Data.SqlDbType.NVarChar, subType.WebComments);
                SetInputParameter("@WebCommentsSecondLanguage", System.Data.SqlDbType.NVarChar, subType.WebCommnetsSecondLanguage);
                SetInputParameter("@PriceLevelId", System.Data.SqlDbType.NVarChar, subType.PriceLevelId);
                SetInputParameter("@StatusId", System.Data.SqlDbType.NVarChar, subType.StatusId);
                SetInputParameter("@EarliestRenewalDuration", System.Data.SqlDbType.Int, subType.EarlistRenewalDuration);
                SetInputParameter("@GracePeriod", System.Data.SqlDbType.Int, subType.GracePeriod);
                SetInputParameter("@RestrictedSubTypeId", System.Data.SqlDbType.NVarChar, subType.RestrictedSubTypeId);
                // The ages are sent as TinyInt, so the procedure receives them in the 0 to 255
                // range.
                SetInputParameter("@MinimumAge", System.Data.SqlDbType.TinyInt, subType.MinimumAge);
                SetInputParameter("@MaximumAge", System.Data.SqlDbType.TinyInt, subType.MaximumAge);                
                // The -1 marker set when reading a null ConcessionType is sent as a database null.
                // Any other value, for example 2, is sent as it is.
                SetInputParameter("@ConcessionType", System.Data.SqlDbType.TinyInt, subType.ConcessionType != -1 ? (int?)subType.ConcessionType : null);
                SetInputParameter("@ConcessionMessage", System.Data.SqlDbType.NVarChar, subType.ConcessionMessage);
                SetInputParameter("@SecondLanguageConcessionMessage", System.Data.SqlDbType.NVarChar, subType.SecondLanguageConcessionMessage);
                // Writes the notice period back in the same "duration:type" form that
                // GetSubsTypesWithPaging splits. For example, duration 3 and type 2 are stored as
                // "3:2", so a read followed by a save keeps the value.
                SetInputParameter("@CancellationNoticePeriod", System.Data.SqlDbType.NVarChar, System.String.Format("{0}:{1}", subType.CancellationNoticeDuration.ToString(), subType.CancellationNoticeDurationType.ToString()));
                SetInputParameter("@NewMembershipEmailId", System.Data.SqlDbType.Int, subType.NewMembershipEmailId);
                SetInputParameter("@BlockNewMembershipEmail", System.Data.SqlDbType.Bit, subType.BlockNewMembershipEmail);
                
                ExecuteNonQuery("GCUSP_UpdateSubscriptionType");
                // Deletes all existing restrictions for the type before adding the current ones,
                // so the saved set matches RestrictedSubGroupIds exactly. A null or empty array
                // leaves the type with no restrictions.
                DeleteAllSubscriptionTypeRestrictions(subType.ID);
                if (subType.RestrictedSubGroupIds != null && subType.RestrictedSubGroupIds.Length > 0)
                {
                    foreach (var subTypeGroupId in subType.RestrictedSubGroupIds)
                    {
                        // Each restricted group gets its own restriction row with RestrictionInd
                        // 0. A group id listed twice is saved twice.
                        SubscriptionTypeRestriction eachRestriction = new SubscriptionTypeRestriction
                        {
                            SubTypeId = subType.ID,
                            SubscriptionTypeGroupId = subTypeGroupId,
                            RestrictionInd = 0                            
                        };
                        SaveSubscriptionTypeRestriction(eachRestriction);
                    }
                }              
            }
            catch (Exception e)
            {
                // The bare throw keeps the original exception and its stack trace for the caller
                // after the error is logged.
                AppException.LogError("Error in UpdateSubsType", e);
                throw;
            }
        }

        #endregion

        #region Internal Methods
        /// <summary>
        /// Fill the MembershipConfigs details like contract term, cancellation terms
        /// The individual member contract term and cancellation terms will be taken first, if empty
        /// take the cancellation terms from the membership configuration settings
        /// </summary>
        internal MembershipConfigs FillMembershipConfigs(SubscriptionDetailsResult subDetail)
        {
            // Every field starts at -1, which marks a term that is not set. Whatever the branches
            // below do not assign stays at -1.
            MembershipConfigs configs = new MembershipConfigs
            {
                CancellationUnits = -1,
                CancellationUnitType = -1,
                ContractTermsType = -1,
                ContractTermsUnitType = -1,
                ContractTermUnits = -1
            };
            // Uses the ConfigHelperData helper when one is set on this object, and otherwise
            // creates a new AppConfigHelper.
            var appConfigHelper = ConfigHelperData ?? new HelperClasses.AppConfigHelper();
            Application app = appConfigHelper.GetAppConfigurations("SharedGlobal");
            // Takes the first configuration named "MembershipSettings" in the "SharedGlobal"
            // application. If the application is missing, appConfig stays null and no configured
            // cancellation term is used.
            AppConfiguration appConfig = app != null ? app.ApplicationConfigurations.Where(p => p.Name == "MembershipSettings").FirstOrDefault() : null;
            string settingCancellationTerm = string.Empty;

            if (appConfig != null)
            {
                // An empty string comes back when the property is absent, which means no
                // configured fallback.
                settingCancellationTerm = appConfigHelper.GetPropertyValue(appConfig.AppConfigurationProperties, "CancellationTerms", string.Empty);                
            }
            // The block is skipped only when the subscription has no usable notice period, no
            // positive Units, and no configured cancellation term. In that case every field keeps
            // -1. For example, Units 0 with notice units -1 and an empty setting returns all -1.
            if (!((subDetail.CancellationNoticeUnits < 0 || subDetail.CancellationNoticeUnitType <= 0) && (subDetail.Units <= 0)) || !string.IsNullOrEmpty(settingCancellationTerm))
            {
                // Contract terms come only from the subscription and only when Units is positive.
                // The configuration has no fallback for them.
                if (subDetail.Units > 0)
                {
                    configs.ContractTermUnits = subDetail.Units;
                    configs.ContractTermsUnitType = subDetail.UnitType;
                    configs.ContractTermsType = subDetail.SubStartupType;

                }
                // The subscription's own notice period takes priority. Zero units are allowed but
                // the unit type must be positive, so units 0 with type 1 is used, while units 2
                // with type 0 falls through to the setting.
                if (subDetail.CancellationNoticeUnits >= 0 && subDetail.CancellationNoticeUnitType > 0)
                {
                    configs.CancellationUnits = subDetail.CancellationNoticeUnits;
                    configs.CancellationUnitType = subDetail.CancellationNoticeUnitType;
                }
                else if (!string.IsNullOrEmpty(settingCancellationTerm))
                {
                    // The configured term has the form "units,type". For example, "1,3" gives 1
                    // and 3. A part that is not numeric becomes 0, and any other number of commas
                    // leaves both cancellation fields at -1.
                    string[] terms = settingCancellationTerm.Split(',');
                    if (terms.Count() == 2)
                    {
                        int n = 0;
                        configs.CancellationUnits = int.TryParse(terms[0], out n) ? n : 0;
                        configs.CancellationUnitType = int.TryParse(terms[1], out n) ? n : 0;
                    }
                }
            }
            return configs;
        }

        #endregion

        #region "Private"
        /// <summary>
        /// Builds a group from the reader's current row, so the caller must already have moved the
        /// reader to that row. A DBNull in either column becomes an empty string.
        /// </summary>
        private SubscriptionTypeGroup CreateSubscriptionTypeGroup(SqlDataReader dataRow)
        {
            SubscriptionTypeGroup cat = new SubscriptionTypeGroup();

            cat.ID = Convert.ToString(dataRow["SubscriptionTypeGroupID"]);
            cat.Description = Convert.ToString(dataRow["SubscriptionTypeGroupDescription"]);
            return cat;
        }

        /// <summary>
        /// Inserts a subscription row using only the core fields. This overload does not send any
        /// of the optional date parameters.
        /// </summary>
        private void InsertSubscription(int autoRenewInd, int duration, int durationType, int memberid, DateTime startDate, DateTime endDate, string paymentMethodId, string siteid, int subRef, string subType, int linkInd, int linkRef)
        {
            // Clears earlier parameters, and the ResetParameters call after execution stops these
            // parameters from carrying over to the next procedure run on this instance.
            ResetParameters();
            SetInputParameter("@AutoRenewInd", SqlDbType.Int, autoRenewInd);
            SetInputParameter("@MemberID", SqlDbType.Int, memberid);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);
            SetInputParameter("@EndDate", SqlDbType.DateTime, endDate);
            // Id values are sent as NVarChar with a size of 15.
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteid);
            SetInputParameter("@SubsRef", SqlDbType.Int, subRef);
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 15, subType);
            SetInputParameter("@LinkInd", SqlDbType.Int, linkInd);
            SetInputParameter("@LinkRef", SqlDbType.Int, linkRef);

            int newSubsId = 0;

            // newSubsId is passed by ref to ExecuteStoredProc and is not returned to the caller.
            ReturnValue rv = ExecuteStoredProc("GCUSP_InsertSubscription", ref newSubsId);

            ResetParameters();
        }

        /// <summary>
        /// Inserts one row per product through GCUSP_InsertSubscriptionProducts, all linked to the
        /// same subscription reference. An empty sequence runs no procedure.
        /// </summary>
        internal void InsertDiscountProducts(IEnumerable<SubscriptionProductDetail> lstMrmSubProducts, string subscriptionReference)
        {
            ResetParameters();           
            foreach (SubscriptionProductDetail eachProduct in lstMrmSubProducts)
            {
              SetInputParameter("@AdjustedProductPrice", SqlDbType.Decimal, 9, eachProduct.AdjustedPrice, 18, 2);
              SetInputParameter("@AllocationTypeInd", SqlDbType.SmallInt, eachProduct.AllocationTypeInd);
              SetInputParameter("@DiscountRoundTo", SqlDbType.Decimal, 9, eachProduct.DiscountRoundTo, 18, 2);
              SetInputParameter("@DiscountToApply", SqlDbType.Decimal, 9, eachProduct.DiscountToApply, 18, 2);
              SetInputParameter("@DiscountTypeInd", SqlDbType.SmallInt, eachProduct.DiscountTypeInd);
              SetInputParameter("@OriginalProductPrice", SqlDbType.Decimal, 9, eachProduct.OriginalProductPrice, 18, 2);
              SetInputParameter("@ProductID", SqlDbType.NVarChar, 15, eachProduct.ProductId);
              // The reference arrives as a string and is converted for every product. A null
              // reference becomes 0, and text that is not numeric makes Convert.ToInt32 throw.
              SetInputParameter("@SubscriptionRef", SqlDbType.Int, Convert.ToInt32(subscriptionReference));
              // A new GUID is created for each product, so every inserted row gets its own rowguid
              // value.
              SetInputParameter("@rowguid", SqlDbType.UniqueIdentifier, Guid.NewGuid());

              int newSubsId = 0;

              ReturnValue rv = ExecuteStoredProc("GCUSP_InsertSubscriptionProducts", ref newSubsId);

              // Parameters are cleared after each product so the next iteration does not add a
              // second set of the same names.
              ResetParameters(); 
            }
        }

        private void InsertSubscription(int autoRenewInd, int memberid, DateTime startDate, DateTime endDate, string paymentMethodId, string siteid, int subRef, string subType, int linkInd, int linkRef, DateTime? earliestEndDate, DateTime? renewalStopDate, DateTime? nextDebitDate)
        {
            InsertSubscription(autoRenewInd, memberid, startDate, endDate, paymentMethodId, siteid, subRef, subType, linkInd, linkRef, earliestEndDate, renewalStopDate, nextDebitDate, 0);
        }

        private void InsertSubscription(int autoRenewInd, int memberid, DateTime startDate, DateTime endDate, string paymentMethodId, string siteid, int subRef, string subType, int linkInd, int linkRef, DateTime? earliestEndDate, DateTime? renewalStopDate, DateTime? nextDebitDate, byte primaryPays)
        {
            ResetParameters();
            SetInputParameter("@AutoRenewInd", SqlDbType.Int, autoRenewInd);
            SetInputParameter("@MemberID", SqlDbType.Int, memberid);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);
            SetInputParameter("@EndDate", SqlDbType.DateTime, endDate);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteid);
            SetInputParameter("@SubsRef", SqlDbType.Int, subRef);
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 15, subType);
            SetInputParameter("@LinkInd", SqlDbType.Int, linkInd);
            SetInputParameter("@LinkRef", SqlDbType.Int, linkRef);
            SetInputParameter("@PrimaryPays", SqlDbType.Bit, primaryPays);
            // An optional date is sent only when it has a value. EarliestEndDate must also be
            // later than DateTime.MinValue, so MinValue counts as no date and the parameter is
            // left out.
            if (earliestEndDate.HasValue && earliestEndDate.Value > DateTime.MinValue) SetInputParameter("@EarliestEndDate", SqlDbType.DateTime, earliestEndDate.Value);
            if (renewalStopDate.HasValue) SetInputParameter("@RenewalStopDate", SqlDbType.DateTime, renewalStopDate.Value);
            if (nextDebitDate.HasValue) SetInputParameter("@NextDebitDate", SqlDbType.DateTime, nextDebitDate.Value);

            int newSubsId = 0;

            ReturnValue rv = ExecuteStoredProc("GCUSP_InsertSubscription", ref newSubsId);

            ResetParameters();
        }

        /// <summary>
        /// Inserts a subscription that also records an original price level and status id, each
        /// sent as NVarChar with a size of 15.
        /// </summary>
        private void InsertSubscription(int autoRenewInd, int duration, int durationType, int memberid, DateTime startDate, DateTime endDate, string paymentMethodId, string siteid, int subRef, string subType, int linkInd, int linkRef, DateTime? earliestEndDate, string originalPriceLevelId, string originalStatusId)
        {
            ResetParameters();
            SetInputParameter("@AutoRenewInd", SqlDbType.Int, autoRenewInd);
            SetInputParameter("@MemberID", SqlDbType.Int, memberid);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);
            SetInputParameter("@EndDate", SqlDbType.DateTime, endDate);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteid);
            SetInputParameter("@SubsRef", SqlDbType.Int, subRef);
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 15, subType);
            SetInputParameter("@LinkInd", SqlDbType.Int, linkInd);
            SetInputParameter("@LinkRef", SqlDbType.Int, linkRef);
            // As in the other overload, a null EarliestEndDate or one equal to DateTime.MinValue
            // is not sent.
            if (earliestEndDate.HasValue && earliestEndDate.Value > DateTime.MinValue) SetInputParameter("@EarliestEndDate", SqlDbType.DateTime, earliestEndDate.Value);
            SetInputParameter("@OriginalPriceLevelId", SqlDbType.NVarChar, 15, originalPriceLevelId);
            SetInputParameter("@OriginalStatusId", SqlDbType.NVarChar, 15, originalStatusId);
            int newSubsId = 0;

            ReturnValue rv = ExecuteStoredProc("GCUSP_InsertSubscription", ref newSubsId);

            ResetParameters();
        }

        #endregion //Private
    }

}
