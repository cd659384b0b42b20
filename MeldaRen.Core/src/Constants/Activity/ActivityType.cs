namespace MeldaRen.Core.Constants.Activity
{
    /// <summary>
    /// Unspecified is -1 so it never collides with a real type; Activities is 0.
    /// </summary>
    public enum ActivityType : int
    {
        Unspecified = -1,
        Activities = 0,
        Classes = 1,
        Courses = 2,
        /// <summary>
        /// Sale lines give every reservation booking (class or course) activity type 1.
        /// </summary>
        Booking = 1
    }
}
