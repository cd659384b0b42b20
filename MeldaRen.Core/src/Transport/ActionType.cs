/*
 * Explicit values 0 to 3 fix each action kind's number regardless of member order.
 */
namespace MeldaRen.Core.Transport
{
    public enum ActionType
    {
        PriceLevel = 0,
        Status = 1,
        Site = 2,
        MembershipChange = 3
    }
}
