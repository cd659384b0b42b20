/*
 * Holds a product's time-band exceptions loaded for whole days, with a test for whether a time
 * span clashes with any of them.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Transport
{
    public class ProductExceptions : List<ProductTimeBandExceptions>
    {
         public ProductExceptions()
        {
            
        }
        public ProductExceptions(string productID, DateTime selectedDate)
            : this(productID, selectedDate.Date, selectedDate.Date)
        {
           
        }

        public ProductExceptions(string productID, DateTime startDate, DateTime endDate)
        {
            Clear();
            // The range covers whole days: from midnight on startDate through 23:59:59 on endDate.
            // For example, an endDate of 10:30 on the 5th still reaches 23:59:59 on the 5th.
            foreach (var pte in new Products().GetProductTimebandExceptions(productID, startDate.Date, endDate.Date.AddDays(1).AddSeconds(-1)))
            {
                Add(pte);
            }
        }

        public bool IsTimeRestricted(DateTime startTime, DateTime endTime)
        {
            // True when any loaded exception overlaps the span; an empty list is never restricted.
            return Exists(pte => Range.Overlap(new Range<DateTime>(startTime, endTime), new Range<DateTime>(pte.StartDateTime, pte.EndDateTime)));
        }
    }
}
