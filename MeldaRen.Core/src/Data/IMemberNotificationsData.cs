/*
 * Declares fetching a member's notifications, with partyBookingIndicator defaulting to 0. It also
 * declares removing a message, which passes the message's prior type back through an out
 * parameter.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    public interface IMemberNotificationsData : IBaseDataObject
    {
        MemberNotificationDetails GetMemberNotifications(int memberId, int partyBookingIndicator = 0);
        bool RemoveMemberMessage(int correspondenceId, bool deletePermanently, out int oldType);
    }
}
