namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// The collection interface behind a payment method, numbered as a subscription's
    /// collectionInterface (Constants.Subscriptions.CollectionInterfaceInd).
    /// </summary>
    public enum PaymentMethodInternalType
    {
        /// <summary>
        /// Collected by direct debit.
        /// </summary>
        PaymentOrder = 1
    }
}
