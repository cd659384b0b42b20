using System.Collections.Generic;
using MeldaRen.Core.Buisness;
using System.Data;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// The same request can carry the activity, member, products, calendar and booked slots. This
    /// lets one lookup be reused across several status calculations instead of fetching each part
    /// again.
    /// </summary>
    public class StatusDetailsRequest
    {
        public IActivityDetails Activity { get; set; }
        /// <summary>
        /// we need this for class work orders for these we should not alter the prices for the subscriptions say students
        /// we also return this for two reasons 
        ///                    incase we get the products based on say a date and we need to use the same output in a different method
        ///                    in a CompositeProductResourceStatus we do not need to get the products again
        ///  dont use this to get a price for front end places like booking for someone
        /// </summary>
        public List<MeldaRen.Core.Buisness.Product> FullyPopulatedProducts { get; set; }
        public DataSet ResourceSet { get; set; }
        public Member MemberDetails { get; set; }
        public MeldaRen.Core.Buisness.Calendar Calendar { get; set; }
        public bool IsInfringe { get; set; }
        /// <summary>
        /// This pool is carried alongside FullyPopulatedProducts, so a later step can reuse already
        /// built products rather than rebuild them.
        /// </summary>
        public MeldaRen.Core.Buisness.ProductObjectPool ProductObjectPool { get; set; }
        public bool IsFree { get; set; }
        //if there are more than 1 product for the resource we need a way to tell the system to consider either one product or all products as one single product
        //for example a pitch is a resource and products could actually be half pitch or full pitch to get the price for the resource we need to sum up all
        //the products else when we need to get say an outcome we need to use the half or full pitch as the work orders will be different
        public bool ConsiderAllProductsFromResourceGroup { get; set; }

        public ProductType ResourceProductType { get; set; }
        public ApplicationFacingType ApplicationFacingType { get; set; }

        /// <summary>
        /// The booked slots are passed in as a DataTable rather than queried here. Callers must
        /// fill it for the same resource and calendar they ask about, or availability will be
        /// worked out against the wrong bookings.
        /// </summary>
        public DataTable BookedSlots { get; set; }
        /// <summary>
        /// this is used when we need to limit the bookings to number off timas to only 1 or to 2 etc.
        /// for example when parents are making a booking the density is one they can only make one booking at a time
        /// as tennis uses just one time slot but tehnically takes 2 we need a fllag here
        /// </summary>
        public int? DensityLimit { get; set; }
     
        private bool _overrideSubscriptionRestriction = false;
        /// <summary>
        /// Defaults to false, so subscription restrictions are considered unless a caller opts out,
        /// as with the slot request. The booking screen, for example, may need to show prices for a
        /// facility the subscription blocks.
        /// </summary>
        public bool OverrideSubscriptionRestriction
        {
            get
            {
                return _overrideSubscriptionRestriction;
            }
            set
            {
                _overrideSubscriptionRestriction = value;
            }
        }
    }
}
