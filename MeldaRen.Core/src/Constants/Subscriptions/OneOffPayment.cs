namespace MeldaRen.Core.Constants.Subscriptions
{
    /// <summary>
    /// OneOffPaymentInd of a subscription product: 1 when it is charged once only.
    /// </summary>
    public enum OneOffPayment : short
    {
        No = 0,
        Yes = 1
    }
}
