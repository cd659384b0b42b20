/*
 * Same shape as the start dates response, but lists possible freeze end dates.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class GetFreezeEndDatesResponse : BaseResponseObject
    {
        public List<DateTime> EndDates { get; set; }

        public bool IsSuccess { get; set; }
    }
}
