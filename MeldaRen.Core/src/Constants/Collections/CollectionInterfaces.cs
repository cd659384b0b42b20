namespace MeldaRen.Core.Constants.Collections
{
    /// <summary>
    /// Collection interface numbers as stored on a subscription (see
    /// Subscriptions.CollectionInterfaceInd, whose EFT is the same 9).
    /// </summary>
    public enum CollectionInterfaces
    {
        /// <summary>
        /// Collected through the electronic funds transfer (DCC) run.
        /// </summary>
        CollectionDCC = 9
    }
}
