/*
 * Reads a member's notifications and removes them or marks them read, writing an event-log entry
 * for each change. The data object is created lazily by GetMemberNotificationsData and cached: an
 * injected one is used as is, otherwise the connection settings decide which MemberNotifications
 * constructor runs. RemoveMemberNotification changes the data first and logs second. GetEventLog
 * reuses the cached data object only when it is a MemberNotifications, and it is called after that
 * object exists.
 */
using System;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    public class MemberNotification : BaseBusinessObject, IMemberNotification
    {
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        private IMemberNotificationsData _memberNotificationsData;

        public string DbName
        {
            get { return _dbName; }
        }
        public string ServerName
        {
            get { return _serverName; }
        }

        /// <summary>
        /// _serverName stays null here, so the parameterless data constructor is used later.
        /// </summary>
        public MemberNotification()
        {
        }

        public MemberNotification(IMemberNotificationsData memberNotificationsData)
        {
            _memberNotificationsData = memberNotificationsData;
        }

        public MemberNotification(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Populates a MemberNotification instance with message data for a current member
        /// </summary>
        /// <param name="memberId">The unique id of the member</param>
        /// <param name="partyBookingIndicator">0 - Party, 1 - Booking</param>
        /// <returns>The notification details for the member</returns>
        public MemberNotificationDetails GetMemberNotifications(Int32 memberId, String entryPointId, Int32 partyBookingIndicator = 0)
        {
            // Uses the cached data object, creating it on the first call.
            IMemberNotificationsData memberNotificationsData = GetMemberNotificationsData();
            return memberNotificationsData.GetMemberNotifications(memberId,  partyBookingIndicator);
        }

        internal IMemberNotificationsData GetMemberNotificationsData()
        {
            if (_memberNotificationsData == null)
            {
                // Only _serverName is checked; the other settings are passed on as given, even if
                // null.
                if (_serverName == null)
                    _memberNotificationsData = new MemberNotifications();
                else
                    _memberNotificationsData = new MemberNotifications(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return _memberNotificationsData;
        }

        /// <summary>
        /// To mark a member notice as read and leave it carry on with it's life time, or to delete it
        /// </summary>
        /// <param name="deletePermanently">False to mark as read</param>
        public bool RemoveMemberNotification(int correspondenceid, bool deletePermanently, int memberId, string siteIdForLogging, string userId, int pcIdForLogging)
        {
            int correspondenceType;
            IMemberNotificationsData memberNotificationsData = GetMemberNotificationsData();
            // correspondenceType comes back from the data call and is logged below as the old
            // value when marking read.
            bool success = memberNotificationsData.RemoveMemberMessage(correspondenceid, deletePermanently, out correspondenceType);

            // A failed removal throws instead of returning false, so false from this method means
            // the data changed but the event-log write failed.
            if (!success)
                throw new Exception("The item of correspondence may have been updated or removed.  Please close this message and the correspondence items will be refreshed");

            EventLog eventLog = GetEventLog();
            string docType = correspondenceid.ToString();
            string auxClass2 = "Correspondence";
            string oldValue = string.Empty;
            string newValue = string.Empty;
            string auxField1 = string.Empty;

            int transactionType;
            // Deleting logs only the transaction type; marking read also logs the type change from
            // the item's correspondence type to Note.
            if (deletePermanently)
            {
                transactionType = (int)Constants.EventLogTransactionType.DeleteMemberNotification;
            }
            else
            {
                transactionType = (int)Constants.EventLogTransactionType.ReadMemberNotification;
                oldValue = ((CorrespondenceType)correspondenceType).ToString();
                newValue = CorrespondenceType.Note.ToString();
                auxField1 = "Type";
            }
            if (!eventLog.WriteEventLog(siteIdForLogging, transactionType, userId, pcIdForLogging,
                memberId, 0, docType, auxClass2, auxField1, oldValue, newValue))
            {
                return false;
            }
            return success;
        }

        /// <summary>
        /// Passes the cached data object to EventLog when it is a MemberNotifications; any other
        /// IMemberNotificationsData leads to EventLog's parameterless constructor.
        /// </summary>
        private EventLog GetEventLog()
        {
            if (_memberNotificationsData is MemberNotifications)
            {
                return new EventLog(_memberNotificationsData as MemberNotifications);
            }
            else
                return new EventLog();
        }
    }
}
