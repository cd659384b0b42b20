/*
 * Records one cashless account entry: who it was for, the amount, payment type and date, a status
 * code, a reference and a sales invoice id. PaidDate is not nullable, so it always holds a value.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class CashlessAccountRecord
    {
        public string PaymentType { get; set; }
        public string ForFirstNames { get; set; }
        public string ForLastName { get; set; }
        public int ForMemberID { get; set; }
        public decimal Amount { get; set; }
        public int StatusInd { get; set; }
        public DateTime PaidDate { get; set; }
        public string Description { get; set; }
        public string Reference { get; set; }
        public int SalesInvoiceID { get; set; }
    }
}
