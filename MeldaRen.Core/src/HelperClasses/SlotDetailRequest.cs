using MeldaRen.Core.Buisness;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// used to get the size or duration or for a slot
    /// it will try to ensure the request has the required parameters for each specifc calc and return null if the required paramters are not there
    /// </summary>
    public class SlotDetailRequest
    {
        public IActivityDetails DetailsOfActivity { get; set; }
        public System.Data.DataTable ActivityData { get; set; }
        public Member MemberDetails { get; set; }
        /// <summary>
        /// Like IsFree, this defaults to false when the caller does not set it.
        /// </summary>
        public bool IsInfringe { get; set; }
        public bool IsFree { get; set; }
        //by default we need to consider the subcription restrictions on slots but we can also say we do not need to considerm them
        //example on the screen to make a booking after they select facility, we show them the time and the prices first and then they select the facility
        //in that scenario we need to know the prices even though we will not let them select a facility because the subcription restricts it
        private bool _overrideSubcriptionRestriction  = false;
        /// <summary>
        /// Starts false, so subscription restrictions apply unless a caller sets this to true. The
        /// backing field exists only to give that default, since an auto-property here cannot have
        /// an initializer.
        /// </summary>
        public bool OverrideSubcriptionRestriction
        {
            get
            {
                return _overrideSubcriptionRestriction;
            }
            set
            {
                _overrideSubcriptionRestriction = value;
            }
        }
    }
}
