/*
 * Maps one row of the EventLog table, keyed on ID, that saves itself through an
 * EventMessageManager created with its own ConnectionString. The constructor stamps EventDateTime
 * with the current UTC time, so callers only overwrite it when needed. ConnectionString and
 * ApplicationName are marked Ignore, so PetaPoco leaves them out of the column mapping.
 */
using System;
using Meldaren.Common.Logging.Interfaces;
using PetaPoco;

namespace Meldaren.Common.Logging.Event
{
    [TableName("EventLog")]
    [PrimaryKey("ID")]
    public class EventMessage : IMessage
    {
        public EventMessage()
        {
            EventDateTime = DateTime.UtcNow;
        }

        public long Id { get; set; }
        public int EventTypeId { get; set; }
        public int ApplicationId { get; set; }
        public string Message { get; set; }
        public string Detail { get; set; }
        public DateTime EventDateTime { get; set; }
        public string UserName { get; set; }
        public string IPAddress { get; set; }
        public string PCID { get; set; }

        [Ignore]
        public string ConnectionString { get; set; }

        [Ignore]
        public string ApplicationName { get; set; }

        public void LogMessage()
        {
            var eventMessageManager = new EventMessageManager(ConnectionString);
            eventMessageManager.SaveEventMessage(this);
        }

        /// <summary>
        /// Writes type id, IP address, PC id, user name and detail one per line; Message, the ids
        /// and the event time are not included.
        /// </summary>
        public string MessageToString()
        {
            var result = new System.Text.StringBuilder();
            result.AppendLine("Event type ID : " + EventTypeId);
            result.AppendLine("IP Address : " + IPAddress);
            result.AppendLine("PC ID : " + PCID);
            result.AppendLine("UserName : " + UserName);
            result.AppendLine("Details : " + Detail);

            return result.ToString();
        }
    }
}
