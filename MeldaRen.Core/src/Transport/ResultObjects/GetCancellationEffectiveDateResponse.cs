/*
 * Returns the dates a cancellation may take effect, the earliest end date if any, the notice
 * period, and a success flag with a status code from the date calculator.
 */
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Transport.ResultObjects.Base;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class GetCancellationEffectiveDateResponse : BaseResponseObject
    {
        public List<DateTime> CancellationEffectiveDateList { get; set; }
        public DateTime? EarliestEndDate { get; set; }
        public NoticePeriod CancellationNoticePeriod { get; set; }
        public bool IsSuccess { get; set; }
        public CancellationDateCalculatorStatusCode StatusCode { get; set; }
    }
}
