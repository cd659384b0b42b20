/*
 * Holds one receipt row for a reading, with its amount, status, payment method and flag values.
 * Every value type is non-nullable, so unset values read as zero or DateTime.MinValue.
 */
using System;

namespace MeldaRen.Core.Data.DataEntities
{
    public class ProcessSalesReceiptsForPOSReading
    {
        public decimal Amount { get; set; }

        public int StatusInd { get; set; }

        public DateTime ReceivedDate { get; set; }

        public int Id { get; set; }

        public string PaymentMethodId { get; set; }

        public int NonBankedIncomeInd { get; set; }

        public int AccountTypeInd { get; set; }

        public string PaymentMethodDesc { get; set; }
    }
}
