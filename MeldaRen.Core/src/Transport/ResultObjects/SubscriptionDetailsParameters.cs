using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// A object for the sole purpose of encapsulating the parameters for the GetSubscriptionDetails method
    /// </summary>
    public class SubscriptionDetailsParameters
    {
        /// <summary>
        /// gets or sets the sub id.
        /// </summary>
        /// <value>
        /// The sub id.
        /// </value>
        public string SubId { get; set; }

        /// <summary>
        /// gets or sets the start date.
        /// </summary>
        /// <value>
        /// The start date.
        /// </value>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// gets or sets the price level id.
        /// </summary>
        /// <value>
        /// The price level id.
        /// </value>
        public string PriceLevelId { get; set; }

        /// <summary>
        /// gets or sets the member id.
        /// </summary>
        /// <value>
        /// The member id.
        /// </value>
        public int MemberId { get; set; }
        
        /// <summary>
        /// gets or sets a value indicating whether [use cache].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use cache]; otherwise, <c>false</c>.
        /// </value>
        public bool UseCache { get; set; }

        /// <summary>
        /// gets or sets uniqueid.
        /// </summary>
        /// <value>
        /// The unique id.
        /// </value>
        public Guid UniqueId { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether [renew requested].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [renew requested]; otherwise, <c>false</c>.
        /// </value>
        public bool RenewRequested { get; set; }

        /// <summary>
        /// gets or sets the site id.
        /// </summary>
        /// <value>
        /// The site id.
        /// </value>
        public string SiteId { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether [show sites].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show sites]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowSites { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether [use member price level].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use member price level]; otherwise, <c>false</c>.
        /// </value>
        public bool UseMemberPriceLevel { get; set; }

        /// <summary>
        /// gets or sets the app id.
        /// </summary>
        /// <value>
        /// The app id.
        /// </value>
        public string AppId { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether [no joining fee].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [no joining fee]; otherwise, <c>false</c>.
        /// </value>
        public bool NoJoiningFee { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether [no prorata fee].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [no prorata fee]; otherwise, <c>false</c>.
        /// </value>
        public bool NoProrataFee { get; set; }

        /// <summary>
        /// gets or sets the sub details.
        /// </summary>
        /// <value>
        /// The sub details.
        /// </value>
        public SubscriptionDetails SubDetails { get; set; }

        /// <summary>
        /// gets or sets the sub type id.
        /// </summary>
        /// <value>
        /// The sub type id.
        /// </value>
        public string SubTypeId { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether [roll subscription].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [roll subscription]; otherwise, <c>false</c>.
        /// </value>
        public bool RollSubscription { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [adjust start and debit date].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [adjust start and debit date]; otherwise, <c>false</c>.
        /// </value>
        public bool AdjustStartAndDebitDate { get; set; }

        /// <summary>
        /// gets or sets the Show Expired Subscription Period.
        /// </summary>
        /// <value>
        /// The show expired sub period.
        /// </value>
        public int? ShowExpiredSubscriptionPeriod { get; set; }

        /// <summary>
        /// Indicates whether subs that should be shown as ones that we have priority over.
        /// Priority subscriptions are determined by having a later creation date than the intended subscription.
        /// 1 results in subscriptions with a created date less than 31 days from the creation date of our intended subscription being shown.
        /// 2 results in subscriptions with a created date less than 180 days from the creation date of our intended subscription being shown. 
        /// </summary>
        public int ShowPrioritySubscriptions { get; set; }

        /// <summary>
        /// gets or sets a value indicating whether [charge one off fee by dd].
        /// </summary>
        /// <value>
        /// <c>true</c> if [charge one off fee by dd]; otherwise, <c>false</c>.
        /// </value>
        [Obsolete("ChargeOneOffFeeByDd has been deprecated, please use ChargeOneOffFeeOn instead")]
        public bool ChargeOneOffFeeByDd { get; set; }

        /// <summary>
        /// Sets the amount of days after expiry that a member can still renew their subscription that they are viewing in the history
        /// </summary>
        public int? GracePeriod { get; set; }

        /// <summary>
        /// Sets amount of days prior to expiry that a member can renew a subscription that they are viewing
        /// </summary>
        public int? EarliestRenewalPeriod { get; set; }
        
        /// <summary>
        /// This is used to determine if we should validate subscriptions based on types that we have, the expire on the given EFT Collection Run
        /// instead of the default static after tomorrow
        /// </summary>
        public bool? UseEFTDateModule { get; set; }

        /// <summary>
        /// We have a cached list of the dates taht EFT Collections run on, so we can determine if a collection will fall on a particular day
        /// So this given run date has to be one of those dates.
        /// </summary>
        public DateTime? CollectionRunDate { get; set; }

        /// <summary>
        /// Indicates whether this is a change of membership, so that the expiry date can be adjusted accordingly
        /// </summary>
        public bool IsChangeOfMembership { get; set; }

        /// <summary>
        /// Indicates whether this is a downgrade, so that the expiry date can be adjusted accordingly
        /// </summary>
        public bool IsDowngrade { get; set; }

		/// <summary>
		/// Defaults to InitialPayment, so the one off fee is charged on the first payment unless a
		/// caller sets another value. It replaces ChargeOneOffFeeByDd, which is marked Obsolete,
		/// and the two are not linked in this class, so setting the old flag does not change this
		/// value.
		/// </summary>
		private ChargeSubscriptionExtrasOn _chargeOneOffFeeOn = ChargeSubscriptionExtrasOn.InitialPayment;

		/// <summary>
		/// gets or sets the one off fee charge type
		/// </summary>
		public ChargeSubscriptionExtrasOn ChargeOneOffFeeOn {
            // The backing field is read and written as it stands; there is no check on the value.
            get { return _chargeOneOffFeeOn; }
            set { _chargeOneOffFeeOn = value; }
		}

		/// <summary>
		/// Also defaults to InitialPayment, so any pro rata charge is taken on the first payment
		/// unless set otherwise. It is set apart from the one off fee, so the two charges can fall
		/// on different payments. NoProrataFee is a separate flag and does not change this value.
		/// </summary>
		private ChargeSubscriptionExtrasOn _chargeProRataOn = ChargeSubscriptionExtrasOn.InitialPayment;

		/// <summary>
		/// gets or sets the pro rata charge type
		/// </summary>
		public ChargeSubscriptionExtrasOn ChargeProRataOn {
            // Plain get and set, with no check or side effect.
            get { return _chargeProRataOn; }
            set { _chargeProRataOn = value; }
		}

        /// <summary>
        /// Getes or sets a list of variable priced one offs
        /// </summary>
        public List<VariablePricedOneOffs> OneOffOverrides { get; set; }

        /// <summary>
        /// Gets or sets the additional discount.
        /// </summary>
        /// <value>
        /// The additional discount.
        /// </value>
        public SubscriptionTypesDiscount AdditionalDiscount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is subscription view or renew selected].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is subscription view or renew selected]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSubscriptionViewOrRenewSelected { get; set; }

        /// <summary>
        /// Gets or sets the subscription reference.
        /// </summary>
        /// <value>
        /// The subscription reference.
        /// </value>
        public int? SubscriptionRef { get; set; }

        /// <summary>
        /// Sales Invoice Id
        /// </summary>
        public int? SalesInvoiceId { get; set; }

        /// <summary>
        /// Discount until
        /// </summary>
        public DateTime? DiscountUntil { get; set; }

        /// <summary>
        /// Is there a discount will add discount to the product
        /// </summary>
        public bool IsDiscounted { get; set; }

        /// <summary>
        /// Is the Member on a fix price
        /// </summary>
        public bool IsFixPrice { get; set; }

        /// <summary>
        /// When will the fix price expire
        /// </summary>
        public DateTime? FixPriceUntil { get; set; }

        /// <summary>
        /// When will the users subscription end
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
