/*
 * Looks up, validates and records promotion codes for subscription types, mostly through stored
 * procedures run with the parameter set that BaseDataObject keeps on the instance. Each method
 * that queries calls ResetParameters before adding its own parameters, so a nested lookup must
 * finish before the outer method sets up its next call. Validation takes two steps:
 * GetPromotionBySubtypeId finds the promotion row, and GetPromotionBySubtypeIdWithDiscounts then
 * attaches its discounts; ValidateSubTypePromotionCode picks the first discount from those. Once
 * invoices are paid, TidyUpPromotionOnPaid goes through each invoice, updates usage, removes the
 * promotion lock and saves a usage record.
 */
namespace MeldaRen.Core.Data
{
    #region Using Directives

    using MeldaRen.Core.Data.BaseObjects;
    using MeldaRen.Core.Transport;
    using MeldaRen.Core.Transport.ResultObjects;
    using MeldaRen.Core.Utilities;
    using System;
    using System.Data;
    using System.Linq;
    using System.Collections.Generic;

    #endregion


    public class Promotions : BaseDataObject, IPromotions
    {
        /// <summary>
        /// Constructor is getting called here while creating the new object
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="useTrustedSecurity"></param>
        /// <param name="applicationName"></param>
        public Promotions(string dbName, string serverName, string userId, string password,
                                            bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {

        }

        #region Constructors
        public Promotions(string dbName, string serverName)
            : base(dbName, serverName)
        { }
        public Promotions() { }
        public Promotions(string connectionString) : base(connectionString) { }
        public Promotions(DatabasePrefix databasePrefix) : base(databasePrefix) { }
        public Promotions(BaseDataObject shareConnectionWithObject)
            : base(shareConnectionWithObject)
        { }
        #endregion

        /// <summary>
        /// Used by the UI service to determine whether a given promo code is valid for a given subscription type
        /// </summary>
        /// <param name="promoCode"></param>
        /// <param name="subtypeId"></param>
        /// <returns></returns>
        public SubscriptionTypesDiscount ValidateSubTypePromotionCode(string subTypeId, string promoCode, bool checkUsages = true, string appId = null, DateTime? subStartDate = null)
        {
            int promoId;
            // The promotion ID is discarded here; callers that need it use the out overload.
            return ValidateSubTypePromotionCode(subTypeId, promoCode, out promoId, checkUsages, appId, subStartDate);
        }

        /// <summary>
        /// OUT version of method for use in the session code where the promotion code ID is also required.
        /// The Promotion object still holds the Promotion ID so it can be used to return back to the Business Logic class.
        /// </summary>
        /// <param name="promoCode"></param>
        /// <param name="subtypeId"></param>
        /// <returns></returns>
        public SubscriptionTypesDiscount ValidateSubTypePromotionCode(string subTypeId, string promoCode, 
                                                                        out int promoId, bool checkUsages = true, string appId = null, DateTime? subStartDate = null)
        {
            SubscriptionTypesDiscount subTypeDisc = null;
            promoId = 0;

            Promotion promotion = this.GetPromotionBySubtypeIdWithDiscounts(subTypeId, promoCode, checkUsages, appId, subStartDate);

            // Returns null when no promotion matches or the promotion has no discounts, and
            // promoId then stays 0.
            if (promotion != null && promotion.DiscountsAssigned.Count() > 0)
            {
                promoId = promotion.ID;
                // Only the first discount is used. It is the same object held in
                // promotion.DiscountsAssigned, and it is changed in place with the promotion's ID
                // and code so that later pricing code knows which code applied.
                subTypeDisc = promotion.DiscountsAssigned.First();
                subTypeDisc.PromotionId = promotion.ID;
                subTypeDisc.PromotionCodeApplied = promotion.Code;
            }

            return subTypeDisc;
        }

        /// <summary>
        /// Temporarily applies a discount (from a valid promo code) to a sub's details
        /// </summary>
        /// <param name="subParameters"></param>
        /// <param name="discount"></param>
        /// <returns></returns>
        public SubscriptionDetailsResult AssignDiscountToSub(SubscriptionDetailsParameters subParameters, SubscriptionTypesDiscount discount, bool IsSubscriptionViewOrRenewSelected, 
            int decimalPlaces = 2, bool useRealCutOff = false)
        {
            MeldaRen.Core.Buisness.Subscription sub = new MeldaRen.Core.Buisness.Subscription();

            // Clears any discount left on the parameters by an earlier call, so a null discount
            // prices the subscription with no extra discount instead of reusing the old one. The
            // caller's parameters object is changed in place and stays changed after the method
            // returns.
            subParameters.AdditionalDiscount = null;
            subParameters.IsSubscriptionViewOrRenewSelected = IsSubscriptionViewOrRenewSelected;

            if (discount != null)
            {
                subParameters.AdditionalDiscount = discount;
            }

            return sub.GetDiscountedSubDetails(subParameters, "", decimalPlaces, 0, false, useRealCutOff);

        }

        /// <summary>
        /// Basic wrapper for GetPromotionBySubtypeIdWithDiscounts, so the UI can call Promotions.GetPromotionBySubtypeId
        /// </summary>
        /// <param name="subTypeId"></param>
        /// <param name="promoCode"></param>
        /// <returns></returns>
        public Promotion GetPromotionBySubtypeId(string subTypeId, string promoCode, 
                                                  bool checkUsages = true, string appId = null, DateTime? validOnDate = null)
        {
            Promotion promotion = null;
            // A null date means the promotion is checked for today. DateTime.Today has no time
            // part, so the value sent is midnight of the current day.
            validOnDate = validOnDate ?? DateTime.Today;

            this.ResetParameters();

            this.SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 25, subTypeId);
            this.SetInputParameter("@PromoCode", SqlDbType.NVarChar, 25, promoCode);
            this.SetInputParameter("@CheckUsages", SqlDbType.Bit, checkUsages);
            this.SetInputParameter("@AppID", SqlDbType.NVarChar, 25, appId);
            this.SetInputParameter("@ValidOnDate", SqlDbType.DateTime, validOnDate);

            DataTable results = this.ExecuteDataTable("GCUSP_GetPromotionBySubtypeAndCode", CommandType.StoredProcedure);

            List<Promotion> promotions = new List<Promotion>();
            this.DatatableToPromotion(results, promotions);

            // When the procedure returns several rows, only the first mapped row is kept. When it
            // returns none, the method returns null.
            if (promotions.Count() > 0) promotion = promotions.First();

            return promotion;
        }

