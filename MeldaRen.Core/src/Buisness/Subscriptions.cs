using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport.QueryObjects;
using Microsoft.SqlServer.Server;
using MeldaRen.Core.Transport;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Interfaces;
using System.Xml.Serialization;
using System.Web.Services.Protocols;

namespace MeldaRen.Core.Buisness
{
    [Serializable]
    public partial class Subscription : BaseBusinessObject, ISubscriptions
    {
        //the type of service that the client to the core BL would like to use
        [XmlIgnore]
        public IProduct ProductClient { get; set; }

        internal SaleInvoices _SubscriptionInvoices=null;
        SaleInvoices _SubscriptionLinkInvoices = null;
        SaleInvoices _SubscriptionPrimaryPaysInvoices = null;
        private Dictionary<string, Calendar> _calendarList = new Dictionary<string, Calendar>();
        internal ICalendars _calendarData = null;
        private bool _adhereToPlus2ProRataLogic = false;
        [XmlIgnore]
        public bool AdhereToPlus2ProRataLogic
        {
            get { return _adhereToPlus2ProRataLogic; }
            set { _adhereToPlus2ProRataLogic = value; }
        }

        #region Properies

        private bool _ApplyToLinks;
        private bool _ApplyToCorporateLinks;
        private bool _AutoRenewInd;
        private DateTime? _CreationDate;
        private bool _DiscountConfiguredInd;
        private DateTime? _DiscountEndDate;
        private bool _DiscountPerpetualInd;
        private string _DiscountReason;
        private DateTime? _EarliestEndDate;
        private DateTime? _EndDate;
        private bool _FixedPriceInd;
        private DateTime? _FixedPriceUntil;
        private int? _InstalmentDueDay;
        private int? _Instalments;
        private bool _LinkInd;
        private int? _LinkReference;
        private int _MemberId;
        private DateTime? _NextDebitDate;
        private DateTime? _OriginalStartDate;
        private string _PayementMethodId;
        private bool _PerpetualInd;
        private int _PrimaryMemberId;
        private int _PrimaryMemberIdForPrimaryPays;
        private bool _PrimaryPaysInd;
        private string _Reason;
        private string _Reference;
        private DateTime? _RenewalStopDate;
        private string _SiteID;
        private DateTime? _StartDate;
        private int _SubscriptionRef;
        private string _SubTypeId;
        private int? _UsageRemaining;
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        private bool _AllowDuplicateSubscriptions;
        private string _Description;
        private string _BackColor;
        private string _ForeColor;
        private int _Priority;
        private int _PreventConcurrencyInd;
        private bool _CheckExpiryDateInd;
        private int? _MaximumUsage;
        private int _Duration;
        private Constants.Subscriptions.DurationType _durationTypeind;
        private bool _webBookable;
        private Constants.SubscriptionStatus _status;
        private decimal? _AmountPaid;
        private decimal? _AmountOwing;
        private decimal? _AmountOwingToDate;
        private Constants.Subscriptions.CollectionInterfaceInd _CollectionInterfaceInd;
        private string _payementMethodDescription;
        private int _canSubPayForBooking;
        private string _secondLanguageDescription;
        private string _payMethodSecondLangDesc;
        private ISubscriptionTypesDiscount _subscriptionTypesDiscount;
        private DateTime? _nextCollectionDate;
        private decimal? _nextCollectionAmount;
        private DateTime? _now;
        [XmlIgnore]
        private MeldaRen.Core.Transport.NoticePeriod _CancellationNoticePeriod;
        private bool _RestrictToCorporateLink;
        private Constants.SubscriptionStatus _statusForPrimaryPays;
        private DateTime? _latestRenewal;
        private DateTime? _earliestRenewal;
        [XmlIgnore]
        public DateTime Now
        {
            // Evaluated once per instance: the first read fixes the clock and later reads return
            // that same value until it is set again, so every date check on one object uses one
            // moment instead of drifting across midnight.
            get { _now = _now ?? DateTime.Now; return _now.Value; }
            set { _now = value; }
        }

        [XmlIgnore]
        private DateTime? _OriginalRenewalStopDate;
        [XmlIgnore]
        private DateTime? _OriginalEndDate;
        [XmlIgnore]
        private DateTime? _OriginalEarliestEndDate;
        [XmlIgnore]
        private List<MeldaRen.Core.Data.MemberDocument> _LinkedDocuments;
        [XmlIgnore]
        private bool _ProRataInd;
        [XmlIgnore]
        private int _promotionID;
        [XmlIgnore]
        private string _promotionCodeApplied;

