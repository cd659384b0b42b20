/*
 * InitialPayment is 0, the default for this type; FirstDD is 1.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public enum ChargeSubscriptionExtrasOn
    { 
        InitialPayment = 0,
        FirstDD = 1
    }
}
