/*
 * Kinds of swipe a port handles: member, product, or both, with NotSet as 0.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public enum ComPortSwipeTypes
    {
        NotSet = 0,
        Member = 1,
        Product = 2,
        MemberProduct = 3
    }
}