        [XmlIgnore]
        private Constants.Subscriptions.NewMembershipEmailSentStatus _NewMembershipEmailSent = Constants.Subscriptions.NewMembershipEmailSentStatus.Never;
        [XmlIgnore]
        private int? _NewMembershipEmailId;
        [XmlIgnore]
        private bool _BlockNewMembershipEmail;

        #endregion

        #region CTORS

        public Subscription(ISubscriptionData subscriptionData)
        {
            Reset();
            SubscriptionData = subscriptionData;
        }

        public Subscription()
        {
            Reset();
            SubscriptionData = new Data.Subscriptions();
        }

        public Subscription(string connectionString)
            :
                base(connectionString)
        {
            Reset();
        }

        public Subscription(int Id)
        {
            Reset();
            _SubscriptionRef = Id;
            this.Load();
        }

        public Subscription(Transport.SubscriptionDetails Details)
        {
            Reset();
            this.SetDetails(Details);
        }

        #endregion

        #region ISubscriptions

        ISubscriptions _This;
        [XmlIgnore]
        public ISubscriptions This
        {
            get { _This = _This ?? this; return _This; }
            set { _This = value; }
        }

        #region Methods

        internal ISubscriptionData SubscriptionData = null;
        internal IMembersData MembersData = null;
        /// <summary>
        /// These two objects should be inaccessible via this component. Any interaction should be done via an interface.
        /// </summary>
        /// <returns></returns>
        public ISubscriptionData GetSubscriptionData()
        {
            // Created on first use and then cached. When no server name is held the data object
            // uses its default constructor; otherwise it is built from the stored connection
            // parts. The constructors never set those parts, so the default branch is the one
            // reached unless they are assigned elsewhere in the class.
            return SubscriptionData
                ?? (SubscriptionData = _serverName == null ?
                (ISubscriptionData)new Data.Subscriptions() :
                (ISubscriptionData)new Data.Subscriptions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
        }
        /// <summary>
        /// These two objects should be inaccessible via this component. Any interaction should be done via an interface.
        /// </summary>
        /// <returns></returns>
        public IMembersData GetMembersData()
        {
            // Same lazy pattern as the subscription data: built once, then reused, choosing the
            // default constructor when no server name is held.
            return (MembersData) ?? (MembersData = _serverName == null ?
                                               (IMembersData) new Data.Members() :
                                               (IMembersData) new Data.Members(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
        }

        internal ISaleInvoicesData SalesInvoiceData = null;

        public void Reset()
        {
        }



        public bool SetSubToPaid(bool payAll, string paymentMethod, string userId, int externalAuditId,List<SaleInvoice> invoicesToPay=null)
        {
           

            // An explicit invoice list takes priority and the payAll flag is then ignored. Only a
            // null list triggers selection from the unpaid invoices.
            if (invoicesToPay == null)
            {
                if (payAll)
                {
                    invoicesToPay = GetUnpaidInvoices();
                }
                else
                {
                    invoicesToPay = new List<SaleInvoice>();
                    foreach (SaleInvoice unpaidInvoice in GetUnpaidInvoices())
                    {
                        // Only invoices due today or earlier are paid when payAll is false. The
                        // comparison is on the date part alone, so an invoice due later today
                        // still counts as due.
                        if (unpaidInvoice.DueDate.Date<=DateTime.Now.Date)
                            invoicesToPay.Add(unpaidInvoice);
                    }
                }
            }

            // An empty or missing list pays nothing and returns false, so a false result can mean
            // there was nothing to pay as well as a failed payment.
            if (invoicesToPay != null && invoicesToPay.Count > 0)
            {
                SaleInvoice sale = new SaleInvoice();
                var sharedGlobalConfig = new SharedGlobalConfig();
                LoyaltyPointHelper loyaltyPointHelper = new LoyaltyPointHelper();
                // Loyalty points are worked out for every invoice before PayInvoices runs, so
                // points are calculated even if the payment that follows fails.
                if (sharedGlobalConfig.IsLoyaltyEnabled())
                {
                    foreach (var saleInvoice in invoicesToPay)
                    {
                        loyaltyPointHelper.CalculateLoyaltyPoints(saleInvoice.ID, _MemberId, _SiteID, true, true);
                    }
                }
                // The result of PayInvoices is returned unchanged. The loyalty step above does not
                // alter the list that is passed in.
                return sale.PayInvoices(invoicesToPay, _MemberId, paymentMethod, _SiteID, userId, externalAuditId);
            }
            else
                return false;
        }

        public string SubscriptionDetailsToEmail()
        {
            StringBuilder result = new StringBuilder();

            result.AppendLine("Subscription: " + Description);
            // StartDate and EndDate are nullable. An unset date is shown as blank in this summary.
            result.AppendLine("Start Date: " + (StartDate.HasValue ? StartDate.Value.ToLongDateString() : string.Empty));
            result.AppendLine("End Date: " + (EndDate.HasValue ? EndDate.Value.ToLongDateString() : string.Empty));

            return result.ToString();
        }

        public bool Unpaid()
        {
            #region Check Ledger

            // Uses the current system time, not the cached Now property, so a Now set for testing
            // is not honoured here.
            return Unpaid(DateTime.Now);
            
           #endregion
        }

        public bool Unpaid(DateTime date)
        {

            #region Check Ledger

            bool result = false;

            // Only unpaid debit invoices due on or before the given date count. Credits and
            // invoices falling due later never make the subscription unpaid. The full DateTime is
            // compared, so a due time later on the same day as date is not counted.
            if (SubscriptionInvoices.FindAll(si=>si.StatusInd == Constants.SaleInvoice.StatusInd.Unpaid && si.DueDate <= date && si.AccountTypeInd==Constants.SaleInvoice.AccountTypeInd.Debit).Count > 0)
            {
                result = true;
            }
            #endregion

            return result;

        }

        /// <summary>
        /// his is used to Add a Subscription using the AddMemberSubscriptions procedure. Equivellant to Add existing sub type in the CMS.
        /// </summary>
        /// <param name="subDetails"></param>
        /// <param name="memberDetails">The member being saved</param>
        /// <param name="siteid">SiteId is required to track the subscription to a site</param>
        /// <param name="userid"></param>
        /// <returns>The new Subscription Id</returns>
        public int AddSubscirption(SubscriptionDetailsResult subDetails, string siteid, Member memberDetails, string userid)
        {

            Subscriptions _subscriptionData = new Subscriptions();
            int result = 0;

            // All three conditions must hold for the links path: the subscription type applies to
            // links, the member is the primary, and at least one linked member exists. A primary
            // with no links falls through to the single-member add.
            if (subDetails.ApplyToLinks && memberDetails.PrimaryMember && memberDetails.LinkedMembers.Count>0)
            {
                // The linked members' ids are passed together with the primary's own id, so the
                // data layer can add the subscription to the whole group in one call.
                result = _subscriptionData.AddSubscriptionWithLinks(subDetails, 0, siteid, memberDetails.MemberId, memberDetails.LinkedMembers.GetIDs(), memberDetails.PriceLevelId, userid);
            }
            else
            {
                result = _subscriptionData.AddSubscirption(subDetails, 0, siteid, memberDetails.MemberId, memberDetails.PriceLevelId, userid);
            }

            return result;
        }
        /// <summary>
        /// Will add a subscription to a link.       
        /// </summary>
        /// <param name="subDetails"></param>
        /// <param name="memberId"></param>
        /// <param name="siteID"></param>
        /// <returns></returns>
        public int AddSubscriptionToLink(SubscriptionDetails subDetails, int memberId, string siteID)
        {
            Subscriptions _subscriptionData = new Subscriptions();
            // Guards against a subscription type that does not apply to links. The exception fires
            // before any data call, so nothing is written in that case.
            if(!subDetails.ApplyToLinks)
                throw new Exception("This method required an apply to link sub type.");
            return _subscriptionData.AddSubscriptionToLink(subDetails, memberId, siteID);
        }
        /// <summary>
        /// This is used to Add a Subscription using the AddMemberSubscriptions procedure. Equivellant to Add existing sub type in the CMS.
        /// </summary>
        /// <param name="subDetails"></param>
        /// <param name="siteid">SiteId is required to track the subscription to a site</param>
        /// <param name="memberId">The MemberId for the person must be valid</param>
        /// <param name="priceLevelId">The price level of the member</param>
        /// <param name="userid">The UserId is use only for audit</param>
        /// <returns>The new Subscription Id</returns>
        public int AddSubscirption(SubscriptionDetailsResult subDetails, string siteid, int memberId, string priceLevelId, string userid)
        {
            Subscriptions _subscriptionData = new Subscriptions();
            int result = 0;
                result = _subscriptionData.AddSubscirption(subDetails, 0, siteid, memberId, priceLevelId, userid);
            return result;
        }
        /// <summary>
        /// will add a subscription to the subscription file and return the sales invoice ref (Id) as part of the response.
        /// </summary>
        /// <param name="subDetails"></param>
        /// <param name="siteid"></param>
        /// <param name="memberId"></param>
        /// <param name="priceLevelId"></param>
        /// <param name="userid"></param>
        /// <param name="earliestEndDate"></param>
        /// <param name="renewalStopDate"></param>
        /// <param name="fixPriceInfo"></param>
        /// <returns></returns>
        public AssignSubTypeToMemberResponse AddSubscription(SubscriptionDetailsResult subDetails, string siteid, int memberId, string priceLevelId, string userid, DateTime? earliestEndDate, DateTime? renewalStopDate, FixedPriceSubscriptionInfo fixPriceInfo)
        {
            Subscriptions _subscriptionData = new Subscriptions();
            AssignSubTypeToMemberResponse result = _subscriptionData.AddSubscription(subDetails, 0, siteid, memberId, priceLevelId, userid, earliestEndDate, renewalStopDate, fixPriceInfo);
            // The price is filled in only when the data layer reports an invoice id above zero.
            // Otherwise AmountPayable keeps whatever the data layer returned.
            if (result.SalesInvoiceId > 0)
            {
                decimal proRataPricePerDay;
                decimal startupFee;
                proRataPricePerDay = 0;
                startupFee = 0;
                // A fresh Subscription is used only as the pricing engine. Its own state is not
                // read, so pricing depends only on the subscription details passed in.
                var subscription = new Subscription();
                // The pro-rata per-day price and the startup fee are discarded. Only the total is
                // returned to the caller.
                result.AmountPayable =subscription.GetPrice(subDetails.lstMrmSubProducts, subDetails.SelectedDate, subDetails.SelectedEndDate, subDetails.subStartDay, subDetails.durationType, subDetails.duration, subDetails.proRata,subDetails.SubStartMonth ,out proRataPricePerDay, out startupFee);
              
            }
             
        return result;

        }
        public AssignSubTypeToMemberResponse AddSubscription(SubscriptionDetailsResult subDetails, string siteid, int memberId, string priceLevelId, string userid, DateTime? earliestEndDate, DateTime? renewalStopDate, FixedPriceSubscriptionInfo fixPriceInfo, int durationType, bool? useEFTDateModule, DateTime? nextDebitDate)
        {
            // Forwards with primaryPays set to null, so callers of this overload never choose
            // primary-pays behaviour themselves.
            return AddSubscription(subDetails, siteid, memberId, priceLevelId, userid, earliestEndDate,renewalStopDate, fixPriceInfo, durationType, useEFTDateModule, nextDebitDate,null);
        }
        public AssignSubTypeToMemberResponse AddSubscription(SubscriptionDetailsResult subDetails, string siteid, int memberId, string priceLevelId, string userid, DateTime? earliestEndDate, DateTime? renewalStopDate, FixedPriceSubscriptionInfo fixPriceInfo, int durationType, bool? useEFTDateModule, DateTime? nextDebitDate,bool? primaryPays)
        {

            Subscriptions subscriptionData = new Subscriptions();

            AssignSubTypeToMemberResponse result = null;

            // The next-debit-date path is taken only when durationType is 1 and both nextDebitDate
            // and useEFTDateModule are supplied. useEFTDateModule is tested only for null, so a
            // value of false still selects this path.
            if (durationType == 1 && nextDebitDate != null && useEFTDateModule != null)
            {
                // nextDebitDate.Value is safe here because the condition above has already checked
                // it is not null.
                result = subscriptionData.AddSubscription(subDetails, 0, siteid, memberId, priceLevelId, userid, earliestEndDate, renewalStopDate, fixPriceInfo, nextDebitDate.Value, primaryPays);
            }
            else
            {
                result = subscriptionData.AddSubscription(subDetails, 0, siteid, memberId, priceLevelId, userid, earliestEndDate, renewalStopDate, fixPriceInfo,primaryPays);
            }

            if (result.SalesInvoiceId > 0)
            {
                decimal proRataPricePerDay;
                decimal startupFee;
                proRataPricePerDay = 0;
                startupFee = 0;
                Subscription subscription = new Subscription();

                // This repeats the condition used for the add above, so pricing takes the matching
                // branch. Changing one condition without the other would price with the wrong
                // overload.
                if (durationType == 1 && nextDebitDate != null && useEFTDateModule != null)
                {
                    // The short GetPrice overload is given 1 as its duration type, which matches
                    // the durationType check that led here.
                    result.AmountPayable = subscription.GetPrice(subDetails.lstMrmSubProducts, subDetails.SelectedDate, subDetails.SelectedEndDate, subDetails.duration, 1, out proRataPricePerDay, out startupFee);
                }
                else
                {
                    result.AmountPayable = subscription.GetPrice(subDetails.lstMrmSubProducts, subDetails.SelectedDate, subDetails.SelectedEndDate, subDetails.subStartDay, subDetails.durationType, subDetails.duration, subDetails.proRata, subDetails.SubStartMonth, out proRataPricePerDay, out startupFee);
                }
            }





            return result;

        }

        /// <summary>
        /// Is used to Add a Subscription using the RollMemberSubscriptions sp 
        /// </summary>
        /// <param name="subDetails">The details of the subscription type to be created</param>
        /// <param name="siteid">The siteId of the site that is adding the subscription</param>
        /// <param name="memberid">The Member ID that the subscription is to be subscribed to</param>
        /// <param name="priceLevelId">The price level of the member</param>
        /// <param name="prevStartDate">The start date of the previous subscription</param>
        /// <param name="prevEndDate">The end date of the previous subscription</param>
        /// <param name="userId">The id of the user performing this action</param>
        /// <param name="subref">The subscriptionRef of the previous subscription, will use this to roll over any, days, or payments from that sub to the next one.</param>
        /// <param name="usageRenewSetting">Usage Renewal Options, only use this on usage subs.</param>
        /// <returns>The new Subscription Ref</returns>
        public int RollSubscription(SubscriptionDetailsResult subDetails, string siteid, int memberid, string priceLevelId, DateTime prevStartDate, DateTime prevEndDate, string userId, int subref, UsageRenewSetting usageRenewSetting)
        {
            Subscriptions _subscriptionData = new Subscriptions();
            // Note the order of arguments: subref goes before the 0 argument in the data call,
            // while the add methods pass 0 straight after subDetails.
            return _subscriptionData.RollSubscription(subDetails, subref, 0, siteid, memberid, priceLevelId, prevStartDate, prevEndDate, userId, usageRenewSetting);
        }
        #region Pricing Logic

        /// <summary>
        /// This gets the price of a sub based on the passed details for the particular sub
        /// </summary>
        /// <param name="lstMrmSubProducts">List of products</param>
        /// <param name="selectedDate">start date</param>
        /// <param name="selectedEndDate">end date</param>
        /// <param name="fixedSubStartDay">day adjust</param>
        /// <param name="durationType">duration type</param>
        /// <param name="duration">duration length</param>
        /// <param name="proRata"></param>
        /// <returns></returns>
        public decimal GetPrice(List<SubscriptionProductResult> lstMrmSubProducts, DateTime selectedDate, DateTime selectedEndDate, int fixedSubStartDay,
            int durationType, int duration, int proRata,int fixedSubStartMonth)
        {
             decimal proRataPricePerDay;
             decimal startupFee;
            proRataPricePerDay = 0;
            startupFee = 0;
           decimal Price= GetPrice(lstMrmSubProducts, selectedDate, selectedEndDate, fixedSubStartDay, durationType, duration, proRata, fixedSubStartMonth, out proRataPricePerDay, out startupFee);
           return Price;
        }
        public decimal GetPrice(List<SubscriptionProductResult> lstMrmSubProducts, DateTime selectedDate, DateTime selectedEndDate, int fixedSubStartDay,
            int durationType, int duration, int proRata, int fixedSubStartMonth, out decimal proRataPrice, out decimal startupFee)
        {

            // Passes false as the extra flag to the fuller overload, so both public GetPrice forms
            // share the same setting for it.
            decimal calculateThis = GetPrice(lstMrmSubProducts, selectedDate, selectedEndDate, fixedSubStartDay,durationType, duration, proRata, fixedSubStartMonth,false, out proRataPrice, out startupFee);


            return calculateThis;
        }

     

        #endregion

        #endregion

        #endregion

        #region Props


        /// <summary>
        /// Sets the Sub to be included in the Auto Renew process
        /// </summary>
        public bool AutoRenewInd
        {
            get { return _AutoRenewInd; }
            set { _AutoRenewInd = value; }
        }

        /// <summary>
        /// The Creation Date of the Subscription
        /// </summary>
        public DateTime? CreationDate
        {
            get { return _CreationDate; }
            set { _CreationDate = value; }
        }

        public bool DiscountConfiguredInd
        {
            get { return _DiscountConfiguredInd; }
            set { _DiscountConfiguredInd = value; }
        }

        public DateTime? DiscountEndDate
        {
            get { return _DiscountEndDate; }
            set { _DiscountEndDate = value; }
        }

        public bool DiscountPerpetualInd
        {
            get { return _DiscountPerpetualInd; }
            set { _DiscountPerpetualInd = value; }
        }

        public string DiscountReason
        {
            get { return _DiscountReason; }
            set { _DiscountReason = value; }
        }

        /// <summary>
        /// The earliest date that the Subscription can be cancelled on.
        /// </summary>
        public DateTime? EarliestEndDate
        {
            get { return _EarliestEndDate; }
            set { _EarliestEndDate = value; }
        }


        public DateTime? EndDate
        {
            get { return _EndDate; }
            set { _EndDate = value; }
        }

        public bool FixedPriceInd
        {
            get { return _FixedPriceInd; }
            set { _FixedPriceInd = value; }
        }

        public DateTime? FixedPriceUntil
        {
            get { return _FixedPriceUntil; }
            set { _FixedPriceUntil = value; }
        }

        public int? InstalmentDueDay
        {
            get { return _InstalmentDueDay; }
            set { _InstalmentDueDay = value; }
        }

        public int? Instalments
        {
            get { return _Instalments; }
            set { _Instalments = value; }
        }

        /// <summary>
        /// Determines if the current Subscription applies to a subscription link
        /// </summary>
        public bool LinkInd
        {
            get { return _LinkInd; }
            set { _LinkInd = value; }
        }

        /// <summary>
        ///If this is a subscription link for a subscription then this is the Id of the primary subscription
        /// </summary>
        public int? LinkReference
        {
            get { return _LinkReference; }
            set { _LinkReference = value; }
        }

        public int MemberId
        {
            get { return _MemberId; }
            set { _MemberId = value; }
        }

        /// <summary>
        /// The date of the next debit for EFT
        /// </summary>
        public DateTime? NextDebitDate
        {
            get { return _NextDebitDate; }
            set { _NextDebitDate = value; }
        }

        public DateTime? OriginalStartDate
        {
            get { return _OriginalStartDate; }
            set { _OriginalStartDate = value; }
        }

        public string PayementMethodId
        {
            get { return _PayementMethodId; }
            set { _PayementMethodId = value; }
        }

        public bool PerpetualInd
        {
            get { return _PerpetualInd; }
            set { _PerpetualInd = value; }
        }


        /// <summary>
        /// Replicates the primaryPays field on a Subscription if this is a subscriptionLink
        /// </summary>
        public bool PrimaryPaysInd
        {
            get { return _PrimaryPaysInd; }
            set { _PrimaryPaysInd = value; }
        }


        /// <summary>
        /// The subscription Reason
        /// </summary>
        public string Reason
        {
            get { return _Reason; }
            set { _Reason = value; }
        }

        public string Reference
        {
            get { return _Reference; }
            set { _Reference = value; }
        }

        public DateTime? RenewalStopDate
        {
            get { return _RenewalStopDate; }
            set { _RenewalStopDate = value; }
        }

        public string SiteID
        {
            get { return _SiteID; }
            set { _SiteID = value; }
        }

        public DateTime? StartDate
        {
            get { return _StartDate; }
            set { _StartDate = value; }
        }

        public int SubscriptionRef
        {
            get { return _SubscriptionRef; }
            set { _SubscriptionRef = value; }
        }

        public string SubTypeId
        {
            get { return _SubTypeId; }
            set { _SubTypeId = value; }
        }

        /// <summary>
        /// Remaining Usage of the Usage Subtype
        /// </summary>
        public int? UsageRemaining
        {
            get { return _UsageRemaining; }
            set { _UsageRemaining = value; }
        }

        #region Calculated Fields

        internal string _calendarID = null;
        public string CalendarID
        {
            get { return _calendarID; }
            set { _calendarID = value; }
        }

        public bool IsUsage
        {
            // Any positive maximum usage marks the subscription as a usage type. A null maximum
            // compares as false, so it is treated as not usage.
            get { return (_MaximumUsage > 0) ? true : false; }
        }

        #endregion

        public string Description { get { return _Description; } set { _Description = value; } }
        public bool CheckExpiryDateInd
        {
            get { return _CheckExpiryDateInd; }
        }

        public int? MaximumUsage
        {
            get { return _MaximumUsage; }
        }
     
        public bool WebBookable
        {
            get { return _webBookable; }
        }

        public bool AllowDuplicateSubscriptions
        {
            get { return _AllowDuplicateSubscriptions; }
            set { _AllowDuplicateSubscriptions = value; }

        }

        public string BackColor
        {
            get
            {
                return _BackColor;
            }
            set
            {
                _BackColor = value;
            }
        }

        public string ForeColor
        {
            get
            {
                return _ForeColor;
            }
            set
            {
                _ForeColor = value;
            }
        }

        public int Priority
        {
            get
            {
                return _Priority;
            }
            set
            {
                _Priority = value;
            }
        }

        [XmlIgnore]
        public int PreventConcurrencyInd
        {
            get { return _PreventConcurrencyInd; }
            set { _PreventConcurrencyInd = value; }
        }

        [XmlIgnore]
        public int PrimaryMemberId
        {
            get { return _PrimaryMemberId; }
            set { _PrimaryMemberId = value; }
        }

        [XmlIgnore]
        public int PrimaryMemberIdForPrimaryPays
        {
            get { return _PrimaryMemberIdForPrimaryPays; }
            set { _PrimaryMemberIdForPrimaryPays = value; }
        }

        [XmlIgnore]
        public bool ApplyToLinks
        {
            get { return _ApplyToLinks; }
            set { _ApplyToLinks = value; }
        }

        /// <summary>
        /// True if links should have the sub applied (if this subscription type is a ’link subscription type’).
        /// False if the subscription should be excluded from any links (if the subscription type is a ’link subscription type’). Only corporate links should have the subscription applied.
        /// </summary>
        [XmlIgnore]
        public bool ApplyToCorporateLinks
        {
            get { return _ApplyToCorporateLinks; }
            set { _ApplyToCorporateLinks = value; }
        }


        [XmlIgnore]
        public DateTime? OriginalRenewalStopDate { get { return _OriginalRenewalStopDate; } set { _OriginalRenewalStopDate = value; } }
        [XmlIgnore]
        public DateTime? OriginalEndDate { get { return _OriginalEndDate; } set { _OriginalEndDate = value; } }
        [XmlIgnore]
        public DateTime? OriginalEarliestEndDate { get { return _OriginalEarliestEndDate; } set { _OriginalEarliestEndDate = value; } }
        [XmlIgnore]
        public List<MeldaRen.Core.Data.MemberDocument> LinkedDocuments { get { return _LinkedDocuments; } set { _LinkedDocuments = value; } }
        /// <summary>
        /// set to true if teh sub is being created from a promotion with the pro rata set to true.
        /// </summary>
        [XmlIgnore]
        public bool ProRataInd { get { return _ProRataInd; } set { _ProRataInd = value; } }
        /// <summary>
        /// May provide the promotion that has been applied to the sub for further checks.
        /// </summary>
        [XmlIgnore]
        public int PromotionID { get { return _promotionID; } set { _promotionID = value; } }
        /// <summary>
        /// May provide the promotion code that has been applied to the sub for further checks. this can be used for loading up the promotion object for more in depth checks
        /// should only really be required during escalation to ensure correct parameters are being used in calculations, or further validation or checks.
        /// </summary>
        [XmlIgnore]
        public string PromotionCodeApplied { get { return _promotionCodeApplied; } set { _promotionCodeApplied = value; } }

        /// <summary>
        /// Has the new membership email been sent to the Member for this subscription.
        /// </summary>
        [XmlIgnore]
        public NewMembershipEmailSentStatus NewMembershipEmailSent { get { return _NewMembershipEmailSent; } set { _NewMembershipEmailSent = value; } }
        [XmlIgnore]
        public int? NewMembershipEmailId { get { return _NewMembershipEmailId; } set { _NewMembershipEmailId = value; } }
        [XmlIgnore]
        public bool BlockNewMembershipEmail { get { return _BlockNewMembershipEmail; } set { _BlockNewMembershipEmail = value; } }


        [XmlIgnore]
        public SaleInvoices SubscriptionInvoices
        {
            get
            {
                if (_SubscriptionInvoices == null)
                {
                    // Loaded on first access and cached for this instance. It is keyed by this
                    // subscription's reference and MemberId, so set both before the first read or
                    // the cache will hold the wrong set.
                    _SubscriptionInvoices = new SaleInvoices(_SubscriptionRef, this.MemberId);

                }
                return _SubscriptionInvoices;
            }

        }

        [XmlIgnore]
        public SaleInvoices SubscriptionLinkInvoices
        {
            get
            {
                if (_SubscriptionLinkInvoices == null)
                {
                    // LinkReference.Value throws when there is no link reference, so read this
                    // only on a subscription link. It uses PrimaryMemberId, not MemberId.
                    _SubscriptionLinkInvoices = new SaleInvoices(_LinkReference.Value, this.PrimaryMemberId);

                }
                return _SubscriptionLinkInvoices;
            }
        }
    
        /// <summary>
        /// use this to Load all the discounts for this subscription.
        /// If the Id of the subscription has been set then this will contain any related subscription type discounts and
        /// promotion discount details.
        /// </summary>
        [XmlIgnore]
        public ISubscriptionTypesDiscount SubscriptionTypesDiscount { get { _subscriptionTypesDiscount = _subscriptionTypesDiscount ?? new SubscriptionTypesDiscount(); return _subscriptionTypesDiscount; } set { _subscriptionTypesDiscount = value; } }

        private bool _isDateModified = false;

        [XmlIgnore]
        public MeldaRen.Core.Constants.SubscriptionStatus Status { get { if (_status == Constants.SubscriptionStatus.Unspecified) { this.SetStatus(); } return _status; } set { _status = value; } }
        [XmlElement("Status")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public int StatusInt
        {
            // This is the serialized form of Status. Reading it can trigger the same status
            // calculation as reading Status itself.
            get { return (int)this.Status; }
            set { this.Status = (MeldaRen.Core.Constants.SubscriptionStatus)value; }
        }

        public decimal AmountPaid
        {
            // Calculated on the first read and cached after that. The setter does nothing; it
            // appears to be there only so the property can be serialized, so an assigned value is
            // dropped.
            get { if (_AmountPaid == null) SetAmountPaid(); return _AmountPaid.Value; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Browsable(false)]
            set { }
        }

        public decimal AmountOwing
        {
            // Calculated lazily like AmountPaid. SetAmountOwing is also used to fill
            // AmountOwingToDate.
            get { if (_AmountOwing == null) SetAmountOwing(); return _AmountOwing.Value; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Browsable(false)]
            set { }
        }

        public decimal AmountOwingToDate
        {
            // Filled by the same SetAmountOwing call as AmountOwing. If that call leaves this
            // field null, the Value read throws.
            get { if (this._AmountOwingToDate == null) this.SetAmountOwing(); return this._AmountOwingToDate.Value; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Browsable(false)]
            set { }
        }

        public Constants.Subscriptions.CollectionInterfaceInd CollectioninterfaceInd
        {
            get { return _CollectionInterfaceInd; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Browsable(false)]
            set { ;}
        }


        public string PayementMethodDescription
        {
            get { return _payementMethodDescription; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Browsable(false)]
            set { }
        }

        public int Duration
        {
            get { return _Duration; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Browsable(false)]
            internal set { _Duration = value; }
        }

        public Constants.Subscriptions.DurationType durationTypeind
        {
            get { return _durationTypeind; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            [Browsable(false)]
            set { }
        }

        public int CanSubPayForBooking
        {
            get { return _canSubPayForBooking; }
            set { _canSubPayForBooking = value; }
        }


        public string SecondLanguageDescription
        {
            get { return _secondLanguageDescription; }
            set { _secondLanguageDescription = value; }
        }

        public string PayMethodSecondLangDesc
        {
            get { return _payMethodSecondLangDesc; }
            set { _payMethodSecondLangDesc = value; }
        }


        public List<Collection> Collections { get; set; }

        public DateTime? NextCollectionDate
        {
            get { return _nextCollectionDate; }
            set { _nextCollectionDate = value; }
        }

        public decimal? NextCollectionAmount
        {
            get { return _nextCollectionAmount; }
            set { _nextCollectionAmount = value; }
        }

        [XmlIgnore]
        public MeldaRen.Core.Transport.NoticePeriod CancellationNoticePeriod
        {
            get { return _CancellationNoticePeriod; }
            set { _CancellationNoticePeriod = value; }
        }

        [XmlIgnore]
        public bool RestrictToCorporateLink
        {
            get { return _RestrictToCorporateLink; }
            set { _RestrictToCorporateLink = value; }
        }



        [XmlIgnore]
        public SaleInvoices SubscriptionPrimaryPaysInvoices
        {
            get
            {
                if (_SubscriptionPrimaryPaysInvoices == null)
                {
                    // Keyed by this subscription's reference, as SubscriptionInvoices is, but
                    // loaded for PrimaryMemberIdForPrimaryPays. That id must be set before the
                    // first read.
                    _SubscriptionPrimaryPaysInvoices = new SaleInvoices(_SubscriptionRef, this.PrimaryMemberIdForPrimaryPays);

                }
                return _SubscriptionPrimaryPaysInvoices;
            }
        }

        [XmlIgnore]
        public MeldaRen.Core.Constants.SubscriptionStatus StatusForPrimaryPays { get { if (_statusForPrimaryPays == Constants.SubscriptionStatus.Unspecified) { this.SetStatusWithPrimaryPaysCheckDoneProperly(); } return _statusForPrimaryPays; } set { _statusForPrimaryPays = value; } }

        private decimal _DiscountTypeRegularValueTotal = 0;
        private bool _DiscountTypeRegularValueTotalHasBeenSet = false;

        #endregion
    }
}
