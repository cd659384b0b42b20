/*
 * Carries per-period pricing inputs for a prorated price calculation. Each entry holds the period
 * price and payment, its start, end and change dates, its duration and duration type, its rounding
 * and order, and a flag for whether a refund is being calculated.
 */
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants.Subscriptions;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class CalculateProratedPriceRequest
    {
      public List<PeriodPriceDetails> PeriodPriceDetails { get; set; }
    }

    public class PeriodPriceDetails
    {
        public int Order { get; set; }
        public decimal PeriodPrice { get; set; }
        public RoundDirection Rounding { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime ChangeDate { get; set; }
        public int Duration { get; set; }
        public DurationType DurationType { get; set; }
        public bool IsRefundCalculation { get; set; }
        public decimal PeriodPayment { get; set; }
    }
}
