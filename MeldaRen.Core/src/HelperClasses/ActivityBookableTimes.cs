/*
 * Data holder with no behaviour: a date, a start and end time, an availability byte, and the
 * product group and product IDs they belong to.
 */
using System;



namespace MeldaRen.Core.HelperClasses
{
    public class ActivityBookableTimes
    {
        #region Public Properties
        public DateTime DateVal { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public Byte Availability { get; set; }
        public string ProductGroupID { get; set; }
        public string ProductID { get; set; }

        #endregion
    }
}
