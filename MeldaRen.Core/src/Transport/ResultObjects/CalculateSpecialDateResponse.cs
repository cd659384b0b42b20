/*
 * Sealed response carrying one calculated date, beside the members inherited from
 * BaseResponseObject.
 */
using System;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class CalculateSpecialDateResponse : BaseResponseObject
    {
        public DateTime CalculatedDate { get; set; }
    }
}
