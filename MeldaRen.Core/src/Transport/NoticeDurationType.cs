namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// This is from LoyaltyLink.NoticeDurationType column
    /// ValueTyp would be the actual number of days or months for notice
    /// </summary>
    public enum NoticeDurationType : int
    {
        /// <summary>
        /// Day is 1 and Month is 4, and the values in between are unused. -1 means not set.
        /// </summary>
        NotSet = -1,
        Day = 1,
        Month = 4,
        NONE = NotSet
    }
}
