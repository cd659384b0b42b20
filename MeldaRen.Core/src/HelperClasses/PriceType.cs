namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Price Type
    /// </summary>
    public enum PriceType
    {
        /// <summary>
        /// Price is not set, Fall back
        /// </summary>
        NotSet=0,
        /// <summary>
        /// Values are explicit because they are stored; existing numbers must not be changed.
        /// </summary>
        Normal=1,
        OverridenPrice=2,
        /// <summary>
        /// Price is changed in the Basket because member does not have enought loyalty points
        /// </summary>
        InfringedPrice=3,
        /// <summary>
        /// Used for a price that can be paid by a usage subscription, while PaidByUsageSub marks
        /// one that already was.
        /// </summary>
        PayableByUsageSubscription=4,
        PaidByUsageSub = 5
    }
}
