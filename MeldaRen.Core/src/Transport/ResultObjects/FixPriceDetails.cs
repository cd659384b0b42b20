/*
 * Holds a fixed price, the date it lasts until or a perpetual flag, and the reason for it.
 */
using System;



namespace MeldaRen.Core.Transport.ResultObjects
{
    public class FixPriceDetails
    {
        public decimal FixPrice { get; set; }

        /// <summary>
        /// Null when no end date is set.
        /// </summary>
        public DateTime? FixPriceUntil { get; set; }
        
        public bool FixIsPerpetual { get; set; }

        public string Reason { get; set; }
    }
}
