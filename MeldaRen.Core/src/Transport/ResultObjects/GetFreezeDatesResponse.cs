/*
 * Returns possible freeze start dates plus a success flag, on top of the shared base response.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class GetFreezeDatesResponse : BaseResponseObject
    {
        public List<DateTime> StartDates { get; set; }

        public bool IsSuccess { get; set; }
    }
}
