/*
 * Carries the result of checking one entry point for one member over a date range: the overall
 * response, the infringement types that were triggered, and the range that was requested.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Buisness.EntryPoint
{
    public class EntryPointResponseWithDate
    {
        public string EntryPointId { get; set; }
        public int? MemberId { get; set; }

        public List<EntrypointInfringementResponseType> EntrypointInfringementResponseTypes { get; set; }

        public EntrypointResponse EntrypointResponse { get; set; }

        public DateTime FromDateTime { get; set; }
        public DateTime ToDateTime { get; set; }
    }
}