        /// <summary>
        /// Used directly in Promotions tab codebehind - does not need to return a row when usages &lt; 0 or wrong AppID
        /// </summary>
        /// <param name="subTypeId"></param>
        /// <param name="promoCode"></param>
        /// <returns></returns>
        public Promotion GetPromotionBySubtypeIdWithoutValidation(string subTypeId, string promoCode, string appId = null)
        {
            Promotion promotion = null;

            this.ResetParameters();

            this.SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 25, subTypeId);
            this.SetInputParameter("@PromoCode", SqlDbType.NVarChar, 25, promoCode);
            this.SetInputParameter("@AppID", SqlDbType.NVarChar, 25, appId);

            // Sends only the subtype, code and app ID, with no usage flag or date parameter,
            // unlike GetPromotionBySubtypeId.
            DataTable results = this.ExecuteDataTable("GCUSP_GetPromotionBySubtypeAndCodeWithoutValidation", CommandType.StoredProcedure);

            List<Promotion> promotions = new List<Promotion>();
            this.DatatableToPromotion(results, promotions);

            if (promotions.Count() > 0) promotion = promotions.First();

            return promotion;
        }
        

        /// <summary>
        /// Gets a single promo/sub type id association, returns Promotion object with detached Discounts (so the calling class can alter discount attributes)
        /// This method validates that the promo code can be used with the given subtype id
        /// If checkUsages is true it also validates that the promo has usages remaining and is valid in todays date range
        /// </summary>
        /// <param name="subTypeId"></param>
        /// <param name="promoCode"></param>
        /// <param name="checkUsages"></param>
        /// <returns>The Promotion object with nested Discount list</returns>
        public Promotion GetPromotionBySubtypeIdWithDiscounts(string subTypeId, string promoCode, bool checkUsages = true, string appId = null, DateTime? subStartDate = null)
        {
            // The first lookup gets null for its date, so it validates against today, while
            // subStartDate only goes to the discount procedure below. A null result here skips the
            // discount query and is returned unchanged.
            Promotion promotion = this.GetPromotionBySubtypeId(subTypeId, promoCode, checkUsages, appId, null);

            if (promotion != null)
            {
                // The reset is needed because the nested lookup left its own parameters, including
                // @ValidOnDate, on this instance.
                this.ResetParameters();

                this.SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 25, subTypeId);
                this.SetInputParameter("@PromoCode", SqlDbType.NVarChar, 25, promoCode);
                this.SetInputParameter("@CheckUsages", SqlDbType.Bit, checkUsages);
                this.SetInputParameter("@AppID", SqlDbType.NVarChar, 25, appId);
                this.SetInputParameter("@subStartDate", SqlDbType.DateTime, subStartDate);


                DataTable discountResults = this.ExecuteDataTable("GCUSP_ValidateSubTypePromotionCode", CommandType.StoredProcedure);

                List<SubscriptionTypesDiscount> discounts = new List<SubscriptionTypesDiscount>();
                SubscriptionTypesDiscountDataAccess stdDataAccess = new SubscriptionTypesDiscountDataAccess();

                // Discounts are mapped into new objects in a new list on every call, so the caller
                // can alter them without touching the results of other calls.
                stdDataAccess.DatatableToSubscriptionTypeDiscounts(discountResults, discounts);

                // Replaces whatever DiscountsAssigned held. An empty discount table leaves an
                // empty list, which ValidateSubTypePromotionCode treats as no valid discount.
                promotion.DiscountsAssigned = discounts;
            }

