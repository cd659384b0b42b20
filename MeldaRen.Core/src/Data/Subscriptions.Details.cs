/*
 * Sells new subscriptions, rolls existing subscriptions into a new period, and reads subscription
 * type details through stored procedures. Each write path takes reference numbers from
 * SystemConfiguration before it opens a transaction. Inside the transaction it inserts a sales
 * invoice, the subscription or roll record, instalment rows and one invoice product row per
 * subscription product, using a SaleInvoices object that is handed this instance. It then commits,
 * closes the connection and logs to Plus2. Each read method first resets the parameter set held by
 * the base data object, then sets its inputs, runs one stored procedure and maps the reader rows
 * into result objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using UsageRenewSetting = MeldaRen.Core.Constants.Subscriptions.UsageRenewSetting;

namespace MeldaRen.Core.Data
{
    #region Subscriptions

    public partial class Subscriptions : BaseDataObject, ISubscriptionData
    {
        #region Methods

        #region Interface Methods

        /// <summary>
        /// Passes no next debit date and no primaryPays value to AddSubscriptionDetail. The invoice
        /// and subscription inserts therefore use the calls without the trailing byte argument.
        /// </summary>
        public AssignSubTypeToMemberResponse AddSubscription(SubscriptionDetailsResult subDetails, decimal amountPaid, string siteID, int memberID, string PriceLevelID, string userID, DateTime? earliestEndDate,
            DateTime? renewalStopDate, FixedPriceSubscriptionInfo fixedPriceDetail)
        {
            return AddSubscriptionDetail(subDetails, amountPaid, siteID, memberID, PriceLevelID, userID, earliestEndDate,
                renewalStopDate, null, null);
        }

        /// <summary>
        /// Passes primaryPays and no next debit date. Only a non-null true value selects the
        /// primary-pays inserts.
        /// </summary>
        public AssignSubTypeToMemberResponse AddSubscription(SubscriptionDetailsResult subDetails, decimal amountPaid, string siteID, int memberID, string PriceLevelID, string userID, DateTime? earliestEndDate,
            DateTime? renewalStopDate, FixedPriceSubscriptionInfo fixedPriceDetail, Boolean? primaryPays)
        {
            return AddSubscriptionDetail(subDetails, amountPaid, siteID, memberID, PriceLevelID, userID, earliestEndDate,
                renewalStopDate, null, primaryPays);
        }

        /// <summary>
        /// Passes the next debit date with primaryPays null, so AddSubscriptionDetail always takes
        /// its non-primary branch.
        /// </summary>
        public AssignSubTypeToMemberResponse AddSubscription(SubscriptionDetailsResult subDetails, decimal amountPaid, string siteID, int memberID, string PriceLevelID, string userID, DateTime? earliestEndDate,
            DateTime? renewalStopDate, FixedPriceSubscriptionInfo fixedPriceDetail, DateTime? nextDebitDate)
        {
            return AddSubscriptionDetail(subDetails, amountPaid, siteID, memberID, PriceLevelID, userID, earliestEndDate,
                renewalStopDate, nextDebitDate, null);
        }

        /// <summary>
        /// The full form, passing both the next debit date and primaryPays through.
        /// </summary>
        public AssignSubTypeToMemberResponse AddSubscription(SubscriptionDetailsResult subDetails, decimal amountPaid, string siteID, int memberID, string PriceLevelID, string userID, DateTime? earliestEndDate,
            DateTime? renewalStopDate, FixedPriceSubscriptionInfo fixedPriceDetail, DateTime? nextDebitDate, Boolean? primaryPays)
        {
            return AddSubscriptionDetail(subDetails, amountPaid, siteID, memberID, PriceLevelID, userID, earliestEndDate,
                renewalStopDate, nextDebitDate, primaryPays);
        }

        /// <summary>
        /// Writes a new subscription sale as one transaction and reports the outcome in the
        /// response instead of throwing. On success SalesInvoiceId and SubscriptionRef hold the
        /// numbers drawn here. On a failure inside the try, SalesInvoiceId is -1 and Message
        /// carries FailedToSave, so callers must check one of these.
        /// </summary>
        private AssignSubTypeToMemberResponse AddSubscriptionDetail(SubscriptionDetailsResult subDetails,
            decimal amountPaid,
            string siteID,
            int memberID,
            string PriceLevelID,
            string userID,
            DateTime? earliestEndDate,
            DateTime? renewalStopDate, DateTime? nextDebitDate, Boolean? primaryPays)
        {
            // Both reference numbers are drawn before the try block. A non-numeric value makes
            // Convert.ToInt32 throw to the caller, not return the -1 failure response.
            var sc = new SystemConfiguration();
            var nextSubRef = sc.GetNextItemValue("NextSubscriptionRef", siteID, true);
            var NextSubscriptionRef = Convert.ToInt32(nextSubRef);

            var nextSalesinvID = sc.GetNextItemValue("NextSalesInvoiceID", siteID, true);
            var NextSalesinvoiceID = Convert.ToInt32(nextSalesinvID);

            var salesInvoice = new SaleInvoices(this);

            // Any FinalPrice of zero or below is recorded as complimentary. For example 0 or -5.00
            // gives status 2, while 12.50 keeps status 0.
            var saleStatus = 0; // Purchase
            if (subDetails.FinalPrice <= (decimal)0)
            {
                saleStatus = 2; // Complimentary
            }

            AssignSubTypeToMemberResponse result = null;
            try
            {
                // StartTransaction sits inside the try, so a failure there also goes through the
                // rollback and failure response below.
                StartTransaction();
                //Inserting values into Sales Invoice
                if (primaryPays.HasValue && primaryPays.Value)
                {
                    salesInvoice.InsertSalesInvoice(NextSubscriptionRef.ToString(), NextSalesinvoiceID.ToString(), memberID, subDetails.SelectedDate, subDetails.paymentMethodID,
                        amountPaid, subDetails.FinalPrice, userID, siteID, saleStatus, (byte) 1);

                    //Insert into Subscription table
                    InsertSubscription(subDetails.autoRenew, memberID, subDetails.SelectedDate, subDetails.SelectedEndDate, subDetails.paymentMethodID,
                        siteID, NextSubscriptionRef, subDetails.SubId, 0, 0, earliestEndDate, renewalStopDate, nextDebitDate, (byte) 1);
                }
                else
                {
                    salesInvoice.InsertSalesInvoice(NextSubscriptionRef.ToString(), NextSalesinvoiceID.ToString(), memberID, subDetails.SelectedDate, subDetails.paymentMethodID,
                        amountPaid, subDetails.FinalPrice, userID, siteID, saleStatus);

                    //Insert into Subscription table
                    InsertSubscription(subDetails.autoRenew, memberID, subDetails.SelectedDate, subDetails.SelectedEndDate, subDetails.paymentMethodID,
                        siteID, NextSubscriptionRef, subDetails.SubId, 0, 0, earliestEndDate, renewalStopDate, nextDebitDate);
                }

                // Ties the new invoice number to the new subscription reference. It runs after
                // both rows exist and inside the same try.
                InsertSubInstalments(NextSalesinvoiceID, NextSubscriptionRef);

                var num = 1;
                foreach (var item in subDetails.lstMrmSubProducts)
                {
                    salesInvoice.InsertSalesInvProduct(NextSalesinvoiceID, item.AllocatedAmount, item.discountedAmount,
                        PriceLevelID, num, item.ProductID, item.TimeBandID, item.TaxCodeID, item.Rate);
                    num++;
                }
            }
            catch (Exception ex)
            {
                // Rolls back before closing, so nothing from the partial insert sequence is
                // committed. The numbers already drawn at the top are not handed back here.
                RollbackSqlTransaction();
                CloseConnection();
                AppException.LogError("Exception in AddSubscriptionDetail:", ex);

                var r = new AssignSubTypeToMemberResponse();
                r.SalesInvoiceId = -1;
                r.Message = new SuccessFailureWithMessage(new ErrorMessage(CustomErrorMessages.FailedToSave));

                result = r;
                return result;
            }

            // Commit runs only once every insert in the try has finished without an exception.
            CommitSqlTransaction();
            CloseConnection();

            // AmountPayable is always reported as zero here. AutoRenew is true only when autoRenew
            // is exactly 1, so a stored 0 or 2 both report false.
            result = new AssignSubTypeToMemberResponse
            {
                SalesInvoiceId = NextSalesinvoiceID,
                SubscriptionRef = NextSubscriptionRef,
                AutoRenew = subDetails.autoRenew == 1,
                AmountPayable = (decimal) 0.0,
                EndDate = subDetails.SelectedEndDate,
                Message = new SuccessFailureWithMessage()
            };

            //Away we go to Plus2 log..
            LogSubSaleToPlus2(subDetails, siteID, userID, memberID);

            // This return is reached only after the Plus2 logging call, which runs after the
            // commit and outside the try. An exception from that call reaches the caller even
            // though the sale is already saved.
            return result;
        }

        /// <summary>
        /// Forwards with no subscription parameters. That value goes only to the Plus2 roll log.
        /// </summary>
        public int RollSubscription(SubscriptionDetailsResult subDetails, int SubsRef, decimal amountPaid, string siteID, int memberID, string PriceLevelId,
            DateTime prevStartDate, DateTime prevEndDate, string userID, UsageRenewSetting usageRenewSetting, string priceLevelId, string statusId, bool setUnverifiedDate, int? payingMember)
        {
            return RollSubscription(subDetails, SubsRef, amountPaid, siteID, memberID, PriceLevelId, prevStartDate, prevEndDate,
                userID, usageRenewSetting, priceLevelId, statusId, setUnverifiedDate, payingMember, null);
        }

        /// <summary>
        /// Renews an existing subscription reference into a new period and returns the new sales
        /// invoice id. Unlike AddSubscriptionDetail, a failure is rethrown after rollback.
        /// PriceLevelId and priceLevelId are separate parameters: the first prices the invoice
        /// product lines, and the second goes to the record-level RollSubscription call.
        /// </summary>
        public int RollSubscription(SubscriptionDetailsResult subDetails, int SubsRef, decimal amountPaid, string siteID, int memberID, string PriceLevelId,
            DateTime prevStartDate, DateTime prevEndDate, string userID, UsageRenewSetting usageRenewSetting, string priceLevelId, string statusId, bool setUnverifiedDate, int? payingMember, SubscriptionParameters subscriptionParameters)
        {
            var salesInvoice = new SaleInvoices(this);
            var sc = new SystemConfiguration();
            // Only a new invoice number is drawn. The subscription keeps SubsRef. The value stays
            // a string and is converted to int at each use, so a non-numeric value fails inside
            // the try and is rolled back and rethrown.
            var nextSalesinvID = sc.GetNextItemValue("NextSalesInvoiceID", siteID, true);
            var saleStatus = 0;

            //if FinalPrice of <= 0 then Complimentary = 2
            if (subDetails.FinalPrice <= (decimal)0)
            {
                saleStatus = 2;
            }

            try
            {
                StartTransaction();

                // The invoice is billed to payingMember when one is given and to memberID
                // otherwise. With payingMember 42 and memberID 7, the invoice goes to 42 and 7
                // still travels in the later memberID argument.
                salesInvoice.InsertSalesInvoice(SubsRef.ToString(), nextSalesinvID, payingMember ?? memberID, subDetails.SelectedDate, subDetails.paymentMethodID,
                                                amountPaid, subDetails.FinalPrice, userID, siteID, saleStatus, (byte) 0, (decimal) 0.0, 3, 11000, false, memberID, "");

                // Calls the eight-argument RollSubscription overload, a different method from this
                // one, with the new start and end dates, usage renew setting, price level, status
                // and unverified-date flag, inside the same transaction.
                RollSubscription(memberID,
                                 subDetails.SelectedDate,
                                 subDetails.SelectedEndDate,
                                 SubsRef,
                                 usageRenewSetting,
                                 priceLevelId,
                                 statusId,
                                 setUnverifiedDate);

                // Links the new invoice to the existing subscription reference. The trailing true
                // is what sets this call apart from the one in AddSubscriptionDetail.
                InsertSubInstalments(Convert.ToInt32(nextSalesinvID), SubsRef, true);

                // Product lines are numbered from 1 as in a new sale, but they use PriceLevelId
                // rather than priceLevelId.
                var num = 1;
                foreach (var item in subDetails.lstMrmSubProducts)
                {
                    salesInvoice.InsertSalesInvProduct(Convert.ToInt32(nextSalesinvID), item.AllocatedAmount, item.discountedAmount,
                        PriceLevelId, num, item.ProductID, item.TimeBandID, item.TaxCodeID, item.Rate);
                    num++;
                }
            }
            catch (Exception ex)
            {
                // After rollback, close and logging, the bare throw rethrows the original
                // exception with its stack trace intact.
                RollbackSqlTransaction();
                CloseConnection();
                AppException.LogError("Exception in RollSubscription:", ex);
                throw;
            }

            // The Plus2 roll log gets the previous start and end dates and runs only after a
            // successful commit. An exception from it still reaches the caller.
            CommitSqlTransaction();
            CloseConnection();

            //Away we go to Plus2 log..
            LogSubRollToPlus2(subDetails, siteID, userID, prevStartDate, prevEndDate, memberID, subscriptionParameters);
            
            // Converts the drawn string once more. This is the same value already used as the
            // invoice id in the inserts.
            return Convert.ToInt32(nextSalesinvID);
        }

        /// <summary>
        /// Shortest form. It uses empty price level and status strings, no unverified date and no
        /// paying member, so the invoice is billed to memberID.
        /// </summary>
        public int RollSubscription(SubscriptionDetailsResult subDetails, int SubsRef, decimal amountPaid, string siteID, int memberID, string PriceLevelId,
            DateTime prevStartDate, DateTime prevEndDate, string userID, UsageRenewSetting usageRenewSetting)
        {
            return RollSubscription(subDetails, SubsRef, amountPaid, siteID, memberID, PriceLevelId, prevStartDate, prevEndDate,
                userID, usageRenewSetting, string.Empty, string.Empty, false, null);
        }

        /// <summary>
        /// Reads a subscription type for a price level and member. Every reader row overwrites the
        /// same header fields and appends one product. With several rows the header comes from the
        /// last row, and with no rows the result keeps default values and an empty product list.
        /// </summary>
        public SubscriptionDetailsResult GetSubScriptionDetails(string subId, string priceLevelId, int memberId)
        {
            ResetParameters();
            SetInputParameter("@subid", SqlDbType.NVarChar, 15, subId);
            SetInputParameter("@priceLevelId", SqlDbType.NVarChar, 15, priceLevelId);
            SetInputParameter("@memberId", SqlDbType.Int, memberId);
            SqlDataReader retVal;

            var result = new SubscriptionDetailsResult();
            result.lstMrmSubProducts = new List<SubscriptionProductResult>();

            // The reader is closed only at the end of the loop. The reader must be fully read and
            // closed before the next stored procedure is run through this object.
            retVal = ExecuteStoredProc("GCUSP_ConnectGetSubDetails");
            while (retVal.Read())
            {
                result.SubDescription = Convert.ToString(retVal[Description]);
                result.paymentMethodID = Convert.ToString(retVal["PaymentMethodID"]);
                result.autoRenew = Convert.ToInt32(retVal[AutoRenewInd]);
                result.duration = Convert.ToInt32(retVal[Duration]);
                result.durationType = Convert.ToInt32(retVal[DurationTypeInd]);
                result.proRata = Convert.ToInt32(retVal[ProRataInd]);
                result.subStartDay = Convert.ToInt32(retVal[DefaultStartDay]);
                result.SubStartMonth = Convert.ToInt32(retVal[DefaultStartMonth]);
                result.cutOffDay = Convert.ToInt32(retVal[CutOffDay]);
                result.CutOffMonth = Convert.ToInt32(retVal[CutOffMonth]);
                result.collectionInterface = Convert.ToInt32(retVal[CollectionInterfaceInd]);
                result.ApplyToLinks = Convert.ToBoolean(retVal[ApplyToLinksInd]);

                // Each product row carries its own price, leap-year and normal-year day prices,
                // tax code and rate, and purchase-allowed flag. AddSubscriptionDetail and
                // RollSubscription later read from the same product list when they write invoice
                // lines.
                var subProduct = new SubscriptionProductResult
                {
                    ProductID = Convert.ToString(retVal["ProductId"]),
                    Price = Convert.ToDecimal(retVal["Price"]),
                    DayPriceLeapYear = Convert.ToDecimal(retVal["DayPriceLeapYear"]),
                    DayPriceNormalYear = Convert.ToDecimal(retVal["DayPriceNormalYear"]),
                    OneOffPaymentInd = Convert.ToInt32(retVal["OneOffPaymentInd"]),
                    TimeBandID = Convert.ToString(retVal["TimeBandId"]),
                    LoyaltyPoints = Convert.ToInt32(retVal["LoyaltyPoints"]),
                    Reference = Convert.ToString(retVal[Reference]),
                    TaxCodeID = Convert.ToString(retVal["TaxCodeId"]),
                    Rate = Convert.ToDecimal(retVal["Rate"]),
                    PurchaseAllowed = Convert.ToBoolean(retVal["PurchaseAllowedInd"])
                };
                result.lstMrmSubProducts.Add(subProduct);
            }
            retVal.Close();
            return result;
        }

        /// <summary>
        /// Defaults to allowed. The result is false only when the first row has PurchaseAllowedInd
        /// equal to 0. No row, or any other value such as 1, gives true, and rows after the first
        /// are ignored.
        /// </summary>
        public bool CanSubBePurchasedForPriceLevel(string subId, string priceLevelId)
        {
            var retVal = true;
            ResetParameters();
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, 15, subId);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, 15, priceLevelId);

            var dataReader = ExecuteStoredProc("GCUSP_CanSubBePurchasedForPriceLevel");
            if (dataReader.Read())
            {
                if (Convert.ToInt32(dataReader["PurchaseAllowedInd"]) == 0)
                    retVal = false;
            }
            dataReader.Close();
            return retVal;
        }

        /// <summary>
        /// Same as asking for details without site ids.
        /// </summary>
        public SubscriptionDetailsResult GetSubScriptionDetails(string subId)
        {
            return GetSubScriptionDetails(subId, false);
        }

        /// <summary>
        /// Picks one of two procedures by showSites. Every row overwrites the header fields and
        /// adds one product holding only its id and one-off flag. The filled result is then passed
        /// through FillSubscriptionGroupRestrictions, and that call's return value is what the
        /// caller gets.
        /// </summary>
        public SubscriptionDetailsResult GetSubScriptionDetails(string subId, bool showSites)
        {
            ResetParameters();
            SetInputParameter("@SubID", SqlDbType.NVarChar, 15, subId);
            SqlDataReader retVal;

            var result = new SubscriptionDetailsResult();
            result.lstMrmSubProducts = new List<SubscriptionProductResult>();

            if (showSites)
            {
                retVal = ExecuteStoredProc("GCUSP_GetSubDetailsWithSites");
            }
            else
            {
                retVal = ExecuteStoredProc("GCUSP_GetSubDetails");
            }

            while (retVal.Read())
            {
                result.SubId = Convert.ToString(retVal["ID"]);
                result.SubDescription = Convert.ToString(retVal[Description]);
                result.SubSecondLangDescription = Convert.ToString(retVal[SecondLanguageDescription]);
                result.paymentMethodID = Convert.ToString(retVal["PaymentMethodID"]);
                result.paymentMethodDesc = Convert.ToString(retVal["PaymentMethodDesc"]);
                result.autoRenew = Convert.ToInt32(retVal[AutoRenewInd]);
                result.duration = Convert.ToInt32(retVal[Duration]);
                result.durationType = Convert.ToInt32(retVal[DurationTypeInd]);
                result.proRata = Convert.ToInt32(retVal[ProRataInd]);
                result.subStartDay = Convert.ToInt32(retVal[DefaultStartDay]);
                result.SubStartMonth = Convert.ToInt32(retVal[DefaultStartMonth]);
                result.cutOffDay = Convert.ToInt32(retVal[CutOffDay]);
                result.CutOffMonth = Convert.ToInt32(retVal[CutOffMonth]);
                result.collectionInterface = Convert.ToInt32(retVal[CollectionInterfaceInd]);
                result.ApplyToLinks = Convert.ToBoolean(retVal[ApplyToLinksInd]);
                // A null colour column gives an empty string. Otherwise the stored integer is
                // turned into a hex string by ColorHexConverter.
                result.BackColor = retVal[BackColor] != DBNull.Value ? ColorHelper.ColorHexConverter(Convert.ToInt32(retVal[BackColor])) : "";
                result.ForeColor = retVal[ForeColor] != DBNull.Value ? ColorHelper.ColorHexConverter(Convert.ToInt32(retVal[ForeColor])) : "";
                // The FieldExists checks let the same mapping read result sets that lack these
                // columns. An absent or null column gives false for the two flags and 0 for
                // Priority.
                result.AllowDuplicateSubscriptions = retVal.FieldExists(AllowDuplicateSubscriptions) && retVal[AllowDuplicateSubscriptions] != DBNull.Value && Convert.ToByte(retVal[AllowDuplicateSubscriptions]).ToBool();
                result.Priority = retVal.FieldExists(Priority) && retVal[Priority] != DBNull.Value ? Convert.ToInt32(retVal[Priority]) : 0;
                result.PreventConcurrency = retVal.FieldExists(PreventConcurrencyInd) && retVal[PreventConcurrencyInd] != DBNull.Value && Convert.ToBoolean(retVal[PreventConcurrencyInd]);
                // Fields from here on have no presence or null guard, so each named column must be
                // returned and hold a convertible value. Convert.ToBoolean and Convert.ToInt32
                // throw on DBNull.
                result.AutoProRataRefund = Convert.ToBoolean(retVal["AutoProRataRefundInd"]);
                result.WebComments = Convert.ToString(retVal[WebComments]);
                result.SecondLanguageWebComments = Convert.ToString(retVal["SecondLanguageWebComments"]);
                result.WebPromotion = Convert.ToString(retVal["WebPromotion"]);
                result.SecondLanguageWebPromotion = Convert.ToString(retVal["SecondLanguageWebPromotion"]);
                result.LookAheadPeriod = Convert.ToInt32(retVal["LookAheadPeriod"]);
                result.LookAheadPeriodNotSet = Convert.ToBoolean(retVal["LookAheadPeriodNotSet"]);
                result.SubStartupType = Convert.ToInt32(retVal[SubStartupType]);
                result.Units = Convert.ToInt32(retVal[Units]);
                result.UnitType = Convert.ToInt32(retVal[UnitType]);

                var subProduct = new SubscriptionProductResult
                                     {
                                         ProductID = Convert.ToString(retVal["ProductID"]),
                                         OneOffPaymentInd = Convert.ToInt32(retVal["OneOffPaymentInd"]),
                                     };
                // Sites is read only on the showSites path, which is the only path that runs
                // GCUSP_GetSubDetailsWithSites.
                if (showSites)
                {
                    result.SiteIds = Convert.ToString(retVal["Sites"]);
                }
                result.lstMrmSubProducts.Add(subProduct);

                result.RestrictedSubTypeId = Convert.ToString(retVal["RestrictedSubTypeId"]);
                // Null ages become a null int?. A null ConcessionType becomes -1, which separates
                // "no concession type" from any stored value.
                result.MinimumAge = (retVal["MinimumAge"] == DBNull.Value ? (int?)null : Convert.ToInt16(retVal["MinimumAge"]));
                result.MaximumAge = (retVal["MaximumAge"] == DBNull.Value ? (int?)null : Convert.ToInt16(retVal["MaximumAge"]));
                result.ConcessionType = (retVal["ConcessionType"] == DBNull.Value ? -1 : Convert.ToInt16(retVal["ConcessionType"]));
                result.ConcessionMessage = Convert.ToString(retVal["ConcessionMessage"]);
                result.SecondLanguageConcessionMessage = Convert.ToString(retVal["SecondLanguageConcessionMessage"]);
            }
            retVal.Close();

            // Group restrictions are filled only after the reader is closed.
            return FillSubscriptionGroupRestrictions(result);
        }

        /// <summary>
        /// Like the showSites details read, but it also returns the subscription price level and
        /// status. The checkWebPurchaseInd parameter is sent only to the with-sites procedure; the
        /// other path ignores it.
        /// </summary>
        public SubscriptionDetailsResult GetSubScriptionDetailsWithPLandStatus(string subId, bool showSites, bool checkWebPurchaseInd)
        {
            ResetParameters();
            SetInputParameter("@SubID", SqlDbType.NVarChar, 15, subId);
            SqlDataReader retVal;

            var result = new SubscriptionDetailsResult();
            result.lstMrmSubProducts = new List<SubscriptionProductResult>();

            if (showSites)
            {
                SetInputParameter("@checkWebPurchaseInd", SqlDbType.Bit, checkWebPurchaseInd);
                retVal = ExecuteStoredProc("GCUSP_GetSubDetailsWithSitesWithPLAndStatusCheck");
            }
            else
            {
                retVal = ExecuteStoredProc("GCUSP_GetSubDetailsWithPLAndStatusCheck");
            }

            while (retVal.Read())
            {
                result.SubId = Convert.ToString(retVal["ID"]);
                result.SubDescription = Convert.ToString(retVal[Description]);
                result.SubSecondLangDescription = Convert.ToString(retVal[SecondLanguageDescription]);
                result.paymentMethodID = Convert.ToString(retVal["PaymentMethodID"]);
                result.autoRenew = Convert.ToInt32(retVal[AutoRenewInd]);
                result.duration = Convert.ToInt32(retVal[Duration]);
                result.durationType = Convert.ToInt32(retVal[DurationTypeInd]);
                result.proRata = Convert.ToInt32(retVal[ProRataInd]);
                result.subStartDay = Convert.ToInt32(retVal[DefaultStartDay]);
                result.SubStartMonth = Convert.ToInt32(retVal[DefaultStartMonth]);
                result.cutOffDay = Convert.ToInt32(retVal[CutOffDay]);
                result.CutOffMonth = Convert.ToInt32(retVal[CutOffMonth]);
                result.collectionInterface = Convert.ToInt32(retVal[CollectionInterfaceInd]);
                result.ApplyToLinks = Convert.ToBoolean(retVal[ApplyToLinksInd]);
                result.AutoProRataRefund = Convert.ToBoolean(retVal["AutoProRataRefundInd"]);
                // Here only column presence is checked. When the column is present its value goes
                // straight to Convert.ToBoolean, and when absent the property keeps its default.
                if (retVal.FieldExists(AllowDuplicateSubscriptions)) result.AllowDuplicateSubscriptions = Convert.ToBoolean(retVal[AllowDuplicateSubscriptions]);
                result.WebComments = Convert.ToString(retVal[WebComments]);
                result.SecondLanguageWebComments = Convert.ToString(retVal["SecondLanguageWebComments"]);
                result.WebPromotion = Convert.ToString(retVal["WebPromotion"]);
                result.SecondLanguageWebPromotion = Convert.ToString(retVal["SecondLanguageWebPromotion"]);
                result.LookAheadPeriod = Convert.ToInt32(retVal["LookAheadPeriod"]);
                result.LookAheadPeriodNotSet = Convert.ToBoolean(retVal["LookAheadPeriodNotSet"]);
                result.SubStartupType = Convert.ToInt32(retVal[SubStartupType]);
                result.Units = Convert.ToInt32(retVal[Units]);
                result.UnitType = Convert.ToInt32(retVal[UnitType]);

                result.SubscriptionPriceLevel = Convert.ToString(retVal["SubscriptionPriceLevelId"]);
                // A missing status column gives an empty string rather than null.
                result.SubscriptionStatus = retVal.FieldExists("SubscriptionStatusId") ? Convert.ToString(retVal["SubscriptionStatusId"]) : string.Empty;

                var subProduct = new SubscriptionProductResult
                {
                    ProductID = Convert.ToString(retVal["ProductID"]),
                    OneOffPaymentInd = Convert.ToInt32(retVal["OneOffPaymentInd"]),
                };

                if (showSites)
                {
                    // The group list is a comma-separated string. For example "G1,G2" gives two
                    // entries, and an empty string gives one empty entry, not an empty array.
                    result.SubscriptionTypeGroups = Convert.ToString(retVal["SubTypeGroups"]).Split(',');
                    result.SiteIds = Convert.ToString(retVal["Sites"]);
                }

                result.lstMrmSubProducts.Add(subProduct);
                result.RestrictedSubTypeId = Convert.ToString(retVal["RestrictedSubTypeId"]);
                result.MinimumAge = (retVal["MinimumAge"] == DBNull.Value ? (int?)null : Convert.ToInt16(retVal["MinimumAge"]));
                result.MaximumAge = (retVal["MaximumAge"] == DBNull.Value ? (int?)null : Convert.ToInt16(retVal["MaximumAge"]));
                result.ConcessionType = (retVal["ConcessionType"] == DBNull.Value ? -1 : Convert.ToInt16(retVal["ConcessionType"]));
                result.ConcessionMessage = Convert.ToString(retVal["ConcessionMessage"]);
                result.SecondLanguageConcessionMessage = Convert.ToString(retVal["SecondLanguageConcessionMessage"]);
                // These later columns are all guarded with FieldExists, falling back to an empty
                // string or 0 when absent or null.
                result.paymentMethodDesc = retVal.FieldExists("PaymentMethodDesc") ? Convert.ToString(retVal["PaymentMethodDesc"]) : string.Empty;
                result.BackColor = retVal.FieldExists(BackColor) && retVal[BackColor] != DBNull.Value ? ColorHelper.ColorHexConverter(Convert.ToInt32(retVal[BackColor])) : string.Empty;
                result.ForeColor = retVal.FieldExists(ForeColor) && retVal[ForeColor] != DBNull.Value ? ColorHelper.ColorHexConverter(Convert.ToInt32(retVal[ForeColor])) : string.Empty;
                result.InstalmentDueDay = retVal.FieldExists(InstalmentDueDay) && retVal[InstalmentDueDay] != DBNull.Value ? Convert.ToInt16(retVal[InstalmentDueDay]) : 0;

                // The notice period is stored as "units:type". For example "3:2" gives units 3 and
                // type 2, and "3:x" gives units 3 and type 0.
                var cancellationNoticePeriod = retVal.FieldExists("Cancellation_NoticePeriod") && retVal["Cancellation_NoticePeriod"] != DBNull.Value ? Convert.ToString(retVal["Cancellation_NoticePeriod"]) : string.Empty;

                if (!string.IsNullOrEmpty(cancellationNoticePeriod))
                {
                    var split = cancellationNoticePeriod.Split(':');
                    // Only exactly two parts are used. A value such as "3" or "1:2:3" leaves both
                    // notice fields at their defaults.
                    if (split.Count() == 2)
                    {
                        var value = 0;
                        result.CancellationNoticeUnits = int.TryParse(split[0], out value) ? value : 0;
                        result.CancellationNoticeUnitType = int.TryParse(split[1], out value) ? value : 0;
                    }

                }
            }
            retVal.Close();

            return FillSubscriptionGroupRestrictions(result);
        }

        /// <summary>
        /// Lists the subscription types a site offers a member within one subscription type group.
        /// Unlike the detail reads, each row becomes its own result with no product list, and
        /// FinalPrice is taken from the row's Price column.
        /// </summary>
        public List<SubscriptionDetailsResult> GetSubScriptionTypeDetails(string siteID, int memberId, string subTypeGroupId)
        {
            ResetParameters();
            var lstOfSubDetails = new List<SubscriptionDetailsResult>();

            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteID);
            SetInputParameter("@MemberID", SqlDbType.Int, 15, memberId);
            SetInputParameter("@SubTypeGroupId", SqlDbType.NVarChar, 50, subTypeGroupId);

            SqlDataReader retVal = ExecuteStoredProc("GCUSP_GetSiteSubsForSubTypeGroup");
            while (retVal.Read())
            {
                var result = new SubscriptionDetailsResult
                {
                    SubId = Convert.ToString(retVal["ID"]),
                    SubDescription = Convert.ToString(retVal[Description]),
                    SubSecondLangDescription = Convert.ToString(retVal[SecondLanguageDescription]),
                    paymentMethodID = Convert.ToString(retVal["PaymentMethodID"]),
                    duration = Convert.ToInt32(retVal[Duration]),
                    durationType = Convert.ToInt32(retVal[DurationTypeInd]),
                    proRata = Convert.ToInt32(retVal[ProRataInd]),
                    subStartDay = Convert.ToInt32(retVal[DefaultStartDay]),
                    SubStartMonth = Convert.ToInt32(retVal[DefaultStartMonth]),
                    cutOffDay = Convert.ToInt32(retVal[CutOffDay]),
                    CutOffMonth = Convert.ToInt32(retVal[CutOffMonth]),
                    collectionInterface = Convert.ToInt32(retVal[CollectionInterfaceInd]),
                    WebComments = Convert.ToString(retVal[WebComments]),
                    SecondLanguageWebComments = Convert.ToString(retVal["SecondLanguageWebComments"]),
                    WebPromotion = Convert.ToString(retVal["WebPromotion"]),
                    SecondLanguageWebPromotion = Convert.ToString(retVal["SecondLanguageWebPromotion"]),
                    LookAheadPeriod = Convert.ToInt32(retVal["LookAheadPeriod"]),
                    LookAheadPeriodNotSet = Convert.ToBoolean(retVal["LookAheadPeriodNotSet"]),
                    SubStartupType = Convert.ToInt32(retVal[SubStartupType]),
                    Units = Convert.ToInt32(retVal[Units]),
                    UnitType = Convert.ToInt32(retVal[UnitType]),
                    FinalPrice = Convert.ToDecimal(retVal["Price"]),

                    RestrictedSubTypeId = Convert.ToString(retVal["RestrictedSubTypeId"]),
                    MinimumAge = (retVal["MinimumAge"] == DBNull.Value ? (int?)null : Convert.ToInt16(retVal["MinimumAge"])),
                    MaximumAge = (retVal["MaximumAge"] == DBNull.Value ? (int?)null : Convert.ToInt16(retVal["MaximumAge"])),
                    ConcessionType = (retVal["ConcessionType"] == DBNull.Value ? -1 : Convert.ToInt16(retVal["ConcessionType"])),
                    ConcessionMessage = Convert.ToString(retVal["ConcessionMessage"]),
                    SecondLanguageConcessionMessage = Convert.ToString(retVal["SecondLanguageConcessionMessage"]),
                    SubscriptionPriceLevel = retVal.FieldExists("SubscriptionPriceLevelId") ? Convert.ToString(retVal["SubscriptionPriceLevelId"]) : string.Empty
                };

                // One result is added per reader row, so an empty result set returns an empty list
                // rather than null.
                lstOfSubDetails.Add(result);
            }
            retVal.Close();

            // The list overload is called for its effect on the list's items; its return value, if
            // any, is not used, and the same list instance is returned.
            FillSubscriptionGroupRestrictions(lstOfSubDetails);

            return lstOfSubDetails;
        }

        #endregion

        #endregion
    }
    
    #endregion
}
