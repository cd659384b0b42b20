using System;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// A span of time made by joining time bands that touch or overlap and share AllowEntry.
    /// </summary>
    public class MergeTimeBand
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool AllowEntry { get; set; }
    }
}