            return promotion;
        }

        /// <summary>
        /// Just gets all the promotion codes for display/edit on the admin page
        /// </summary>
        /// <returns></returns>
        public List<Promotion> GetAllPromotionCodes(string SiteId = "")
        {
            this.ResetParameters();
            // The default empty SiteId is still sent as a parameter value, not left out.
            this.SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, SiteId);

            DataTable results = this.ExecuteDataTable("GCUSP_GetPromoAndSubTypeIds", CommandType.StoredProcedure);

            List<Promotion> promotions = new List<Promotion>();
            this.DatatableToPromotion(results, promotions);
            return promotions;
        }

        public PromotionWithInvoice GetPromotionBySalesInvoiceId(int salesInvoiceId)
        {
            PromotionWithInvoice promotion = null;

            this.ResetParameters();
            this.SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);

            DataTable results = this.ExecuteDataTable("GCUSP_GetPromotionByInvoiceID", CommandType.StoredProcedure);

            List<PromotionWithInvoice> promotions = new List<PromotionWithInvoice>();
            this.DatatableToPromotionWithInvoice(results, promotions);
            // Only the first mapped row is returned; with no rows the result is null.
            if (promotions.Count() > 0) promotion = promotions.First();

            return promotion;
        }

        public void UpdateUsageValue(string subTypeId, string promoCode)
        {
            // Uses the lookup without validation and passes no app ID. The update runs only when
            // MaxUsages is above 0, so a promotion with 0 or fewer max usages is never updated,
            // and a promotion that is not found is ignored without any error.
            Promotion p = GetPromotionBySubtypeIdWithoutValidation(subTypeId, promoCode);

            if (p != null && p.MaxUsages > 0)
            {
                this.ResetParameters();

                this.SetInputParameter("@PromotionId", SqlDbType.Int, 25, p.ID);

                this.ExecuteDataTable("GCUSP_UpdatePromotionCodeUsage", CommandType.StoredProcedure);
            }
        }

        public bool IsValidPromoCode(string subTypeId, string promoCode, bool checkUsages = false)
        {
            // checkUsages defaults to false here, unlike the other lookups. No app ID or date is
            // passed, so the check runs against today.
            Promotion p = GetPromotionBySubtypeId(subTypeId, promoCode, checkUsages);

            return (p != null);
        }

        /// <summary>
        /// Only translating promotion data into objects. Discount data is force appended later (due to multiple joined results and one-to-many relationship anyway)
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private void DatatableToPromotion(DataTable dt, List<Promotion> promotions)
        {

            // Appends to the caller's list instead of returning a new one; a null or empty table
            // leaves the list unchanged. Discount data is not read here.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Promotion p = new Promotion();

                    p.ID = dr["ID"].ToInt();
                    p.Code = dr["Code"].ToString();
                    // A database null SubTypeID becomes an empty string, so callers never receive
                    // null for it.
                    p.SubTypeId = (dr["SubTypeID"].IsNotNull()) ? dr["SubTypeID"].ToString() : string.Empty;
                    p.ValidFrom = dr["ValidFrom"].ToValue(DateTime.MinValue);
                    p.ValidTo = dr["ValidTo"].ToValue(DateTime.MaxValue);
                    p.MaxUsages = dr["MaxUsages"].ToInt();
                    p.UsagesRemaining = dr["UsagesRemaining"].ToInt();
                    p.Active = dr["Active"].ToBool();

                    promotions.Add(p);
                }

            }
        }

        private void DatatableToPromotionWithInvoice(DataTable dt, List<PromotionWithInvoice> promotions)
        {

            // Follows the same mapping as DatatableToPromotion and adds the invoice, lock and
            // subscription columns. A null Code also becomes an empty string here.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    PromotionWithInvoice p = new PromotionWithInvoice();

                    p.ID = dr["ID"].ToInt();
                    p.Code = (dr["Code"].IsNotNull()) ? dr["Code"].ToString() : String.Empty;
                    p.ValidFrom = dr["ValidFrom"].ToValue(DateTime.MinValue);
                    p.ValidTo = dr["ValidTo"].ToValue(DateTime.MaxValue);
                    p.MaxUsages = dr["MaxUsages"].ToInt();
                    p.UsagesRemaining = dr["UsagesRemaining"].ToInt();
                    p.Active = dr["Active"].ToBool();
                    p.SalesInvoiceID = dr["SalesInvoiceID"].ToInt();
                    // TidyUpPromotionOnPaid later uses this value as the lock identity when it
                    // deletes the lock.
                    p.PromotionLockID = dr["PromotionLockID"].ToInt();
                    p.SubscriptionRef = dr["SubscriptionRef"].ToInt();
                    p.SubTypeID = (dr["SubTypeID"].IsNotNull()) ? dr["SubTypeID"].ToString() : string.Empty;
                    promotions.Add(p);
                }

            }
        }

        public List<string> GetSubTypeIdsAssociatedWithPromo(string promotionCode, string appId = null)
        {
            this.ResetParameters();
            this.SetInputParameter("@PromotionCode", SqlDbType.NVarChar, 25, promotionCode);
            this.SetInputParameter("@AppID", SqlDbType.NVarChar, 25, appId);

            DataTable results = this.ExecuteDataTable("GCUSP_GetSubTypeIdsAssociatedWithPromo", CommandType.StoredProcedure);

            return this.DataTableToSubTypeIds(results);
        }



        private List<string> DataTableToSubTypeIds(DataTable dt)
        {
            List<string> subTypeId = new List<string>();
            // Each row adds its SubTypeId as text, and duplicate rows stay duplicated. A database
            // null turns into an empty string through DBNull.ToString, and a null or empty table
            // gives an empty list.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    subTypeId.Add(dr["SubTypeId"].ToString());
                }
            }
            return subTypeId;
        }

        public void SaveSubPromotionUsage(SubscriptionPromotionUsage usage)
        {
            this.ResetParameters();

            this.SetInputParameter("@SubscriptionRef", SqlDbType.Int, usage.SubscriptionRef);
            this.SetInputParameter("@PromoCode", SqlDbType.NVarChar, 25, usage.PromoCode);
            this.SetInputParameter("@SalesInvoiceID", SqlDbType.Int, usage.SalesInvoiceID);
            // When AppliedDate is null, the parameter is left out entirely instead of being sent
            // as null.
            if (usage.AppliedDate.HasValue) this.SetInputParameter("@AppliedDate", SqlDbType.DateTime, usage.AppliedDate.Value);

            this.ExecuteDataTable("GCUSP_SaveSubPromotionUsage", CommandType.StoredProcedure);

        }

        public int SavePromotionLock(SubscriptionPromotionLock promoLock)
        {
            this.ResetParameters();

            // Only fields that have values become parameters; absent fields are left out instead
            // of being sent as null.
            if (promoLock.Zidentity.HasValue) this.SetInputParameter("@zIdentity", SqlDbType.Int, promoLock.Zidentity.Value);
            if (promoLock.SubscriptionRef.HasValue) this.SetInputParameter("@SubscriptionRef", SqlDbType.Int, promoLock.SubscriptionRef.Value);
            if (promoLock.PromotionID.HasValue) this.SetInputParameter("@PromotionId", SqlDbType.Int, promoLock.PromotionID.Value);
            if (promoLock.LockedDate.HasValue) this.SetInputParameter("@UnverifiedDateTime", SqlDbType.DateTime, promoLock.LockedDate.Value);

            try
            {
                DataTable results = this.ExecuteDataTable("GCUSP_UpsertPromoLock", CommandType.StoredProcedure);
                if (results != null && results.Rows.Count > 0)
                {
                    DataRow dr = results.Rows[0];
                    // Returns the ID column of the first row. Any exception is logged and
                    // swallowed, so a failure and an empty result both give 0, and callers cannot
                    // tell them apart.
                    return Convert.ToInt32(dr["ID"]);
                }
            }
            catch (Exception ex)
            {
                MeldaRen.Core.Errors.AppException.LogError("Error saving promotion to lock table ", ex);
            }

            return 0;
        }

        public List<PromotionCode> GetPromosForDiscount(int discountId)
        {
            List<PromotionCode> listOfPromos = new List<PromotionCode>();
            this.ResetParameters();

            this.SetInputParameter("@DiscountId", SqlDbType.Int, discountId);

            try
            {
                DataTable results = this.ExecuteDataTable("GCUSP_GetPromosForDiscount", CommandType.StoredProcedure);
                if (results != null && results.Rows.Count > 0)
                {
                    foreach (DataRow dr in results.Rows)
                    {
                        // Values are converted directly, so a database null in any column throws
                        // inside the try. The error is logged, and the rows already added are
                        // still returned. Active is true only when the column equals 1.
                        PromotionCode promo = new PromotionCode()
                        {
                            ID = Convert.ToInt32(dr["ID"]),
                            Code = Convert.ToString(dr["Code"]),
                            ValidFrom = Convert.ToDateTime(dr["ValidFrom"]),
                            ValidTo = Convert.ToDateTime(dr["ValidTo"]),
                            MaxUsages = Convert.ToInt32(dr["MaxUsages"]),
                            UsagesRemaining = Convert.ToInt32(dr["UsagesRemaining"]),
                            Active = Convert.ToInt32(dr["Active"]) == 1
                        };

                        listOfPromos.Add(promo);
                    }
                }
            }
            catch (Exception ex)
            {
                MeldaRen.Core.Errors.AppException.LogError("Error in retrieving Promotions ", ex);
            }
            return listOfPromos;
        }

        public void DeletePromotionLock(SubscriptionPromotionLock promoLock)
        {
            this.ResetParameters();

            // When neither value is set, the procedure runs with no parameters. Errors are logged
            // and not rethrown, so callers such as TidyUpPromotionOnPaid carry on after a failed
            // delete.
            if (promoLock.Zidentity.HasValue) this.SetInputParameter("@zIdentity", SqlDbType.Int, promoLock.Zidentity.Value);
            if (promoLock.SubscriptionRef.HasValue) this.SetInputParameter("@SubscriptionRef", SqlDbType.Int, promoLock.SubscriptionRef.Value);

            try
            {
                DataTable results = this.ExecuteDataTable("GCUSP_DeletePromoLock", CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                MeldaRen.Core.Errors.AppException.LogError("Error deleting promotion lock", ex);
            }
        }

        public bool TidyUpPromotionOnPaid(List<int> salesInvoiceIds)
        {
            try{

                // For each invoice that has a promotion, the order is: update the usage count,
                // delete the lock, then save a usage record. Invoices with no promotion are
                // skipped, and a null list throws here and is rethrown below.
                foreach (int salesId in salesInvoiceIds)
                {
                    PromotionWithInvoice p = GetPromotionBySalesInvoiceId(salesId);

                    if (p != null)
                    {
                        // The subtype and code from the invoice lookup are used by
                        // UpdateUsageValue to find the promotion again by those keys, with no app
                        // ID.
                        UpdateUsageValue(p.SubTypeID, p.Code);

                        // Only the lock identity is set. When PromotionLockID is null,
                        // DeletePromotionLock sends no parameters at all.
                        SubscriptionPromotionLock promoLock = new SubscriptionPromotionLock()
                        {
                            Zidentity = p.PromotionLockID
                        };

                        DeletePromotionLock(promoLock);

                        SubscriptionPromotionUsage usage = new SubscriptionPromotionUsage()
                        {
                            PromoCode = p.Code,
                            SubscriptionRef = p.SubscriptionRef,
                            SalesInvoiceID = p.SalesInvoiceID,
                            AppliedDate = DateTime.Now
                        };

                        this.SaveSubPromotionUsage(usage);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                MeldaRen.Core.Errors.AppException.LogError("Error in updating promotion codes ", ex);
                // Errors from the lookups, the usage update or the usage save are logged and
                // rethrown, so the method never returns false. Invoices handled before the failure
                // stay updated, because nothing here rolls them back.
                throw;
            }
        }
    }
}
