/*
 * Reports an entry point with its description and its last contact time, which may be null.
 */
using System;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class AccessControlHeartbeat
    {
        public string EntryPointId { get; set; }
        public string Description { get; set; }
        public DateTime? LastContactDate { get; set; }
    }
}
