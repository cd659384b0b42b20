using MeldaRen.Core.Constants;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// A bookable activity at a site: the products that must or may be bought with it, its timing
    /// and group size limits, its time bands and its per-price-level booking restrictions.
    /// </summary>
    public class ActivityProductDetails
    {
        public String Id { get; set; }

        public String SiteId { get; set; }

        public List<ProductWithPrice> MandatoryProducts { get; set; }

        /// <summary>
        /// Each inner list is one separate group of products; the outer list holds one entry per
        /// group.
        /// </summary>
        public List<List<ProductWithPrice>> ProductGroups { get; set; }

        public int Duration { get; set; }

        public int StartFrequency { get; set; }

        public int MaxBookees { get; set; }

        public int MinBookees { get; set; }

        public List<TimeBand> TimeBands { get; set; }

        /// <summary>
        /// Each restriction pairs a price level with its own forward booking period.
        /// </summary>
        public List<ActivityRestriction> ActivityRestrictions { get; set; }

        public int AdvanceBookingPeriod { get; set; }

        public int TimeDifferenceOfEast { get; set; }

        public List<String> SubTypeIds { get; set; }

        public string BackColor { get; set; }
    }

    /// <summary>
    /// One window of a time band schedule; several bands share the same TimeBandScheduleId.
    /// </summary>
    public class TimeBand
    {
        /// <summary>
        /// The Id of the time band
        /// </summary>
        public String TimeBandId { get; set; }

        /// <summary>
        /// The date and time that this time band comes into effect
        /// </summary>
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// The date and time that this time band no longer applies
        /// </summary>
        public DateTime DateTo { get; set; }
        public bool AllowEntry { get; set; }

        /// <summary>
        /// The Id of the TimeBandScedule that this time band is one of many time bands within
        /// </summary>
        public String TimeBandScheduleId { get; set; }
        public int RecordTypeInd { get; set; }
    }

    /// <summary>
    /// Flattened view of the time band in force for one product on one Date, together with the
    /// price, price level and entry flags that band gives the product.
    /// </summary>
    public class ProductWithTimeBand
    {
        /// <summary>
        /// The Id of the Product
        /// </summary>
        public String ProductId { get; set; }

        /// <summary>
        /// The Description of the Product
        /// </summary>
        public String ProductDescription { get; set; }

        /// <summary>
        /// The date which this Time Band applies to
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// The date and time that this Time Band applies from
        /// </summary>
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// The date and time that this Time Band applies to
        /// </summary>
        public DateTime DateTo { get; set; }

        /// <summary>
        /// The Id of the Time Band applying to the product on the specified Date
        /// </summary>
        public String TimeBandId { get; set; }

        /// <summary>
        /// The Id of the scheduleType being applied to the product on the specified Date
        /// </summary>
        public String TimeBandScheduleId { get; set; }
        public Boolean IsDayException { get; set; }
        public decimal Price { get; set; }
        public string PriceLevelId { get; set; }
        public bool IsPurchaseAllowed { get; set; }
        public bool IsRestrictEntry { get; set; }
        public string GroupId { get; set; }
    }

    /// <summary>
    /// Same shape as ProductWithTimeBand, but keyed by subscription type instead of product and
    /// carrying no price.
    /// </summary>
    public class SubscriptionTimeBand
    {
        /// <summary>
        /// The type of subscription
        /// </summary>
        public string SubTypeId { get; set; }

        /// <summary>
        /// The date which this Time Band applies to
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// The date and time that this Time Band applies from
        /// </summary>
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// The date and time that this Time Band applies to
        /// </summary>
        public DateTime DateTo { get; set; }

        /// <summary>
        /// The Id of the Time Band applying to the product on the specified Date
        /// </summary>
        public string TimeBandId { get; set; }

        /// <summary>
        /// The Id of the scheduleType being applied to the product on the specified Date
        /// </summary>
        public string TimeBandScheduleId { get; set; }

        /// <summary>
        /// IsDayException
        /// </summary>
        public Boolean IsDayException { get; set; }

        /// <summary>
        /// IsRestrictEntry
        /// </summary>
        public Boolean IsRestrictEntry { get; set; }
    }

    /// <summary>
    /// A subscription a member holds, with its validity window, renewal and invoice state, usage
    /// counts and the time bands it covers. The renewal and invoice members are nullable, so
    /// callers must allow for their absence.
    /// </summary>
    public class ValidSubscriptionForMember
    {
        /// <summary>
        /// The SubscriptionType ID
        /// </summary>
        public string SubscriptionType { get; set; }

        /// <summary>
        /// Identifies this particular subscription, while SubscriptionType names its type.
        /// </summary>
        public int SubscriptionRef { get; set; }

        /// <summary>
        ///  The Subscription Valid Start
        /// </summary>
        public DateTime SubValidStart { get; set; }

        /// <summary>
        /// The Subscription Valid End
        /// </summary>
        public DateTime SubValidEnd { get; set; }

        /// <summary>
        /// The Auto-Renew indicator
        /// </summary>
        public bool AutoRenew { get; set; }

        /// <summary>
        /// The CollectionInterfaceInd indicator
        /// </summary>
        public Constants.Subscriptions.CollectionInterfaceInd CollectionInterfaceInd { get; set; }

        /// <summary>
        /// The Renewal Stop date
        /// </summary>
        public DateTime? RenewalStopDate { get; set; }

        /// <summary>
        /// The StatusInd
        /// </summary>
        public SaleInvoice.StatusInd? StatusInd { get; set; }

        /// <summary>
        /// The SalesInvoiceID
        /// </summary>
        public int? SalesInvoiceID { get; set; }

        /// <summary>
        /// The SalesInvoiceDueDate
        /// </summary>
        public DateTime? SalesInvoiceDueDate { get; set; }

        /// <summary>
        /// The DurationType
        /// </summary>
        public Constants.Subscriptions.DurationType DurationType { get; set; }

        /// <summary>
        /// The Duration
        /// </summary>
        public int Duration { get; set; }

        /// <summary>
        /// The PreventConcurrencyInd
        /// </summary>
        public int PreventConcurrencyInd { get; set; }

        /// <summary>
        /// The Priority
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// SubscriptionTimeBands
        /// </summary>
        public List<SubscriptionTimeBand> SubscriptionTimeBands { get; set; }

        /// <summary>
        /// MaximumUsage
        /// </summary>
        public int MaximumUsage { get; set; }

        /// <summary>
        /// UsageRemaining
        /// </summary>
        public int UsageRemaining { get; set; }
    }

    /// <summary>
    /// Limits how far ahead an activity may be booked at a given price level.
    /// </summary>
    public class ActivityRestriction
    {
        public String ActivityID { get; set; }
        public int ForwardBookingPeriod { get; set; }
        public String PriceLevelID { get; set; }
    }
}
