/*
 * Holds one bookable time slot for an activity, with its status, prices, required resource
 * products and booking counts; ActivityId reads and writes through the Activity object and creates
 * it on first set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeldaRen.Core.HelperClasses
{
    public class Slot
    {
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public SlotStatus SlotStatus { get; set; }

        public SlotDetailedStatus SlotDetailedStatus { get; set; }

        /// <summary>
        /// Returns an empty string rather than null when no Activity is attached, so ToString and
        /// callers need no null check.
        /// </summary>
        public string ActivityId 
        { 
            get
            {
                return Activity == null ? string.Empty : Activity.Id;
            }
            set
            {
                // Setting the id on a slot with no Activity creates a new ActivityProductDetails
                // to hold it; all other fields of that new object stay at their defaults.
                Activity = Activity ?? new ActivityProductDetails();
                Activity.Id = value;
            }

        }

        public List<ProductWithPrice> ResourceProductIdsRequired { get; set; }
        public decimal? Price { get; set; }

        public decimal? MinPrice { get; set; }

        public decimal? MaxPrice { get; set; }

        public ActivityProductDetails Activity { get; set; }

        public override string ToString()
        {
            // Formats as id:from-to(status)countRPs(price); the count is 0 when the resource list
            // is null, and the price is shown as currency.
            return string.Format("{0}:{1}-{2}({3}){4}RPs({5:C})", ActivityId, DateFrom, DateTo, SlotStatus, ResourceProductIdsRequired == null ? 0 : ResourceProductIdsRequired.Count, Price);
        }

        public int? DensityLimit { get; set; }

        public int? DensityBookingCount { get; set; }

        public int? ActivityBookingCount { get; set; }

        /// <summary>
        /// Gets the value of the applicable Booking Display Name
        /// </summary>
        public string BookingDisplayName { get; set; }

        /// <summary>
        /// Gets the value of the the applicable Back Colour
        /// </summary>
        public string BackColor { get; set; }
    }

    public class SlotPriceWithTimeAndPriceLevelId
    {
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public decimal? Price { get; set; }
        public string PriceLevelId { get; set; }

        public int ForwardBookingPeriod { get; set; }
    }
}
