/*
 * Reads and writes subscription records through stored procedures, using the parameter and
 * execution helpers on BaseDataObject, and turns the result rows into SubscriptionDetails and
 * related result objects. The read methods follow a fixed order: ResetParameters,
 * SetInputParameter for each argument, ExecuteStoredProc, read the rows, close the reader. Sale
 * methods first take a subscription reference and a sales invoice ID from SystemConfiguration
 * counters. They then either write the invoice, subscription, instalments and product lines in one
 * transaction, or pass those numbers to InsertSubscription with named arguments. Results come back
 * as the sales invoice ID or an AddedSubsInvoiceDetail, with -1 or an empty detail standing for
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.MemberReference;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Constants.Members;
using System.Data.SqlTypes;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Summary description for Subscriptions.
    /// </summary>
    public partial class Subscriptions : BaseDataObject, ISubscriptionData
    {
        #region constant declarations
        /// <summary>
        /// Database column names used as reader keys and result-column names; the string value, not
        /// the constant's name, is what gets looked up, so renaming a constant is harmless but
        /// editing its string changes which column is read.
        /// </summary>
        public const string AutoRenewInd = "AutoRenewInd";

        public const string CreationDate = "CreationDate";

        public const string DiscountConfiguredInd = "DiscountConfiguredInd";

        public const string DiscountEndDate = "DiscountEndDate";

        public const string DiscountPerpetualInd = "DiscountPerpetualInd";

        public const string DiscountReason = "DiscountReason";

        public const string EarliestEndDate = "EarliestEndDate";

        public const string EndDate = "EndDate";

        public const string FixedPriceInd = "FixedPriceInd";

        public const string FixedPriceUntil = "FixedPriceUntil";

        public const string InstalmentDueDay = "InstalmentDueDay";

        public const string Instalments = "Instalments";

        public const string LinkInd = "LinkInd";

        public const string LinkReference = "LinkReference";

        public const string MemberId = "MemberId";

        public const string NextDebitDate = "NextDebitDate";

        /// <summary>
        /// The key string is spelled differently from the constant name, so lookups use exactly
        /// this text; changing it must match the column the procedures return.
        /// </summary>
        public const string OriginalStartDate = "OrginalStartDate";

        public const string PaymentMethodId = "PaymentMethodId";

        public const string PerpetualInd = "PerpetualInd";

        public const string PrimaryPaysInd = "PrimaryPaysInd";

        public const string Reason = "Reason";

        public const string Reference = "Reference";

        public const string RenewalStopDate = "RenewalStopDate";

        public const string SiteID = "SiteID";

        public const string StartDate = "StartDate";

        public const string SubscriptionRef = "SubscriptionRef";

        public const string SubTypeId = "SubTypeId";

        public const string UsageRemaining = "UsageRemaining";

        public const string CalendarID = "CalendarID";

        public const string ApplyToLinksInd = "ApplyToLinksInd";

        public const string ApplyToCorporateLinksInd = "ApplyToCorporateLinksInd";

        public const string AllowDuplicateSubscriptions = "AllowDuplicateSubscriptions";

        public const string Description = "Description";

        public const string CheckExpiryDateInd = "CheckExpiryDateInd";

        public const string MaximumUsage = "MaximumUsage";

        public const string DurationTypeInd = "DurationTypeInd";

        public const string Duration = "Duration";

        public const string ForeColor = "ForeColor";

        public const string BackColor = "BackColor";

        public const string Priority = "Priority";

        public const string PrimaryMemberId = "PrimaryMemberId";

        public const string RestrictToCorporateLinkInd = "RestrictToCorporateLinkInd";

        public const string PrimaryMemberIdForPrimaryPays = "PrimaryMemberIdForPrimaryPays";

        /// <summary>
        /// The constant name and its column differ: WebBookable reads the WebPurchaseInd column.
        /// </summary>
        public const string WebBookable = "WebPurchaseInd";

        public const string SecondLanguageDescription = "SecondLanguageDescription";

        public const string PayMethodSecondLangDesc = "PayMethodSecondLangDesc";

        public const string CutOffDay = "CutOffDay";

        public const string CutOffMonth = "CutOffMonth";

        public const string DefaultStartDay = "DefaultStartDay";

        public const string DefaultStartMonth = "DefaultStartMonth";

        public const string DefaultPaymentMethodID = "DefaultPaymentMethodID";

        public const string GracePeriod = "GracePeriod";

        public const string EarliestRenewalDuration = "EarliestRenewalDuration";

        public const string EarliestRenewalDate = "EarliestRenewalDate";

        public const string LatestRenewalDate = "LatestRenewalDate";

        public const string IsRenewable = "IsRenewable";

        public const string PaymentDescription = "PaymentDescription";

        public const string CollectionInterfaceInd = "CollectionInterfaceInd";

        /// <summary>
        /// PaymentStatus and PaymentMethodID map to the differently named Status and
        /// LastPaymentMethodID columns; code that indexes a reader with these constants reads those
        /// columns.
        /// </summary>
        public const string PaymentStatus = "Status";

        public const string AmountPaid = "AmountPaid";

        public const string PaymentMethodID = "LastPaymentMethodID";

        public const string LastPaymentMethodDesc = "LastPaymentMethodDesc";

        public const string LastPaymentMethodSecondDesc = "LastPaymentMethodSecondDesc";

        public const string Total = "Total";

        public const string LastPaymentDate = "LastPaymentDate";

        public const string DefaultPaymentMethodDesc = "DefaultPaymentMethodDesc";

        public const string DefaultPaymentMethodSecondDesc = "DefaultPaymentMethodSecondDesc";

        public const string SiteDescription = "SiteDescription";

        public const string SiteSecondLanguageDescription = "SiteSecondLanguageDescription";

        public const string Units = "Units";

        public const string UnitType = "UnitType";

        public const string SubStartupType = "StartupType";

        public const string WebComments = "WebComments";

        public const string WebCommentsSecondLanguage = "WebCommentsSecondLanguage";

        public const string OutstandingAmount = "OutstandingAmount";

        public const string HasRestrictions = "HasRestrictions";

        public const string HasOutstandingPayments = "HasOutstandingPayments";

        public const string PreventConcurrencyInd = "PreventConcurrencyInd";

        /// <summary>
        /// The Original_ prefixed names hold the pre-change values of renewal stop date, end dates,
        /// notice period and contract term, kept apart from the plain EndDate and EarliestEndDate
        /// columns.
        /// </summary>
        public const string OriginalRenewalStopDate = "Original_RenewalStopDate";

        public const string OriginalEndDate = "Original_EndDate";

        public const string OriginalEarliestEndDate = "Original_EarliestEndDate";

        public const string OriginalCancellationNoticePeriod = "Original_CancellationNoticePeriod";

        public const string OriginalContractTerm = "Original_ContractTerm";

        public const string PromotionCodeApplied = "PromoCode";

        public const string PromotionID = "PromotionId";

        public const string ProRataInd = "ProRataInd";

        public const string NewMembershipEmailId = "NewMembershipEmailId";

        public const string NewMembershipEmailSent =   "NewMembershipEmailSent";

        public const string BlockNewMembershipEmail = "BlockNewMembershipEmail";

        /// <summary>
        /// Composite format string with five placeholders: a label, the acceptance time, the
        /// subscription Id, its description and the site, each on its own CRLF-separated line.
        /// </summary>
        public const string NotesTemplate = "{0}: Accepted at {1}\r\nSubscription Id: {2}\r\nDescription: {3}\r\nSite: {4}";

        /// <summary>
        /// Custom date format: two-digit day, full month name, four-digit year and 24-hour time,
        /// with the month name taken from the current culture unless a culture is supplied.
        /// </summary>
        public const string DateTimeFormat = "dd MMMM yyyy HH:mm";

        internal IAppConfigHelper ConfigHelperData;


        #endregion

        #region Constructor
        /// <summary>
        /// Builds the base connection settings from a database and server name; the other
        /// constructors likewise just pass their arguments to the matching BaseDataObject
        /// constructor.
        /// </summary>
        public Subscriptions(string dbName, string serverName)
            : base(dbName, serverName)
        {

        }

        public Subscriptions(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {

        }

        public Subscriptions()
            : base()
        {

        }

        public Subscriptions(string connectionString)
            : base(connectionString)
        { }

        /// <summary>
        /// Intended for use if you already have an existing connection (
        /// </summary>
        /// <param name="shareConnectionWithObject"></param>
        public Subscriptions(BaseDataObject shareConnectionWithObject) : base(shareConnectionWithObject)
        {
        }

        #endregion



        #region public

        /// <summary>
        /// Links a product to a subscription at a fixed price. It returns true only when the
        /// procedure reports exactly one affected row, so zero rows or several rows both give
        /// false.
        /// </summary>
        public bool AddFixedPriceSubscriptionProducts(decimal fixPrice, string ProductId, int subscriptionReference)
        {
            var result = false;

            ResetParameters();

            // The trailing 18, 2 arguments give the decimal parameter its precision and scale, so
            // the price travels as a two-decimal value.
            SetInputParameter("@FixedPrice", System.Data.SqlDbType.Decimal, 9, fixPrice, 18, 2);
            SetInputParameter("@ProductID", System.Data.SqlDbType.NVarChar, ProductId);
            SetInputParameter("@SubscriptionReference", System.Data.SqlDbType.Int, subscriptionReference);

            int recordsAffected = 0;

            // recordsAffected is filled through the ref argument; the initial 0 only matters if
            // the call leaves it untouched.
            ExecuteStoredProc("GCUSP_AddFixedPriceSubscriptionProducts", ref recordsAffected);

            result = (recordsAffected == 1);

            return result;
        }
        /// <summary>
        /// retrieve the subscriptions details for this memberid/subref/subtypeid
        /// </summary>
        /// <param name="subscriptionRef"></param>
        /// <returns></returns>
        public SubscriptionDetails Retrieve(int subscriptionRef)
        {
            // Parameters are cleared first because the parameter collection is held by the base
            // object and would otherwise carry over from an earlier call on the same instance.
            ResetParameters();
            SetInputParameter("@SubscriptionRef", System.Data.SqlDbType.Int, subscriptionRef);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_SubscriptionRetrieve");
            // A new SubscriptionDetails is returned even when no row matches, so callers receive
            // an empty object rather than null; only the first row is mapped.
            SubscriptionDetails subsDetails = new SubscriptionDetails();
            if (reader.Read())
                subsDetails = ReadDataReader(reader);
            reader.Close();
            return subsDetails;
        }

        /// <summary>
        /// Get subscriptions type used for activity booking
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="activityId"></param>
        public SubscriptionDetails GetActivityUsedSubscription(int memberId, string activityId, DateTime bookingDateTime)
        {
            // Finds the member subscription the procedure considers valid for an activity at the
            // booking time and maps only four columns from the first row.
            ResetParameters();
            SetInputParameter("@memberId", System.Data.SqlDbType.Int, memberId);
            SetInputParameter("@ActivityId", System.Data.SqlDbType.NVarChar, activityId);
            SetInputParameter("@BookingDateTime", System.Data.SqlDbType.DateTime, bookingDateTime);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetValidMemberSubscriptionByActivity");
            SubscriptionDetails subsDetails = new SubscriptionDetails();
            // DataState is set to Loaded only inside this branch, so a caller can tell a found
            // subscription from the empty default by checking DataState.
            if (reader.Read())
            {
                // Convert.ToString turns a DBNull SubTypeId into an empty string, whereas
                // Convert.ToInt32 on a DBNull SubscriptionRef or MemberId throws
                // InvalidCastException.
                subsDetails.SubTypeId = Convert.ToString(reader[SubTypeId]);
                subsDetails.UsageRemaining = GetValue<Int16>(UsageRemaining, reader);
                subsDetails.SubscriptionRef = Convert.ToInt32(reader[SubscriptionRef]);
                subsDetails.MemberId = Convert.ToInt32(reader[MemberId]);
                subsDetails.DataState = DataState.Loaded;
            }
            reader.Close();
            return subsDetails;
        }


        /// <summary>
        /// Gets subscription details of each type the user owns
        /// </summary>
        /// <param name="memberId">The user to get subscriptions for</param>
        /// <returns>List of subscription detail for each subscription owned</returns>
        public List<SubscriptionDetails> GetMemberSubscriptions(int memberId)
        {
            // Returns one SubscriptionDetails per row in the order the procedure returns them, or
            // an empty list when the member has none.
            ResetParameters();
            SetInputParameter("@memberId", System.Data.SqlDbType.Int, memberId);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_SubscriptionForMember");
            List<SubscriptionDetails> subscriptions = new List<SubscriptionDetails>();
            while (reader.Read())
                subscriptions.Add(ReadDataReader(reader));
            reader.Close();
            return subscriptions;
        }

        /// <summary>
        /// Gets subscription details of each type the user owns and at a given site
        /// </summary>
        /// <param name="memberId">The user to get subscriptions for</param>
        /// <param name="siteId">Where sub is bought at</param>
        public List<SubscriptionDetails> GetMemberSubscriptionsBySiteId(int memberId, string siteId)
        {
            // Same mapping as GetMemberSubscriptions, but the procedure also filters by the site
            // the subscription was bought at.
            ResetParameters();
            SetInputParameter("@memberId", System.Data.SqlDbType.Int, memberId);
            SetInputParameter("@siteId", System.Data.SqlDbType.NVarChar, siteId);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_SubscriptionForMemberBySiteId");
            List<SubscriptionDetails> subscriptions = new List<SubscriptionDetails>();
            while (reader.Read())
                subscriptions.Add(ReadDataReader(reader));
            reader.Close();
            return subscriptions;
        }

        /// <summary>
        /// Gets subscription swipe details of membership
        /// </summary>
        /// <param name="subscriptionRef">subscriptionReference</param>
        /// <returns>subscription detail </returns>
        public SubscriptionSwipeDetails GetSubscriptionSwipeDetails(int subscriptionRef)
        {
            // Unlike Retrieve, this returns null when no row is found, so callers must check for
            // null before use.
            SubscriptionSwipeDetails subscriptionSwipeDetail=null;
            ResetParameters();
            SetInputParameter("@SubscriptionRef", System.Data.SqlDbType.Int, subscriptionRef);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetSubscriptionForSwipe");
            // Every field is converted with Convert, so a DBNull in any of these six columns
            // throws rather than leaving a default; MemberID and SubTypeID are looked up by
            // literal keys in a different case from the constants.
            if (reader.Read())
                subscriptionSwipeDetail = new SubscriptionSwipeDetails
                {
                    EndDate = Convert.ToDateTime(reader[EndDate]),
                    MaximumUsage = Convert.ToInt32(reader[MaximumUsage]),
                    MemberId = Convert.ToInt32(reader["MemberID"]),
                    StartDate = Convert.ToDateTime(reader[StartDate]),
                    UsageRemaining = Convert.ToInt32(reader[UsageRemaining]),
                    SubTypeId = Convert.ToString(reader["SubTypeID"])                
                };
            reader.Close();
            return subscriptionSwipeDetail;
        }

        /// <summary>
        /// Adds a subscription to the member and adds a sale invoice transaction for it
        /// </summary>
        /// <param name="subDetails">Sales details from added subscription</param>
        /// <param name="amountPaid">How much if any was paid</param>
        /// <param name="siteId">Where its sold from</param>
        /// <param name="memberId"></param>
        /// <param name="priceLevelId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public int AddSubscirption(SubscriptionDetailsResult subDetails, decimal amountPaid, string siteId, int memberId, string priceLevelId, string userId)
        {
            // The subscription reference and sales invoice ID are taken from the site's counters
            // before StartTransaction, so they are outside the rollback below.
            SystemConfiguration _systemConfiguration = new SystemConfiguration();
            string toReturn = _systemConfiguration.GetNextItemValue("NextSubscriptionRef", siteId, true);

            // SaleInvoices is built around this object so its inserts share this connection and
            // therefore take part in the transaction started here.
            SaleInvoices _salesInvoices = new SaleInvoices(this);
            string saleInvoiceId = _systemConfiguration.GetNextItemValue("NextSalesInvoiceID", siteId, true);
            // An invoice with a final price of zero or less gets status 2, anything dearer gets 0;
            // for example a FinalPrice of 0.00 gives 2 and 45.00 gives 0.
            int status = subDetails.FinalPrice <= 0 ? 2 : 0;

            try
            {
                // Order matters: the invoice row is written first, then the subscription under
                // reference toReturn, then instalments linking invoice and subscription, then one
                // invoice product line per subscription product.
                StartTransaction();

                _salesInvoices.InsertSalesInvoice(toReturn, saleInvoiceId, memberId, subDetails.SelectedDate,
                    subDetails.paymentMethodID, amountPaid, subDetails.FinalPrice, userId, siteId, status);

                InsertSubscription(subDetails.autoRenew, subDetails.duration, subDetails.durationType, memberId, subDetails.SelectedDate, subDetails.SelectedEndDate,
                    subDetails.paymentMethodID, siteId, Convert.ToInt32(toReturn), subDetails.SubId, 0, 0);

                InsertSubInstalments(Convert.ToInt32(saleInvoiceId), Convert.ToInt32(toReturn));

                var lineNumber = 1;

                foreach (var i in subDetails.lstMrmSubProducts)
                {
                    _salesInvoices.InsertSalesInvProduct(Convert.ToInt32(saleInvoiceId), i.AllocatedAmount,
                        i.discountedAmount, priceLevelId, lineNumber, i.ProductID, i.TimeBandID, i.TaxCodeID,
                        i.Rate);
                    lineNumber++;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a non-numeric counter value or a null product list, rolls
                // back every insert made so far, closes the connection and reports -1.
                RollbackSqlTransaction();
                CloseConnection();
                AppException.LogError("Exception in AddSubscirption(#1):", ex);
                saleInvoiceId = "-1";
                return Convert.ToInt32(saleInvoiceId);
            }

            // Commit happens only after every insert succeeded; the connection is closed here
            // because the catch branch returns early.
            CommitSqlTransaction();
            CloseConnection();

            // Logging runs after the commit and outside the try, so an exception from it is not
            // caught here and cannot undo the committed sale.
            LogSubSaleToPlus2(subDetails, siteId, userId, memberId);

            return Convert.ToInt32(saleInvoiceId);

        }



        /// <summary>
        /// Adds a subscription to the member and adds a sale invoice transaction for it
        /// </summary>
        /// <param name="subDetails">Sales details from added subscription</param>
        /// <param name="amountPaid">How much if any was paid</param>
        /// <param name="siteId">Where its sold from</param>
        /// <param name="memberId"></param>
        /// <param name="priceLevelId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public int AddSubscirption(SubscriptionDetailsResult subDetails, decimal amountPaid, string siteID, int memberID, string priceLevelId, string userID, DateTime earliestEndDate, int? pcId, string originalPriceLevelId, string originalStatusId)
        {
            // Same flow as the first overload, but the subscription insert also receives the
            // earliest end date and the original price level and status, and pcId is passed on to
            // the sale log.
            SystemConfiguration _systemConfiguration = new SystemConfiguration();
            string toReturn = _systemConfiguration.GetNextItemValue("NextSubscriptionRef", siteID, true);

            SaleInvoices _salesInvoices = new SaleInvoices(this);
            string saleInvoiceId = _systemConfiguration.GetNextItemValue("NextSalesInvoiceID", siteID, true);
            // Status rule as in the first overload: FinalPrice at or below zero gives 2, otherwise
            // 0.
            int status = subDetails.FinalPrice <= 0 ? 2 : 0;

            try
            {
                // Invoice, subscription, instalments and product lines are all written inside this
                // transaction, in the same order as the first overload.
                StartTransaction();

                _salesInvoices.InsertSalesInvoice(toReturn, saleInvoiceId, memberID, subDetails.SelectedDate,
                    subDetails.paymentMethodID, amountPaid, subDetails.FinalPrice, userID, siteID, status);

                InsertSubscription(subDetails.autoRenew, subDetails.duration, subDetails.durationType, memberID, subDetails.SelectedDate, subDetails.SelectedEndDate,
                    subDetails.paymentMethodID, siteID, Convert.ToInt32(toReturn), subDetails.SubId, 0, 0, earliestEndDate, originalPriceLevelId, originalStatusId);

                InsertSubInstalments(Convert.ToInt32(saleInvoiceId), Convert.ToInt32(toReturn));

                var lineNumber = 1;

                foreach (var i in subDetails.lstMrmSubProducts)
                {
                    _salesInvoices.InsertSalesInvProduct(Convert.ToInt32(saleInvoiceId), i.AllocatedAmount,
                        i.discountedAmount, priceLevelId, lineNumber, i.ProductID, i.TimeBandID, i.TaxCodeID,
                        i.Rate);
                    lineNumber++;
                }
            }
            catch (Exception ex)
            {
                // On any exception the transaction is rolled back, the connection closed and -1
                // returned, so callers test for -1 rather than catching.
                RollbackSqlTransaction();
                CloseConnection();
                AppException.LogError("Exception in AddSubscirption{#2):", ex);
                saleInvoiceId = "-1";
                return Convert.ToInt32(saleInvoiceId);
            }

            CommitSqlTransaction();    
            CloseConnection();

            // Runs after commit, with the extra pcId, and outside the try block.
            LogSubSaleToPlus2(subDetails, siteID, userID, memberID, pcId);

            return Convert.ToInt32(saleInvoiceId);
        }


        /// <summary>
        /// wrapper for calling InsertSubscription with expected defaults
        /// </summary>
        /// <param name="payingMemberId">If passed as non-null will check that members instalment config and change if neccessary. Not used on 
        /// subscription insert so member info target is user adding the sub</param>
        public int AddSubscription(SubscriptionParameters subscription, out int subRef, int? payingMemberId=null,int pcId=11000)
        {
            // Both counter values are reserved first; subRef is assigned straight away, so the
            // caller receives the reference even when the insert that follows fails.
            int subscriptionRef = Convert.ToInt32(this.GetNextSubscriptionRef(subscription.SiteId,true));
            subRef=subscriptionRef;
            int salesInvoiceId = Convert.ToInt32(this.GetNextSalesInvoiceID(subscription.SiteId,true));
            MembershipConfigs membershipConfigs = null;
            // Membership configuration is derived from the subscription's details and handed to
            // InsertSubscription as memConfigs.
            if (subscription != null)
                membershipConfigs = this.FillMembershipConfigs(subscription.SubscriptionDetails);
            // Fills the defaults for a plain sale: no renewal stop date, price not fixed,
            // primaryPays false when unset, offsite location, and no override payment method or
            // reason; the return value is whatever InsertSubscription returns.
            return InsertSubscription(
                parameters: subscription,
                earliestEndDate: subscription.EarliestEndDate,
                renewalStopDate: null,
                fixPrice: PriceFix.NotFixed,
                primaryPays: subscription.PrimaryPays ?? false,
                subscriptionRef: subscriptionRef,
                salesInvoiceId: salesInvoiceId,
                fixIsPerpetual: false,
                fixedPriceUntil: null,
                reason: null,
                overridePaymentMethod: null,
                locationInd: MeldaRen.Core.MemberReference.LocationInd.Offsite,
                pcId: pcId,
                memConfigs: membershipConfigs,
                payingMemberId: payingMemberId);
        }


        /// <summary>
        /// Convenience overload that discards the SubErrors code and returns only the message and
        /// the permitted flag.
        /// </summary>
        public bool AddSubscriptionIsPermitted(SubscriptionParameters subscription, DateTime? earliestEndDate, DateTime? renewalStopDate, bool? primaryPays, out string errorMessage)
        {
            SubErrors error;
            return this.AddSubscriptionIsPermitted(subscription,earliestEndDate,renewalStopDate,primaryPays,out errorMessage,out error);
        }   

        /// <summary>
        /// Asks the GCUSP_AddSubscriptionIsPermitted procedure whether the member may take this
        /// subscription type over the given period. It returns false with a message and a SubErrors
        /// code for each refusal it recognises, and true otherwise.
        /// </summary>
        public bool AddSubscriptionIsPermitted(SubscriptionParameters subscription, DateTime? earliestEndDate, DateTime? renewalStopDate, bool? primaryPays, out string errorMessage, out SubErrors error)
        {
            error = SubErrors.None;
            errorMessage = null;
            bool subscriptionPermitted = true;

            var memberId = subscription.MemberId;
            var subTypeId = subscription.SubscriptionDetails.SubId;
            var startDate = subscription.SubscriptionDetails.SelectedDate;

            /*
             * NOTE: We're having to unpick the process that the client does to arrive at a subscription's end date by
             * working backwards from the end date shown in the subscription confirmation. It is somewhat complicated by
             * the fact that renewalStopDate can be null on the web service side, whereas the convention on the client is
             * 01/01/2300
             */
            var endDate = subscription.SubscriptionDetails.SelectedEndDate;
            // Only auto-renewing subscriptions widen the checked period; for others the selected
            // end date is used unchanged.
            if (subscription.SubscriptionDetails.autoRenew == 1)
            {
                if (renewalStopDate != null)
                {
                    // A stop date later than the selected end is used as the end; for example an
                    // end one year after start and a stop three years after start checks the full
                    // three years.
                    if (renewalStopDate.Value > endDate)
                    {
                        endDate = renewalStopDate.Value;    
                    }
                    else
                    {
                        // leave the end date as it is
                    }
                }
                else
                {
                    // With no stop date an auto-renewing subscription is checked across the
                    // selected end plus ten years.
                    endDate = endDate.AddYears(10);
                }
            }

            // create and execute the entry validation query on our thick datasource
            this.SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // The subscription type ID is sent as a 15-character NVarChar parameter.
            this.SetInputParameter("@SubTypeId", SqlDbType.NVarChar, 15, subTypeId);
            this.SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);
            this.SetInputParameter("@EndDate", SqlDbType.DateTime, endDate);
            // Only the ErrorCode of the first row is read; a null table or no rows leaves the
            // default result of permitted.
            var dataTable = this.ExecuteDataTable("GCUSP_AddSubscriptionIsPermitted", CommandType.StoredProcedure);
            if ((dataTable != null) && (dataTable.Rows.Count > 0))
            {
                // Codes 1 to 4 refuse the sale; 0 or any other code falls to default and permits
                // it. A DBNull ErrorCode makes Convert.ToInt32 throw.
                switch (Convert.ToInt32(dataTable.Rows[0]["ErrorCode"]))
                {
                    case 1: // will result in overlaps with similar memberships
                        errorMessage = "You may not purchase a second similar membership";
                        error = SubErrors.Similar;
                        subscriptionPermitted = false;
                        break;
                    case 2: // guest not allowed to purchase a membership
                        errorMessage = "Guests may not purchase a membership";
                        error = SubErrors.Guest;
                        subscriptionPermitted = false;
                        break;
                    case 3: // subscription membership id passed does not exist
                        // The message for a nonexistent type embeds the requested type ID so the
                        // caller can show which one failed.
                        errorMessage = "Membership type '"+subTypeId+"' does not exist";
                        error = SubErrors.Nonexistent;
                        subscriptionPermitted = false;
                        break;
                    case 4: // duplicating membership during consistency start up period
                        errorMessage = "You already hold this membership and may not purchase it twice";
                        error = SubErrors.Twice;
                        subscriptionPermitted = false;
                        break;
                    default: // ok to add subscription
                        errorMessage = null;
                        subscriptionPermitted = true;
                        break;
                }
            }
            return subscriptionPermitted;
        }

        /// <summary>
        /// Adds a subscription from a parameter object and returns the new invoice details.
        /// Failures, whether a non-positive insert result or an exception, return an empty
        /// AddedSubsInvoiceDetail instead of throwing.
        /// </summary>
        public AddedSubsInvoiceDetail AddSubscription(AddSubscriptionParameters subscriptionParameters,  int bpmJobConfigId = 0, bool isChangeOfMembership = false)
        {
            // Counters are reserved before the insert, so a failed insert leaves these numbers
            // taken.
            var subscriptionRef = Convert.ToInt32(this.GetNextSubscriptionRef(subscriptionParameters.Subscription.SiteId, true));
            var salesInvoiceId = Convert.ToInt32(this.GetNextSalesInvoiceID(subscriptionParameters.Subscription.SiteId, true));
            // Membership configuration is computed only when the caller did not supply one, so
            // supplied configs are passed through untouched.
            if (subscriptionParameters.MemConfigs == null
                    && subscriptionParameters.Subscription != null)
            {
                subscriptionParameters.MemConfigs = this.FillMembershipConfigs(subscriptionParameters.Subscription.SubscriptionDetails);
            }

            var insertSubscriptionResult = 0;
            AddedSubsInvoiceDetail addedSubsInvoiceDetail = null;
            try
            {
                // Every option comes from subscriptionParameters except the price fix, perpetual
                // flag, fixed-until date and reason, which are set for an unfixed price;
                // bpmJobConfigId and isChangeOfMembership pass straight through.
                insertSubscriptionResult = this.InsertSubscription(
                    parameters: subscriptionParameters.Subscription,
                    earliestEndDate: subscriptionParameters.EarliestEndDate,
                    renewalStopDate: subscriptionParameters.RenewalStopDate,
                    fixPrice: PriceFix.NotFixed,
                    primaryPays: subscriptionParameters.PrimaryPays,
                    subscriptionRef: subscriptionRef,
                    salesInvoiceId: salesInvoiceId,
                    fixIsPerpetual: false,
                    fixedPriceUntil: null,
                    reason: null,
                    overridePaymentMethod: subscriptionParameters.OverridePaymentMethod,
                    locationInd: subscriptionParameters.LocationInd,
                    pcId: subscriptionParameters.PcId,
                    addSalesToBasket: subscriptionParameters.AddSalesToBasket,
                    memConfigs: subscriptionParameters.MemConfigs,
                    saleRaisedSiteId: subscriptionParameters.SaleRaisedSiteId,
                    newMembershipEmailSent: subscriptionParameters.NewMembershipEmailSent,
                    bpmJobConfigId: bpmJobConfigId,
                    isChangeOfMembership: isChangeOfMembership
                );


                // A positive result is taken as the sales invoice ID; zero or negative means the
                // insert did not succeed and an empty detail is returned.
                if (insertSubscriptionResult > 0)
                {
                    addedSubsInvoiceDetail = new AddedSubsInvoiceDetail();
                    addedSubsInvoiceDetail.SalesInvoiceId = insertSubscriptionResult;
                    addedSubsInvoiceDetail.SubscriptionRef = subscriptionRef;
                    addedSubsInvoiceDetail.AutoRenew =
                        subscriptionParameters.Subscription.SubscriptionDetails.autoRenew == 1;
                    // Math.Round uses banker's rounding by default, so 10.125 becomes 10.12 and
                    // 10.135 becomes 10.14.
                    addedSubsInvoiceDetail.AmountPayable =
                        Math.Round(subscriptionParameters.Subscription.SubscriptionDetails.FinalPrice, 2);
                    addedSubsInvoiceDetail.EndDate = subscriptionParameters.Subscription.SubscriptionDetails.SelectedEndDate;
                }
                else
                    addedSubsInvoiceDetail = new AddedSubsInvoiceDetail();
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed; callers tell failure from success only by
                // the detail's fields being left unset.
                AppException.LogError("Error in AddSubscription", e);
                addedSubsInvoiceDetail = new AddedSubsInvoiceDetail();
            }

            return addedSubsInvoiceDetail;
        }

        /// <summary>
        /// Like AddSubscription, but the insert is made with PriceFix.Fixed and the caller's
        /// perpetual flag, fixed-until date, reason and override value.
        /// </summary>
        public AddedSubsInvoiceDetail AddSubscriptionWithFixPrice(SubscriptionParameters parameters, DateTime? earliestEndDate, DateTime? renewalStopDate, bool? primaryPays, bool fixIsPerpetual, DateTime? fixedPriceUntil, string reason, string overridePriceLevel)
        {
            var subscriptionRef = Convert.ToInt32(this.GetNextSubscriptionRef(parameters.SiteId, true));
            var salesInvoiceId = Convert.ToInt32(this.GetNextSalesInvoiceID(parameters.SiteId, true));
            var result= 0;
            AddedSubsInvoiceDetail addedSubsInvoiceDetail = null;
            try
            {
                // Arguments are passed by position here, so their order has to follow
                // InsertSubscription's parameter list.
                result = this.InsertSubscription(parameters, earliestEndDate, renewalStopDate, PriceFix.Fixed, primaryPays, subscriptionRef, salesInvoiceId, fixIsPerpetual, fixedPriceUntil, reason,overridePriceLevel);
                if(result > 0)
                {
                    addedSubsInvoiceDetail = new AddedSubsInvoiceDetail();
                    addedSubsInvoiceDetail.SalesInvoiceId = result;
                    addedSubsInvoiceDetail.SubscriptionRef = subscriptionRef;
                    addedSubsInvoiceDetail.AutoRenew = parameters.SubscriptionDetails.autoRenew == 1;
                    // Rounded to two places with the default banker's rounding, as in
                    // AddSubscription.
                    addedSubsInvoiceDetail.AmountPayable = Math.Round(parameters.SubscriptionDetails.FinalPrice, 2);
                    addedSubsInvoiceDetail.EndDate = parameters.SubscriptionDetails.SelectedEndDate;
                }
                else
                    addedSubsInvoiceDetail = new AddedSubsInvoiceDetail();
            }
            catch {
                // Any exception gives an empty detail, the same as a non-positive result, and is
                // not rethrown.
                addedSubsInvoiceDetail = new AddedSubsInvoiceDetail();
            }

            return addedSubsInvoiceDetail;
        }

        /// <summary>
        /// Marks a subscription's new-membership email as sent. The subscription reference travels
        /// as a parameter, while the status is written into the SQL text as the enum's integer
        /// value.
        /// </summary>
        public void UpdateNewMembershipEmailSent(int subref)
        {
            ResetParameters();
            SetInputParameter("@SubscriptionRef", SqlDbType.Int, subref);
            string strSql = "UPDATE [dbo].Subscriptions SET NewMembershipEmailSent= " + (int)MeldaRen.Core.Constants.Subscriptions.NewMembershipEmailSentStatus.Sent + " WHERE SubscriptionRef=@SubscriptionRef";
            // No affected-row count is checked, so an unknown reference simply changes nothing.
            ExecuteCommand(strSql);
        }
        #endregion

        #region private

        #region utility
        /// <summary>
        /// Gets the next subscription for this site
        /// </summary>
        /// <param name="siteId">The site for the query</param>
        /// <param name="autoUpdate">If the transaction number should be automatically updated for the user</param>
        /// <returns></returns>
        private string GetNextSubscriptionRef(string siteId, bool autoUpdate)
        {
            // A new SystemConfiguration is created on each call; the value comes back as a string,
            // which callers convert with Convert.ToInt32.
            SystemConfiguration _systemConfiguration = new SystemConfiguration();
            return _systemConfiguration.GetNextItemValue("NextSubscriptionRef", siteId, autoUpdate);
        }

        /// <summary>
        /// Gets the next sales invoice on the server
        /// </summary>
        /// <param name="siteId">The site for the query</param>
        /// <param name="autoUpdate">If the transaction number should be automatically updated for the user</param>
        /// <returns></returns>
        private string GetNextSalesInvoiceID(string siteId, bool autoUpdate)
        {
            // Same lookup as GetNextSubscriptionRef, against the NextSalesInvoiceID counter.
            SystemConfiguration _systemConfiguration = new SystemConfiguration();
            return _systemConfiguration.GetNextItemValue("NextSalesInvoiceID", siteId, autoUpdate);
        }

        /// <summary>
        /// Get the sales invoice due date, this will vary based on the payment method
        /// For example direct debit need the first collection date and so on.
        /// </summary>
        /// <param name="paymentMethodId"></param>
        /// <param name="subStartDate"></param>
        /// <param name="firstCollectionDate"></param>
        /// <returns></returns>
        private DateTime GetInvoiceDueDate(string paymentMethodId, DateTime subStartDate, DateTime? firstCollectionDate)
        {
            // Without a first collection date the start date is returned and the payment method is
            // never looked up.
            if (!firstCollectionDate.HasValue)
            {
                return subStartDate;
            }

            // The payment method's EFT system decides the due date; only DirectDebit uses the
            // collection date.
            EFTSystemInd collectionSystemInd = new Buisness.PaymentMethodDetails().GetEFTSystemInd(paymentMethodId);

            if (collectionSystemInd == EFTSystemInd.DirectDebit)
            {
                // For direct debit the invoice falls due on the first collection date, for example
                // a start on the 1st and a first collection on the 15th gives the 15th.
                return firstCollectionDate.Value;
            }

            // Any other collection system keeps the subscription start date as the due date, even
            // when a collection date was given.
            return subStartDate;
        }


        #endregion
        #endregion
    }
}
