using System.Linq;

namespace MeldaRen.Core.Constants.Booking
{
    /// <summary>
    /// Implicit values from BeforeStartTime (0) to BeforeEndTime (2), so BeforeStartTime is the
    /// default.
    /// </summary>
    public enum CutOffType
    {
        /// <summary>
        /// A non-offset cut off value
        /// </summary>
        BeforeStartTime,

        /// <summary>
        /// A +ve offset cut off value
        /// </summary>
        AfterStartTime,

        /// <summary>
        /// Measured from the end time
        /// </summary>
        BeforeEndTime
    }
}
