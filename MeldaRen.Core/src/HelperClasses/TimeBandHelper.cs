using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Joins time bands whose periods overlap into single ranges.
    /// </summary>
    public static class TimeBandHelper
    {
        /// <summary>
        /// Bands with the same AllowEntry that overlap (a band starting at or before the end of
        /// the one before it) become one range from the earliest start to the latest end. Open
        /// and closed bands are never joined. The result is ordered by start time; a null or
        /// empty list gives an empty list.
        /// </summary>
        public static List<MergeTimeBand> ReconcileTimeBand(List<TimeBand> timeBands)
        {
            var result = new List<MergeTimeBand>();
            if (timeBands == null)
                return result;

            foreach (var group in timeBands.GroupBy(t => t.AllowEntry))
            {
                MergeTimeBand current = null;
                foreach (var band in group.OrderBy(t => t.DateFrom).ThenBy(t => t.DateTo))
                {
                    if (current != null && band.DateFrom <= current.EndTime)
                    {
                        if (band.DateTo > current.EndTime)
                            current.EndTime = band.DateTo;
                        continue;
                    }

                    current = new MergeTimeBand
                    {
                        StartTime = band.DateFrom,
                        EndTime = band.DateTo,
                        AllowEntry = band.AllowEntry
                    };
                    result.Add(current);
                }
            }

            return result.OrderBy(m => m.StartTime).ToList();
        }
    }
}
