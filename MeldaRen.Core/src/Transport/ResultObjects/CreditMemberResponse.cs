/*
 * Sealed response reporting the decimal amount credited to a member and an array of sales invoice
 * credit notes.
 */
using System;
using MeldaRen.Core.Business;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class CreditMemberResponse : BaseResponseObject
    {
        public Decimal AmountCredited { get; set; }
        public SalesInvoiceCreditNote[] creditNotes { get; set; }
    }
}
