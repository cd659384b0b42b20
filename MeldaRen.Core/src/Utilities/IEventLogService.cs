using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Utilities
{
    /// <summary>
    /// Event Logging Interface
    /// </summary>
    public interface IEventLogService
    {
        /// <summary>
        /// Method to perform calls to the event log service
        /// </summary>
        /// <param name="siteID">Site ID the event took place</param>
        /// <param name="eventID">The Event ID</param>
        /// <param name="userID">The User id who performed the event</param>
        /// <param name="pcID">PC ID the event where perfomed by</param>
        /// <param name="memberID">The members/users id the event was performedd on</param>
        /// <param name="bookingID">The Booking ID if the member made an activity booking</param>
        /// <param name="details">xml details of any given event </param>
        bool WriteEventLog(string siteID, int eventID, string userID, int pcID, long memberID, long bookingID, string details);

        /// <summary>
        /// Also records a field change on tableName.fieldName, going from fieldFrom to fieldTo.
        /// </summary>
        bool WriteEventLog(string siteID, int eventID, string userID, int pcID, long memberID, long bookingID, string details, string tableName, string fieldName, string fieldFrom, string fieldTo);

        /// <summary>
        /// This overload takes a request object and returns a response object instead of a bool.
        /// </summary>
        WriteEventLogResponse WriteEventLogDetails(WriteEventLogRequest logDetails);
    }
}
