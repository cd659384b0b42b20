/*
 * Request for a booking sheet: resource IDs, resource group IDs, a date range, and which of four
 * display types to build.
 */
using MeldaRen.Core.Transport.QueryObjects.Base;
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class BookingSheetRequest
    {
        public string[] ResourceIds { get; set; }
        public string[] ResourceGroupIds { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public DisplayTypes DisplayType { get; set; }

        public enum DisplayTypes { SummaryMergedSlots, Summary, PublicDetail, PrivateDetail };
    }
}
