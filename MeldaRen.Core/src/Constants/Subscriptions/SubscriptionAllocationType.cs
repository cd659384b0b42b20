namespace MeldaRen.Core.Constants.Subscriptions
{
    /// <summary>
    /// AllocationTypeInd of a subscription product line: 0 for the pro rata line of the current
    /// period, 1 for the regular (renewal) line.
    /// </summary>
    public enum SubscriptionAllocationType : short
    {
        Prorata = 0,
        Renewal = 1
    }
}
