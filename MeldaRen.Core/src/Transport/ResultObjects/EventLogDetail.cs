/*
 * One row of an event log: when and by whom an event happened, at which PC and site, and which
 * table and field changed from what value to what.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class EventLogDetail
    {
        public int ZIdentity { get; set; }
        public DateTime EventDateTime { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Nullable, so an event may have no PC.
        /// </summary>
        public int? PcId { get; set; }
        public string SiteDescription { get; set; }
        public int EventId { get; set; }
        public string SystemTextDescription { get; set; }
        public string SystemTextAdditionsDescription { get; set; }
        public string TableName { get; set; }
        public string Detail { get; set; }
        public string FieldName { get; set; }
        public string FieldFrom { get; set; }
        public string FieldTo { get; set; }
        public string DetailDescription { get; set; }
    }
}
