/*
 * Converts a member segment to and from a plain object array.
 */
namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    public interface IMemberSegment
    {
        void Populate(object[] values);

        object[] ToArray();
    }
}
