/*
 * A mutable value type that carries one subscription type's details between layers: price and
 * fees, duration and start settings, payment method, web texts, restrictions, concession and
 * colour values, and when extras are charged. Nearly every member is a property that reads and
 * writes one private field, and most fields are hidden from the debugger's variable view.
 * Properties marked XmlIgnore are skipped by XmlSerializer, so only the unmarked ones survive an
 * XML round trip. Computation is limited to a few members: proRataPrice and GetDurationFee
 * subtract startupFee, GetEarliestEndDate turns the stored integer codes into enums and asks an
 * ISubscriptions implementation for an end date, and ToString builds a text dump of a subset of
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants.Subscriptions;
using System.Xml.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Being a struct, a default instance has null strings, lists and arrays, zero numbers, false
    /// flags and DateTime.MinValue dates. Assigning it copies every field, but the list and array
    /// fields in the copy still point at the same instances, so changes made through one copy's
    /// list are seen by the other.
    /// </summary>
    public struct SubscriptionDetailsResult
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime selectedDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string subId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string subDescription;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string subSecondLangDescription;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _subPrice;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _paymentMethodID;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _autoRenew;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _duration;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _durationType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _proRata;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _startupFee;
        /// <summary>
        /// Unlike its neighbours, this field carries no DebuggerBrowsable attribute, so it shows in
        /// the debugger. It holds the value exactly as assigned, before the startup fee is taken
        /// off by the proRataPrice getter.
        /// </summary>
        private decimal _proRataPrice;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _proRataEndDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _subStartDay;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _subStartMonth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _cutOffDay;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _cutOffMonth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _collectionInterface;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SubscriptionProductResult> _lstMrmSubProducts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SubscriptionTypesDiscount _discount;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime _selectedEndDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _finalPrice;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _salesInvoiceId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _maximumUsage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _applyToLinks;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _allowDuplicateSubscriptions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _siteIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _webComments;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _secondLanguageWebComments;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _webPromotion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _secondLanguageWebPromotion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _subscriptionPriceLevel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _subscriptionStatus;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _lookAheadPeriod;
        /// <summary>
        /// Kept beside _lookAheadPeriod because that int reads 0 both when set to zero and when
        /// never assigned, so this flag is the only way the struct can record the difference.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _lookAheadPeriodNotSet;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _subStartupType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _units;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _unitType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _oneOffFee;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _preventConcurrency;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _priority;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SubscriptionProducts _subscriptionProducts;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isNotChargedUpFront;
        /// <summary>
        /// Nullable, so null means no debit date. The non-nullable DateTime fields such as
        /// selectedDate fall back to DateTime.MinValue instead.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? _nextDebitDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal _discountedFinalPrice;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isPerpetual;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isRegularDiscountApplied;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string[] _restrictedSubGroupIds;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _restrictedSubTypeId;
        /// <summary>
        /// Both age limits are nullable, so null means no limit on that side, which is distinct
        /// from a limit of 0.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? _minimumAge;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? _maximumAge;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _concessionType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _concessionMessage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _secondLanguageConcessionMessage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _backColor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _foreColor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _cancellationNoticeUnits;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _cancellationNoticeUnitType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _autoProRataRefund;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private System.DateTime? _earliestRenewalDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _hasPromotion;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _hasRestrictions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _hasOutstandingPayments;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _upFrontCharged;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SubscriptionProductResult> _upFrontStartupProduct;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<SubscriptionProductResult> _chargedOnFirstDDProduct;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string[] _subscriptionTypeGroups;
        /// <summary>
        /// These two charge-timing fields are also visible in the debugger. Their default is the
        /// enum's zero value until assigned.
        /// </summary>
        private ChargeSubscriptionExtrasOn _chargeOneOffFeeOn;
        private ChargeSubscriptionExtrasOn _chargeProRataOn;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _paymentMethodDesc;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? _instalmentDueDay;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _subscriptionRef;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _chargingMoreThanDuration;

        /// <summary>
        /// When never assigned this reads DateTime.MinValue. GetEarliestEndDate does not read it;
        /// that method uses its own date argument.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set { selectedDate = value; }
        }

        public string SubId
        {
            get { return subId; }
            set { subId = value; }
        }

        public string SubDescription
        {
            get { return subDescription; }
            set { subDescription = value; }
        }

        public string SubSecondLangDescription
        {
            get { return subSecondLangDescription; }
            set { subSecondLangDescription = value; }
        }

        public decimal subPrice
        {
            get { return _subPrice; }
            set { _subPrice = value; }
        }

        /// <summary>
        /// This ID is serialized to XML, but the matching paymentMethodDesc is XmlIgnore, so after
        /// a round trip the ID remains and the description reads null.
        /// </summary>
        public string paymentMethodID
        {
            get { return _paymentMethodID; }
            set { _paymentMethodID = value; }
        }

        /// <summary>
        /// Stored as an int code, not a bool; nothing in this struct interprets the value.
        /// </summary>
        public int autoRenew
        {
            get { return _autoRenew; }
            set { _autoRenew = value; }
        }

        /// <summary>
        /// Passed unchanged to getEarliestEndDate alongside Units, so the two counts must agree
        /// with the unit and duration types converted there.
        /// </summary>
        public int duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        /// <summary>
        /// An integer code that GetEarliestEndDate turns into DurationType through Enum.Parse of
        /// its decimal string.
        /// </summary>
        public int durationType
        {
            get { return _durationType; }
            set { _durationType = value; }
        }

        public int proRata
        {
            get { return _proRata; }
            set { _proRata = value; }
        }

        public decimal startupFee
        {
            get { return _startupFee; }
            set { _startupFee = value; }
        }

        /// <summary>
        /// The getter returns the stored value minus startupFee, reading startupFee at the moment
        /// of the get, so changing startupFee later changes the result. With 120 stored and a
        /// startup fee of 20, it returns 100. Writing 100 back and reading again gives 80, because
        /// the fee is taken off on every read. This includes a pass through XmlSerializer, which
        /// writes the getter's result and restores it through the setter.
        /// </summary>
        public decimal proRataPrice
        {
            get { return _proRataPrice - startupFee; }
            set { _proRataPrice = value; }
        }

        public DateTime ProRataEndDate
        {
            get { return _proRataEndDate; }
            set { _proRataEndDate = value; }
        }

        /// <summary>
        /// The start day and cut-off day, together with SubStartMonth and CutOffMonth, are passed
        /// straight through to getEarliestEndDate; nothing here checks their ranges.
        /// </summary>
        public int subStartDay
        {
            get { return _subStartDay; }
            set { _subStartDay = value; }
        }

        public int SubStartMonth
        {
            get { return _subStartMonth; }
            set { _subStartMonth = value; }
        }

        public int cutOffDay
        {
            get { return _cutOffDay; }
            set { _cutOffDay = value; }
        }

        public int CutOffMonth
        {
            get { return _cutOffMonth; }
            set { _cutOffMonth = value; }
        }

        /// <summary>
        /// Stored as an int code; among the members here, only ToString reads it.
        /// </summary>
        public int collectionInterface
        {
            get { return _collectionInterface; }
            set { _collectionInterface = value; }
        }

        /// <summary>
        /// Serialized to XML, unlike the other product lists below. As a reference field, copies of
        /// the struct share the same list.
        /// </summary>
        public List<SubscriptionProductResult> lstMrmSubProducts
        {
            get { return _lstMrmSubProducts; }
            set { _lstMrmSubProducts = value; }
        }

        /// <summary>
        /// Skipped by XmlSerializer, so a deserialized instance has no discount even if one was
        /// attached before serializing.
        /// </summary>
        [XmlIgnore]
        public SubscriptionTypesDiscount Discount
        {
            get { return _discount; }
            set { _discount = value; }
        }

        public DateTime SelectedEndDate
        {
            get { return _selectedEndDate; }
            set { _selectedEndDate = value; }
        }

        /// <summary>
        /// Stored as given. DiscountedFinalPrice is a separate field and is not derived from this
        /// value or from Discount.
        /// </summary>
        public decimal FinalPrice
        {
            get { return _finalPrice; }
            set { _finalPrice = value; }
        }

        public int SalesInvoiceId
        {
            get { return _salesInvoiceId; }
            set { _salesInvoiceId = value; }
        }

        public int MaximumUsage
        {
            get { return _maximumUsage; }
            set { _maximumUsage = value; }
        }

        public bool ApplyToLinks
        {
            get { return _applyToLinks; }
            set { _applyToLinks = value; }
        }

        public bool AllowDuplicateSubscriptions
        {
            get { return _allowDuplicateSubscriptions; }
            set { _allowDuplicateSubscriptions = value; }
        }

        public string SiteIds
        {
            get { return _siteIds; }
            set { _siteIds = value; }
        }

        public string WebComments
        {
            get { return _webComments; }
            set { _webComments = value; }
        }

        public string SecondLanguageWebComments
        {
            get { return _secondLanguageWebComments; }
            set { _secondLanguageWebComments = value; }
        }

        public string WebPromotion
        {
            get { return _webPromotion; }
            set { _webPromotion = value; }
        }

        public string SecondLanguageWebPromotion
        {
            get { return _secondLanguageWebPromotion; }
            set { _secondLanguageWebPromotion = value; }
        }

        public string SubscriptionPriceLevel
        {
            get { return _subscriptionPriceLevel; }
            set { _subscriptionPriceLevel = value; }
        }

        public string SubscriptionStatus
        {
            get { return _subscriptionStatus; }
            set { _subscriptionStatus = value; }
        }

        /// <summary>
        /// Serialized to XML, but the LookAheadPeriodNotSet flag below is not. After a round trip,
        /// a period of 0 can no longer be told apart from one that was never set.
        /// </summary>
        public int LookAheadPeriod
        {
            get { return _lookAheadPeriod; }
            set { _lookAheadPeriod = value; }
        }

        /// <summary>
        /// XmlIgnore means this flag reads false after deserialization, whatever it held before.
        /// </summary>
        [XmlIgnore]
        public bool LookAheadPeriodNotSet
        {
            get { return _lookAheadPeriodNotSet; }
            set { _lookAheadPeriodNotSet = value; }
        }

        /// <summary>
        /// Converted to the SubStartupType enum in GetEarliestEndDate by parsing the integer's
        /// string form.
        /// </summary>
        public int SubStartupType
        {
            get { return _subStartupType; }
            set { _subStartupType = value; }
        }

        /// <summary>
        /// The count of units handed to getEarliestEndDate, paired with UnitType, which becomes a
        /// SubUnitType.
        /// </summary>
        public int Units
        {
            get { return _units; }
            set { _units = value; }
        }

        /// <summary>
        /// Enum.Parse accepts a numeric string, so an integer with no named SubUnitType member
        /// still converts to that numeric value rather than failing.
        /// </summary>
        public int UnitType
        {
            get { return _unitType; }
            set { _unitType = value; }
        }

        public decimal OneOffFee
        {
            get { return _oneOffFee; }
            set { _oneOffFee = value; }
        }

        [XmlIgnore]
        public bool PreventConcurrency
        {
            get { return _preventConcurrency; }
            set { _preventConcurrency = value; }
        }

        [XmlIgnore]
        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        [XmlIgnore]
        public SubscriptionProducts SubscriptionProducts
        {
            get { return _subscriptionProducts; }
            set { _subscriptionProducts = value; }
        }

        /// <summary>
        /// Using this property raises a compiler warning. It is a separate field from
        /// ChargeOneOffFeeOn, so setting one leaves the other unchanged.
        /// </summary>
        [Obsolete("IsNotChargedUpFront has been deprecated, please use ChargeOneOffFeeOn instead")]
        [XmlIgnore]
        public bool IsNotChargedUpFront
        {
            get
            {
                return _isNotChargedUpFront;
            }
            set { _isNotChargedUpFront = value; }
        }

        [XmlIgnore]
        public DateTime? EarliestRenewalDate
        {
            get { return _earliestRenewalDate; }
            set { _earliestRenewalDate = value; }
        }

        [XmlIgnore]
        public DateTime? NextDebitDate
        {
            get { return _nextDebitDate; }
            set { _nextDebitDate = value; }
        }

        /// <summary>
        /// A plain stored value; nothing here applies Discount or IsRegularDiscountApplied to
        /// produce it.
        /// </summary>
        [XmlIgnore]
        public decimal DiscountedFinalPrice
        {
            get { return _discountedFinalPrice; }
            set
            {
                _discountedFinalPrice = value;
            }
        }

        [XmlIgnore]
        public bool IsPerpetual
        {
            get { return _isPerpetual; }
            set { _isPerpetual = value; }
        }

        [XmlIgnore]
        public bool HasPromotion
        {
            get { return _hasPromotion; }
            set { _hasPromotion = value; }
        }

        [XmlIgnore]
        public bool IsRegularDiscountApplied
        {
            get { return _isRegularDiscountApplied; }
            set { _isRegularDiscountApplied = value; }
        }

        [XmlIgnore]
        public bool HasRestrictions
        {
            get { return _hasRestrictions; }
            set { _hasRestrictions = value; }
        }

        [XmlIgnore]
        public bool HasOutstandingPayments
        {
            get { return _hasOutstandingPayments; }
            set { _hasOutstandingPayments = value; }
        }

        /// <summary>
        /// The array is shared between copies of the struct and is dropped by XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public string[] RestrictedSubGroupIds
        {
            get { return _restrictedSubGroupIds; }
            set { _restrictedSubGroupIds = value; }
        }

        [XmlIgnore]
        public string RestrictedSubTypeId
        {
            get { return _restrictedSubTypeId; }
            set { _restrictedSubTypeId = value; }
        }

        [XmlIgnore]
        public int? MinimumAge
        {
            get { return _minimumAge; }
            set { _minimumAge = value; }
        }

        [XmlIgnore]
        public int? MaximumAge
        {
            get { return _maximumAge; }
            set { _maximumAge = value; }
        }

        [XmlIgnore]
        public int ConcessionType
        {
            get { return _concessionType; }
            set { _concessionType = value; }
        }

        [XmlIgnore]
        public string ConcessionMessage
        {
            get { return _concessionMessage; }
            set { _concessionMessage = value; }
        }

        [XmlIgnore]
        public string SecondLanguageConcessionMessage
        {
            get { return _secondLanguageConcessionMessage; }
            set { _secondLanguageConcessionMessage = value; }
        }

        /// <summary>
        /// The colour strings are stored as given; nothing in this struct parses or checks their
        /// format.
        /// </summary>
        [XmlIgnore]
        public string BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }

        [XmlIgnore]
        public string ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        /// <summary>
        /// A count and a unit-type code stored as separate ints; no member of this struct combines
        /// them into a period.
        /// </summary>
        [XmlIgnore]
        public int CancellationNoticeUnits
        {
            get { return _cancellationNoticeUnits; }
            set { _cancellationNoticeUnits = value; }
        }

        [XmlIgnore]
        public int CancellationNoticeUnitType
        {
            get { return _cancellationNoticeUnitType; }
            set { _cancellationNoticeUnitType = value; }
        }

        [XmlIgnore]
        public bool AutoProRataRefund
        {
            get { return _autoProRataRefund; }
            set { _autoProRataRefund = value; }
        }

        /// <summary>
        /// Subtracts startupFee from the given price, the same rule the proRataPrice getter
        /// applies. A price of 150 with a startup fee of 25 gives 125. The result is not clamped,
        /// so a fee larger than the price yields a negative amount.
        /// </summary>
        public decimal GetDurationFee(decimal price)
        {
            decimal result = price - startupFee;
            return result;
        }

        /// <summary>
        /// The parameter selectedDate hides the field of the same name, so the argument is passed
        /// and SelectedDate is ignored. UnitType, SubStartupType and durationType are turned into
        /// enums by parsing their decimal strings, and the arguments are passed positionally in the
        /// order getEarliestEndDate declares them, so reordering them here would silently swap
        /// values of the same type. A null iSubscriptions fails when the method is called on it.
        /// </summary>
        public DateTime GetEarliestEndDate(DateTime selectedDate, ISubscriptions iSubscriptions)
        {
            return iSubscriptions.getEarliestEndDate(
                this.Units,
                this.duration,
                (SubUnitType)Enum.Parse(typeof(SubUnitType), this.UnitType.ToString()),
                (SubStartupType)Enum.Parse(typeof(SubStartupType), this.SubStartupType.ToString()),
                (DurationType)Enum.Parse(typeof(DurationType), this.durationType.ToString()),
                this.subStartDay,
                this.cutOffDay,
                selectedDate,
                this.SubStartMonth,
                this.CutOffMonth
                );
        }

        /// <summary>
        /// Builds a new Subscription for each call and uses it as the ISubscriptions
        /// implementation, then delegates to the overload above with the same date.
        /// </summary>
        public DateTime GetEarliestEndDate(DateTime selectedDate)
        {
            return this.GetEarliestEndDate(selectedDate, new Subscription());
        }

        /// <summary>
        /// Writes one "name:value" line for a fixed subset of fields. Null strings print as nothing
        /// after the colon, and dates use the current culture's format. proRataPrice goes through
        /// its getter, so the logged value already has startupFee taken off.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // If anything in the block throws, the lines already appended are kept and the
            // exception message is added, so the method returns text instead of propagating the
            // error.
            try
            {
                sb.AppendLine("SelectedDate:" + this.SelectedDate.ToString());
                sb.AppendLine("SubId:" + this.SubId);
                sb.AppendLine("SubDescription:" + this.SubDescription);
                sb.AppendLine("subPrice:" + this.subPrice);
                sb.AppendLine("paymentMethodID:" + this.paymentMethodID);
                sb.AppendLine("autoRenew:" + this.autoRenew);
                sb.AppendLine("duration:" + this.duration);
                sb.AppendLine("durationType:" + this.durationType);
                sb.AppendLine("proRata:" + this.proRata);
                sb.AppendLine("proRataPrice:" + this.proRataPrice);
                sb.AppendLine("subStartDay:" + this.subStartDay);
                sb.AppendLine("cutOffDay:" + this.cutOffDay);
                sb.AppendLine("collectionInterface:" + this.collectionInterface);
                sb.AppendLine("SelectedEndDate:" + this.SelectedEndDate);
                sb.AppendLine("FinalPrice:" + this.FinalPrice);
                sb.AppendLine("SalesInvoiceId:" + this.SalesInvoiceId.ToString());
            }
            catch (Exception ex)
            {
                sb.AppendLine("Unable to create definition for mrmSubDetails" + ex.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The property name differs from its field, _upFrontCharged. It is XmlIgnore like the
        /// charge-timing members that follow.
        /// </summary>
        [XmlIgnore]
        public bool IsUpfrontCharged
        {
            get { return _upFrontCharged; }
            set { _upFrontCharged = value; }
        }

        /// <summary>
        /// Both product lists are XmlIgnore and start out null; callers must assign a list before
        /// adding to it.
        /// </summary>
        [XmlIgnore]
        public List<SubscriptionProductResult> UpFrontStartupProduct
        {
            get { return _upFrontStartupProduct; }
            set { _upFrontStartupProduct = value; }
        }
        [XmlIgnore]
        public List<SubscriptionProductResult> ChargedOnFirstDDProduct
        {
            get { return _chargedOnFirstDDProduct; }
            set { _chargedOnFirstDDProduct = value; }
        }
        [XmlIgnore]
        public string[] SubscriptionTypeGroups
        {
            get { return _subscriptionTypeGroups; }
            set { _subscriptionTypeGroups = value; }
        }

        /// <summary>
        /// Together with ChargeProRataOn, this records when an extra is charged, using the
        /// ChargeSubscriptionExtrasOn enum. Neither is linked to the deprecated IsNotChargedUpFront
        /// flag.
        /// </summary>
        [XmlIgnore]
        public ChargeSubscriptionExtrasOn ChargeOneOffFeeOn
        {
            get { return _chargeOneOffFeeOn; }
            set { _chargeOneOffFeeOn = value; }
        }

        [XmlIgnore]
        public ChargeSubscriptionExtrasOn ChargeProRataOn
        {
            get { return _chargeProRataOn; }
            set { _chargeProRataOn = value; }
        }
        [XmlIgnore]
        public string paymentMethodDesc
        {
            get
            {
                return _paymentMethodDesc;
            }
            set
            {
                _paymentMethodDesc = value;
            }
        }

        /// <summary>
        /// Nullable, so null means no instalment due day is set. A zero value is kept distinct from
        /// that.
        /// </summary>
        [XmlIgnore]
        public int? InstalmentDueDay
        {
            get { return _instalmentDueDay; }
            set { _instalmentDueDay = value; }
        }
        [XmlIgnore]
        public int SubscriptionRef
        {
            get { return _subscriptionRef; }
            set { _subscriptionRef = value; }
        }
        /// <summary>
        /// A stored flag only; nothing in this struct compares charges with the duration to set it.
        /// </summary>
        [XmlIgnore]
        public bool ChargingMoreThanDuration
        {
            get { return _chargingMoreThanDuration; }
            set { _chargingMoreThanDuration = value; }
        }
    }
}
