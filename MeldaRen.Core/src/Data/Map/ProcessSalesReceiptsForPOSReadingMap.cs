/*
 * Converts sales-receipt rows into ProcessSalesReceiptsForPOSReading entities, with Map(DataTable)
 * calling Map(DataRow) for each row and collecting the results in table order.
 */
using System.Data;

namespace MeldaRen.Core.Data.Map
{
    public class ProcessSalesReceiptsForPOSReadingMap
    {
         private static string Amount = "Amount";
         private static string StatusInd = "StatusInd";
         private static string ReceivedDate = "ReceivedDate";
         private static string id = "id";
         private static string PaymentMethodID = "PaymentMethodID";
         private static string NonBankedIncomeInd = "NonBankedIncomeInd";
         private static string AccountTypeInd = "AccountTypeInd";
         private static string PaymentMethodDesc = "PaymentMethodDesc";


        public static DataEntities.ProcessSalesReceiptsForPOSReading Map(DataRow row)
        {

            // Cells are converted straight from their objects, not through text. A DBNull in any
            // numeric or date column makes Convert throw InvalidCastException. PaymentMethodID and
            // PaymentMethodDesc instead come out as empty strings, because Convert.ToString yields
            // DBNull's empty text.
            var processSalesReceiptsForPOSReading = new DataEntities.ProcessSalesReceiptsForPOSReading
            {
                AccountTypeInd = System.Convert.ToInt32(row[AccountTypeInd]),
                Amount = System.Convert.ToDecimal(row[Amount]),
                Id =  System.Convert.ToInt32(row[id]),
                NonBankedIncomeInd = System.Convert.ToInt32(row[NonBankedIncomeInd]),
                PaymentMethodId = System.Convert.ToString(row[PaymentMethodID]),
                ReceivedDate = System.Convert.ToDateTime(row[ReceivedDate]),
                StatusInd = System.Convert.ToInt32(row[StatusInd]),
                PaymentMethodDesc= System.Convert.ToString(row[PaymentMethodDesc])
            };
            return processSalesReceiptsForPOSReading;
        }

        /// <summary>
        /// No rows are filtered here; an empty table yields an empty list, and a failing row ends
        /// the call.
        /// </summary>
        public static System.Collections.Generic.List<DataEntities.ProcessSalesReceiptsForPOSReading> Map(DataTable table)
        {
            var processSalesReceipts = new System.Collections.Generic.List<DataEntities.ProcessSalesReceiptsForPOSReading>();

            foreach (DataRow row in table.Rows)
            {
                processSalesReceipts.Add(Map(row));
            }

            return processSalesReceipts;
        }
    }
}
