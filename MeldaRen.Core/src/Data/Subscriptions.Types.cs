/*
 * Reads subscription data from SQL Server through stored procedures and one scalar SQL function,
 * and maps each row into result objects: subscription types and groups, prices, one-off products,
 * and site settings. Nearly every method follows the same order. It calls ResetParameters, binds
 * its inputs with SetInputParameter, runs the query, converts each column with Convert, then
 * closes the reader. The input parameters are held on this object between those calls, so that
 * order matters. GetSubScriptionTypeDetails feeds its rows into FillSubscriptionGroupRestrictions,
 * which runs a further query per row. The members also include a paired create and delete call for
 * a cache keyed by a Guid and a member id.
 */
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace MeldaRen.Core.Data
{
    public partial class Subscriptions : BaseDataObject, ISubscriptionData
    {
        /// <summary>
        /// Loads group ids only when RestrictedSubTypeId is null or empty. A subscription tied to
        /// one restricted type keeps whatever RestrictedSubGroupIds it already had. The same object
        /// is returned.
        /// </summary>
        private SubscriptionDetailsResult FillSubscriptionGroupRestrictions(SubscriptionDetailsResult sub)
        {
            if (string.IsNullOrEmpty(sub.RestrictedSubTypeId))
            {
                // One extra database query per subscription. Each restriction's
                // SubscriptionTypeGroupId becomes one entry in the array, in the order the
                // restrictions come back.
                List<SubscriptionTypeRestriction> restrictedTypes = GetSubscriptionTypeRestrictions(sub.SubId);
                sub.RestrictedSubGroupIds = restrictedTypes.Select(r => r.SubscriptionTypeGroupId).ToArray();
            }
            return sub;
        }

        /// <summary>
        /// Runs one GetSubscriptionTypeRestrictions query for each entry that has no
        /// RestrictedSubTypeId. For example, five rows with two restricted ids cause three queries.
        /// An empty list causes none.
        /// </summary>
        private void FillSubscriptionGroupRestrictions(List<SubscriptionDetailsResult> subs)
        {
            for (int i = 0; i < subs.Count; i++)
            {
                // if it has a restricted sub id the we don't need to set this value!
                if (string.IsNullOrEmpty(subs[i].RestrictedSubTypeId))
                {
                    // The element is copied to a local, changed and written back at index i. That
                    // way the change reaches the list whether SubscriptionDetailsResult is a class
                    // or a struct.
                    SubscriptionDetailsResult sub = subs[i];
                    List<SubscriptionTypeRestriction> restrictedTypes = GetSubscriptionTypeRestrictions(subs[i].SubId);
                    sub.RestrictedSubGroupIds = restrictedTypes.Select(r => r.SubscriptionTypeGroupId).ToArray();
                    subs[i] = sub;
                }
            }
        }

        /// <summary>
        /// Returns one entry per row, pairing a subscription type id with its group id. A member
        /// with no rows gives an empty list, not null.
        /// </summary>
        public List<MemberSubscriptionTypeGroup> GetValidSubscriptionTypesForLinksOnly(int memberId)
        {
            ResetParameters();
            List<MemberSubscriptionTypeGroup> results = new List<MemberSubscriptionTypeGroup>();
            SetInputParameter("@memberId", SqlDbType.Int, memberId);
            MemberSubscriptionTypeGroup memSubTypeGroup;
            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetValidSubscriptionTypesForLinksOnly");
            while (rdr.Read())
            {
                memSubTypeGroup = new MemberSubscriptionTypeGroup();
                // SubTypeId here is a column-name member of the class, not a property of
                // memSubTypeGroup. Convert.ToString turns a NULL column into an empty string.
                memSubTypeGroup.SubTypeId = Convert.ToString(rdr[SubTypeId]);
                memSubTypeGroup.SubTypeGroupId = Convert.ToString(rdr["SubscriptionTypeGroupID"]);
                results.Add(memSubTypeGroup);
            }
            rdr.Close();
            return results;
        }

        public List<MemberSubscriptionTypeGroup> GetValidSubscriptionTypesForMemberAndLinks(int memberId)
        {
            ResetParameters();
            List<MemberSubscriptionTypeGroup> results = new List<MemberSubscriptionTypeGroup>();
            SetInputParameter("@memberId", SqlDbType.Int, memberId);
            MemberSubscriptionTypeGroup memSubTypeGroup;
            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetValidSubscriptionTypesForMemberAndLinks");
            while (rdr.Read())
            {
                memSubTypeGroup = new MemberSubscriptionTypeGroup();
                memSubTypeGroup.SubTypeId = Convert.ToString(rdr[SubTypeId]);
                memSubTypeGroup.SubTypeGroupId = Convert.ToString(rdr["SubscriptionTypeGroupID"]);
                results.Add(memSubTypeGroup);
            }
            rdr.Close();
            return results;
        }

        /// <summary>
        /// Lists the one-off products for a subscription type at a given price level and member.
        /// Each row becomes a product id, a description and a price.
        /// </summary>
        public List<SubscriptionOneOffProducts> GetSubscriptionOneOffProductsWithPrices(string subTypeId, string priceLevelId, int memberId)
        {
            ResetParameters();
            List<SubscriptionOneOffProducts> results = new List<SubscriptionOneOffProducts>();

            SetInputParameter("@SubTypeId", SqlDbType.NVarChar, 15, subTypeId);
            SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, 50, priceLevelId);
            SetInputParameter("@MemberID", SqlDbType.Int, 15, memberId);
            SubscriptionOneOffProducts subOneOff;

            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetOneOffProductsForSubscriptionWithPrices");
            while (rdr.Read())
            {
                subOneOff = new SubscriptionOneOffProducts();
                subOneOff.ProductId = Convert.ToString(rdr["ProductID"]);
                subOneOff.Description = Convert.ToString(rdr[Description]);
                // Convert.ToDecimal throws InvalidCastException on a NULL Price, so the procedure
                // must return a value in every row.
                subOneOff.Price = Convert.ToDecimal(rdr["Price"]);
                results.Add(subOneOff);
            }
            rdr.Close();
            return results;

        }

        /// <summary>
        /// Forwards with useSubTypePriceLevel set to false.
        /// </summary>
        public List<SubscriptionDetailsResult> GetSubScriptionTypeDetails(string siteID, int memberId, string subTypeGroupId, string priceLevelId, int genderId)
        {
            return GetSubScriptionTypeDetails(siteID, memberId, subTypeGroupId, priceLevelId, genderId, false);
        }

        /// <summary>
        /// Reads every subscription in a type group for a site, with prices for the given price
        /// level, member and gender. It then attaches the group restrictions once all rows are
        /// read.
        /// </summary>
        public List<SubscriptionDetailsResult> GetSubScriptionTypeDetails(string siteID, int memberId, string subTypeGroupId, string priceLevelId, int genderId, bool useSubTypePriceLevel)
        {
            ResetParameters();
            List<SubscriptionDetailsResult> results = new List<SubscriptionDetailsResult>();

            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteID);
            SetInputParameter("@MemberID", SqlDbType.Int, 15, memberId);
            SetInputParameter("@SubTypeGroupId", SqlDbType.NVarChar, 50, subTypeGroupId);
            SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, 50, priceLevelId);
            SetInputParameter("@GenderId", SqlDbType.Int, 15, genderId);
            // The flag is sent as an Int, 1 for true and 0 for false, not as a Bit.
            SetInputParameter("@UseSubTypePriceLevel", SqlDbType.Int, (useSubTypePriceLevel ? 1 : 0));

            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetSiteSubsForSubTypeGroup");
            while (rdr.Read())
            {
                // Text columns that are NULL become empty strings through Convert.ToString. The
                // Convert.ToInt32, ToBoolean and ToDecimal calls here throw on NULL, so those
                // columns must always have values.
                var subscriptionDetailsResult = new SubscriptionDetailsResult
                {
                    SubId = Convert.ToString(rdr["ID"]),
                    SubDescription = Convert.ToString(rdr[Description]),
                    SubSecondLangDescription = Convert.ToString(rdr[SecondLanguageDescription]),
                    paymentMethodID = Convert.ToString(rdr["PaymentMethodID"]),
                    duration = Convert.ToInt32(rdr[Duration]),
                    durationType = Convert.ToInt32(rdr[DurationTypeInd]),
                    proRata = Convert.ToInt32(rdr[ProRataInd]),
                    collectionInterface = Convert.ToInt32(rdr[CollectionInterfaceInd]),
                    WebComments = Convert.ToString(rdr[WebComments]),
                    SecondLanguageWebComments = Convert.ToString(rdr["SecondLanguageWebComments"]),
                    WebPromotion = Convert.ToString(rdr["WebPromotion"]),
                    SecondLanguageWebPromotion = Convert.ToString(rdr["SecondLanguageWebPromotion"]),
                    LookAheadPeriod = Convert.ToInt32(rdr["LookAheadPeriod"]),
                    LookAheadPeriodNotSet = Convert.ToBoolean(rdr["LookAheadPeriodNotSet"]),
                    SubStartupType = Convert.ToInt32(rdr[SubStartupType]),
                    Units = Convert.ToInt32(rdr[Units]),
                    UnitType = Convert.ToInt32(rdr[UnitType]),
                    OneOffFee = Convert.ToDecimal(rdr["OneOffFee"]),
                    FinalPrice = Convert.ToDecimal(rdr["Price"]),
                };

                // AutoRenewInd is parsed from its text form and falls back to 0 when IsNotNull is
                // false. A value such as "1" gives 1.
                subscriptionDetailsResult.autoRenew = rdr[AutoRenewInd].IsNotNull() ? int.Parse(rdr[AutoRenewInd].ToString()) : 0;
                subscriptionDetailsResult.RestrictedSubTypeId = Convert.ToString(rdr["RestrictedSubTypeId"]);
                // NULL becomes a null age. Any other value passes through Convert.ToInt16 before
                // widening to int, so a value above 32767 throws OverflowException.
                subscriptionDetailsResult.MinimumAge = rdr["MinimumAge"] == DBNull.Value ? null : (int?)Convert.ToInt16(rdr["MinimumAge"]);
                subscriptionDetailsResult.MaximumAge = rdr["MaximumAge"] == DBNull.Value ? null : (int?)Convert.ToInt16(rdr["MaximumAge"]);
                // -1 stands for a NULL ConcessionType. For example, a NULL column yields -1, while
                // 2 yields 2.
                subscriptionDetailsResult.ConcessionType = rdr["ConcessionType"] == DBNull.Value ? -1 : Convert.ToInt16(rdr["ConcessionType"]);
                subscriptionDetailsResult.ConcessionMessage = Convert.ToString(rdr["ConcessionMessage"]);
                subscriptionDetailsResult.SecondLanguageConcessionMessage = Convert.ToString(rdr["SecondLanguageConcessionMessage"]);
                // The column is optional. A result set without SubscriptionPriceLevelId gives
                // String.Empty instead of an IndexOutOfRangeException from the reader.
                subscriptionDetailsResult.SubscriptionPriceLevel = rdr.FieldExists("SubscriptionPriceLevelId") ? Convert.ToString(rdr["SubscriptionPriceLevelId"]) : String.Empty;

                results.Add(subscriptionDetailsResult);
            }
            rdr.Close();

            // This runs after rdr.Close, so the per-row restriction queries start only once this
            // reader is finished rather than while it is still open.
            FillSubscriptionGroupRestrictions(results);

            return results;
        }

        /// <summary>
        /// Calls the scalar function GCUDF_IsMemberSubscriptionValid as inline SQL text. The values
        /// are bound as parameters, not built into the string. The raw scalar is returned
        /// unconverted, so callers must cast it themselves.
        /// </summary>
        public object GetMemberSubscriptionReference(int memberID, string subscriptionID, DateTime selectedDate)
        {
            ResetParameters();
            object results = null;
            string sql = "SELECT [dbo].GCUDF_IsMemberSubscriptionValid(@MemberID, @SelectedStartDate, @SubID)";
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@SelectedStartDate", SqlDbType.DateTime, selectedDate);
            SetInputParameter("@SubID", SqlDbType.NVarChar, 15, subscriptionID);
            results = ExecuteScalar(sql, CommandType.Text);
            return results;
        }

        /// <summary>
        /// siteList is sent as one NVarChar of up to 3999 characters. The whole result set is
        /// returned as a DataTable without any mapping.
        /// </summary>
        public DataTable GetOnLineSubscriptionsTable(string siteList, int memberId)
        {
            ResetParameters();

            SetInputParameter("@SiteId", SqlDbType.NVarChar, 3999, siteList);
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            DataTable subscriptions = ExecuteDataTable("GCUSP_GetSiteSubs", CommandType.StoredProcedure);

            return subscriptions;
        }

        /// <summary>
        /// Returns the member's valid subscription types for a start date. A null startDate means
        /// today at midnight, local time.
        /// </summary>
        public List<SubscriptionType> GetValidMemberSubscription(int memberId, DateTime? startDate = null)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate ?? DateTime.Now.Date);

            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetValidMemberSubscription");
            var results = new List<SubscriptionType>();
            while (rdr.Read())
            {
                // ApplyToLinks is true for any nonzero value, so 2 maps to true and 0 to false.
                var subscrp = new SubscriptionType
                {
                    SubTypeId = Convert.ToString(rdr["Id"]),
                    Description = Convert.ToString(rdr[Description]),
                    SecondLanguageDescription = Convert.ToString(rdr[SecondLanguageDescription]),
                    ProRataInd = Convert.ToBoolean(rdr[ProRataInd]),
                    WebComments = Convert.ToString(rdr[WebComments]),
                    Instalments = Convert.ToInt32(rdr[Instalments]),
                    Duration = Convert.ToInt32(rdr[Duration]),
                    DurationType = (DurationType)(Convert.ToInt32(rdr[DurationTypeInd])),
                    PaymentMethodId = Convert.ToString(rdr[PaymentMethodId]),
                    PaymentMethodDescription = Convert.ToString(rdr["PaymentMethodDescription"]),
                    Price = Convert.ToDecimal(rdr["price"]),
                    ApplyToLinks = Convert.ToInt32(rdr[ApplyToLinksInd]) != 0,
                    Priority = ColumnExists(Priority, rdr) && (rdr[Priority] != DBNull.Value) ? Convert.ToInt32(rdr[Priority]) : (int?)null,
                    PreventConcurrencyInd = ColumnExists(PreventConcurrencyInd, rdr) && (rdr[PreventConcurrencyInd] != DBNull.Value) ? Convert.ToInt32(rdr[PreventConcurrencyInd]) : (int?)null
                };

                results.Add(subscrp);
            }
            rdr.Close();
            return results;
        }

        /// <summary>
        /// Fills only SubTypeId from each row. Every other member of the returned SubscriptionType
        /// objects keeps its default value.
        /// </summary>
        public List<SubscriptionType> GetValidMemberSubscriptionByDate(int memberId, DateTime? startDate = null)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate ?? DateTime.Now.Date);
            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetValidMemberSubscriptionWithSales");
            var results = new List<SubscriptionType>();
            while (rdr.Read())
            {
                var subscrp = new SubscriptionType
                {
                    SubTypeId = Convert.ToString(rdr["SubTypeID"])
                };
                results.Add(subscrp);
            }
            rdr.Close();
            return results;
        }

        public List<SubscriptionType> GetAvailableSubscriptions(int memberId, string siteId, bool webBookableOnly, DateTime? startDate = null, bool ignoreConcurrencyCheck = false, bool checkSubscriptionTypeSiteGroupID = false, string overridePriceLevel = "", bool? filterCorporateSubscriptions = null, bool upgradeDowngrade = false)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // The bool inputs go out as Bit parameters, unlike the 1/0 Int used by
            // GetSubScriptionTypeDetails.
            SetInputParameter("@WebBookableOnly", SqlDbType.Bit, webBookableOnly);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 3999, siteId);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate ?? DateTime.Now.Date);
            SetInputParameter("@IgnoreConcurrencyCheck", SqlDbType.Bit, ignoreConcurrencyCheck);
            SetInputParameter("@CheckSubscriptionTypeSiteGroupID", SqlDbType.Bit, checkSubscriptionTypeSiteGroupID);
            SetInputParameter("@UpgradeDowngrade", SqlDbType.Bit, upgradeDowngrade);

            if (!string.IsNullOrEmpty(overridePriceLevel))
                SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, overridePriceLevel);

            if (filterCorporateSubscriptions != null)
            {
                SetInputParameter("@FilterCorporateSubscriptions", SqlDbType.Bit, filterCorporateSubscriptions.Value);
            }

            SqlDataReader rdr = ExecuteStoredProc("GCUSP_AvailableSubscriptions");
            var results = new List<SubscriptionType>();
            while (rdr.Read())
            {
                // Rows without a price are dropped before any mapping, so the list can be shorter
                // than the result set. The Convert.ToDecimal below would also throw on NULL.
                if (rdr["price"] == DBNull.Value)
                {
                    continue;
                }

                var subscrp = new SubscriptionType
                {
                    SubTypeId = Convert.ToString(rdr["Id"]),
                    Description = Convert.ToString(rdr[Description]),
                    SecondLanguageDescription = Convert.ToString(rdr[SecondLanguageDescription]),
                    ProRataInd = Convert.ToBoolean(rdr[ProRataInd]),
                    WebComments = Convert.ToString(rdr[WebComments]),
                    Instalments = Convert.ToInt32(rdr[Instalments]),
                    Duration = Convert.ToInt32(rdr[Duration]),
                    DurationType = (DurationType)(Convert.ToInt32(rdr[DurationTypeInd])),
                    PaymentMethodId = Convert.ToString(rdr[PaymentMethodId]),
                    PaymentMethodDescription = Convert.ToString(rdr["PaymentMethodDescription"]),
                    Price = Convert.ToDecimal(rdr["price"]),
                    ApplyToLinks = Convert.ToInt32(rdr[ApplyToLinksInd]) != 0,
                    Priority = ColumnExists(Priority, rdr) && (rdr[Priority] != DBNull.Value) ? Convert.ToInt32(rdr[Priority]) : (int?)null,
                    PreventConcurrencyInd = ColumnExists(PreventConcurrencyInd, rdr) && (rdr[PreventConcurrencyInd] != DBNull.Value) ? Convert.ToInt32(rdr[PreventConcurrencyInd]) : (int?)null,
                    AllowDuplicate = Convert.ToBoolean(rdr[AllowDuplicateSubscriptions]),
                    CollectionInterface = (CollectionInterfaceInd)Convert.ToInt32(rdr[CollectionInterfaceInd])
                };

                results.Add(subscrp);
            }
            rdr.Close();
            return results;
        }

        /// <summary>
        /// Maps a reduced set of columns for the archivable types, with no inputs.
        /// SecondLanguageDescription, Price and the payment description stay at their defaults.
        /// </summary>
        public List<SubscriptionType> GetAllArchivableSubscriptionTypes()
        {
            ResetParameters();
            SqlDataReader rdr = ExecuteStoredProc("MC_GetArchivableSubscriptionTypes");
            var results = new List<SubscriptionType>();
            while (rdr.Read())
            {
                var subscrp = new SubscriptionType
                {
                    SubTypeId = Convert.ToString(rdr["Id"]),
                    Description = Convert.ToString(rdr[Description]),
                    ProRataInd = Convert.ToBoolean(rdr[ProRataInd]),
                    WebComments = Convert.ToString(rdr[WebComments]),
                    Instalments = Convert.ToInt32(rdr[Instalments]),
                    Duration = Convert.ToInt32(rdr[Duration]),
                    DurationType = (DurationType)(Convert.ToInt32(rdr[DurationTypeInd])),
                    PaymentMethodId = Convert.ToString(rdr[PaymentMethodId])
                };
                results.Add(subscrp);
            }
            rdr.Close();
            return results;
        }

        public List<SubscriptionType> GetAllSubscriptionTypes()
        {
            return GetAllSubscriptionTypes((string)null);
        }

        public List<SubscriptionType> GetAllSubscriptionTypes(string searchText)
        {
            ResetParameters();
            // A null or empty searchText leaves @SearchText unbound, so the procedure returns its
            // unfiltered result.
            if (!string.IsNullOrEmpty(searchText))
                SetInputParameter("@SearchText", SqlDbType.NVarChar, searchText);

            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetAllSubscriptionTypes");
            var results = new List<SubscriptionType>();
            while (rdr.Read())
            {
                var subscrp = new SubscriptionType
                {
                    SubTypeId = Convert.ToString(rdr["Id"]),
                    Description = Convert.ToString(rdr[Description]),
                };
                results.Add(subscrp);
            }
            rdr.Close();
            return results;
        }

        /// <summary>
        /// Forwards null, so no search filter is sent.
        /// </summary>
        public List<SubscriptionType> GetAllSubscriptionTypesWithEmail()
        {
            return GetAllSubscriptionTypesWithEmail(null);
        }

        public List<SubscriptionType> GetAllSubscriptionTypesWithEmail(string searchText)
        {
            ResetParameters();
            if (!string.IsNullOrEmpty(searchText))
                SetInputParameter("@SearchText", SqlDbType.NVarChar, searchText);

            SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetAllSubscriptionTypesWithEmail");
            var results = new List<SubscriptionType>();
            while (rdr.Read())
            {
                var subscrp = new SubscriptionType
                {
                    SubTypeId = Convert.ToString(rdr["Id"]),
                    Description = Convert.ToString(rdr[Description]),
                    NewMembershipEmailId = rdr[NewMembershipEmailId] != DBNull.Value ? Convert.ToInt32(rdr[NewMembershipEmailId]) : (int?)null,
                    BlockNewMembershipEmail = Convert.ToBoolean(rdr[BlockNewMembershipEmail])
                };
                results.Add(subscrp);
            }
            rdr.Close();
            return results;
        }


        /// <summary>
        /// Reads a site's subscription purchase settings into out parameters. With zero rows, the
        /// defaults of "", "" and "0" are returned.
        /// </summary>
        public void IsSubscriptionEnabled(string siteid, bool checkPayement, out string connectSubPurchaseModule, out string webPaymentMethod, out string webOnLineAuthInterface)
        {
            ResetParameters();
            SetInputParameter("@siteid", SqlDbType.NVarChar, siteid);
            connectSubPurchaseModule = "";
            webPaymentMethod = "";
            webOnLineAuthInterface = "0";
            using (SqlDataReader record = ExecuteStoredProc("GCUSP_ConnectIsSubscriptionEnabled"))
            {
                if (record != null)
                {
                    if (record.HasRows)
                    {
                        // Each row overwrites the previous values, so with several rows the last
                        // one wins.
                        while (record.Read())
                        {
                            // GetString throws SqlNullValueException if ConnectSubPurchaseModule
                            // is NULL. The two columns below use Convert.ToString, which turns
                            // NULL into an empty string.
                            connectSubPurchaseModule = record.GetString(record.GetOrdinal("ConnectSubPurchaseModule"));
                            webPaymentMethod = Convert.ToString(record.GetValue(record.GetOrdinal("WebPaymentMethod")));
                            webOnLineAuthInterface = Convert.ToString(record.GetValue(record.GetOrdinal("WebOnLineAuthInterface")));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds cache rows keyed by uniqueID and memberID for the selected date and time. The
        /// same pair is passed to DeleteMemberSubscriptionsCache to remove them.
        /// </summary>
        public bool CreateMemberSubscriptionsCache(Guid uniqueID, int memberID, DateTime selectedDateTime)
        {
            ResetParameters();
            SetInputParameter("@UniqueID", SqlDbType.UniqueIdentifier, uniqueID);
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@SelectedDateTime", SqlDbType.DateTime, selectedDateTime);
            // The scalar result is discarded. The method returns true whenever ExecuteScalar
            // returns, and any failure surfaces as an exception rather than false.
            ExecuteScalar("GCUSP_CreateMemberSubscriptionsCache");
            // Parameters are reset again after the call, so these inputs are cleared before the
            // next query on this object.
            ResetParameters();
            return true;
        }

        /// <summary>
        /// Removes the cache rows created by CreateMemberSubscriptionsCache for the same uniqueID
        /// and memberID pair. It returns true on the same terms.
        /// </summary>
        public bool DeleteMemberSubscriptionsCache(Guid uniqueID, int memberID)
        {
            ResetParameters();
            SetInputParameter("@UniqueID", SqlDbType.UniqueIdentifier, uniqueID);
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            ExecuteScalar("GCUSP_DeleteMemberSubscriptionsCache");
            ResetParameters();
            return true;
        }

        /// <summary>
        /// Lists every subscription type group as an id and a description. The using block disposes
        /// the reader even if a conversion throws partway through.
        /// </summary>
        public List<SubscriptionTypeGroup> GetAllSubscriptionTypeGroups()
        {
            using (SqlDataReader rdr = ExecuteStoredProc("GCUSP_GetSubscriptionTypeGroups"))
            {
                var results = new List<SubscriptionTypeGroup>();

                while (rdr.Read())
                    results.Add(new SubscriptionTypeGroup
                    {
                        ID = Convert.ToString(rdr["ID"]),
                        Description = Convert.ToString(rdr[Description])
                    });

                // Returning inside the using block still disposes the reader before the list
                // reaches the caller.
                return results;
            }
        }
    }
}
