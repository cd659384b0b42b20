using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// This is the class-level counterpart of StatusDetailsRequest. It carries its own anonymous
    /// and override flags, so it does not depend on the slot request types.
    /// </summary>
    public class ClassStatusRequest
    {
        public IActivityDetails Activity { get; set; }
        public Member MemberDetails { get; set; }
        /// <summary>
        /// must have it if we may have to consider a default product called unknown whose subscription type is unknown
        /// so only if the parent has the member subscrption of the class maybe it applied and then the kids are given default products and may not be able to book then
        /// </summary>
        public bool IsFree { get; set; }
        /// <summary>
        /// used in case we already query to priced products from outside of the system
        /// </summary>
        public IEnumerable<Product> PricedProducts { get; set; }

        //when some one is not authenticated they are an anonymous user that is not a member and then we cannot check subscriptions for these users so we set the memberuser as null and pass
        // a flag saying we are in anonomous mode to no check subscriptions
        bool _isAnonymousMode = false;
        /// <summary>
        /// Starts false. When true, MemberDetails is expected to be null and subscription checks
        /// are skipped, so setting this without clearing the member mixes two modes.
        /// </summary>
        public bool IsAnonymousMode
        {
            get
            {
                return _isAnonymousMode;
            }
            set
            {
                _isAnonymousMode = value;
            }
        }
        private bool _overrideSubscriptionRestriction = false;
        /// <summary>
        /// Defaults to false, so subscription restrictions apply unless a caller turns them off
        /// explicitly.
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
