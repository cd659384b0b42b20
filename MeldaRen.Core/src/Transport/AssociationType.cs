/*
 * NotSet is 0, so a default-initialized field of this type reads as NotSet.
 */
namespace MeldaRen.Core.Transport
{
    public enum AssociationType
    {
        NotSet = 0,
        FreezeContact = 1,
        MembershipChange = 2
    }
}
