/*
 * Accepts the member ID as a string and converts it to an int before calling MemberReference with
 * the same site, length and EFT arguments.
 */
namespace MeldaRen.Core.MemberReference
{
    public class UniqueReferenceGenerator
    {
        public string GetUniqueReferenceNumber(string memberId, string siteID, int maxLength, int eftSystemId)
        {
            MemberReference MemberReference = new MemberReference();

            // Convert.ToInt32 turns a null member ID into 0 and throws on text that is not a
            // number.
            return MemberReference.GetUniqueReferenceNumber(System.Convert.ToInt32(memberId), siteID,maxLength, eftSystemId);
        }
    }
}
