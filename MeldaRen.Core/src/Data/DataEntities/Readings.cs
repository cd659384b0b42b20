/*
 * Holds the header of one reading: when and where it ran, who ran it and for whom, its type, and
 * flags for final and blind runs.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class Readings
    {
        public int ReadingId { get; set; }

        public DateTime RunDate { get; set; }

        public string UserId { get; set; }

        public string SiteId { get; set; }

        public EnumReadingType ReadingType { get; set; }

        public string Reference { get; set; }

        public int? PCID { get; set; }

        public string ForUserId { get; set; }

        /// <summary>
        /// ForPCID, like PCID, is int?, so it stays null when not set.
        /// </summary>
        public int? ForPCID { get; set; }

        public bool? IsFinal { get; set; }

        public string TerminalName { get; set; }

        public string Details { get; set; }

        public bool IsBlind { get; set; }

        public int DisplayID { get; set; }
    }
}
