/*
 * Pairs a from/to date range with an EntrypointResponse value and holds no logic of its own.
 */
using MeldaRen.Core.Constants;
using System;

namespace MeldaRen.Core.HelperClasses
{
    public class EntryPointAvailabilityDateRange
    {
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }

        public EntrypointResponse EntrypointResponse { get; set; }
    }
}
