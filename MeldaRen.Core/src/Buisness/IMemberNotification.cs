/*
 * Declares, on top of the base data object contract, a way to fetch a member's notification
 * details for an entry point and a way to remove one correspondence record.
 */
namespace MeldaRen.Core.Buisness
{
    public interface IMemberNotification : MeldaRen.Core.Data.BaseObjects.IBaseDataObject
    {
        MeldaRen.Core.Transport.MemberNotificationDetails GetMemberNotifications(int memberId, string entryPointId, int partyBookingIndicator = 0);
        bool RemoveMemberNotification(int correspondenceid, bool deletePermanently, int memberId, string siteIdForLogging, string userId, int pcIdForLogging);
    }
}
