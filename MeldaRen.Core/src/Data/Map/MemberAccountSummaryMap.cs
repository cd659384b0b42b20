/*
 * Converts member account summary rows into MemberAccountSummary objects. Map(DataRow) reads every
 * column named in the constants region, and Map(DataTable) applies it to each row in order. Most
 * values pass through their text form before conversion, so they are parsed with the current
 * culture. Nullable columns are checked against DBNull first; the rest must hold a value.
 */
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;

namespace MeldaRen.Core.Data.Map
{
    public static class MemberAccountSummaryMap
    {

        #region ...ommon fields
        /// <summary>
        /// Column names used as row indexers; each must exist in the table, or the indexer throws
        /// ArgumentException. The "Pro-Forma" column keeps its hyphen and feeds the Pro_Forma
        /// property.
        /// </summary>
        public static string TYPE = "Type";
        public static string TOTALDEBT = "TotalDebt";
        public static string DEBTTODATE = "DebtToDate";
        public static string PRO_FORMA = "Pro-Forma";
        public static string TOTALPAID = "TotalPaid";
        public static string UNALLOCATED = "Unallocated";
        public static string CURRENTBALANCE = "CurrentBalance";
        public static string CREDITLIMIT = "CreditLimit";
        public static string CREDITREMAINING = "CreditRemaining";
        public static string PAYMENTMETHODID = "PaymentMethodID";
        public static string PAYMENTMETHODDESCRIPTION = "PaymentMethodDescription";
        public static string MEMBERID = "MemberID";
        public static string HASACCOUNT = "HasAccount";
        public static string SUBMEMBERID = "SubMemberID";
        public static string SUBMEMBERCREDITLIMIT = "SubMemberCreditLimit";
        public static string SUBMEMBERSPEND = "SubMemberSpend";
        public static string MAINMEMBERID = "MainMemberID";
        public static string MAINMEMBERCREDITLIMIT = "MainMemberCreditLimit";
        public static string MAINMEMBERSPENT = "MainMemberSpent";
        #endregion

        /// <summary>
        /// Credit, sub-member and main-member amounts become null when the cell is DBNull, and the
        /// two payment method fields become null strings; MainMemberID instead falls back to 0.
        /// Required numbers such as CurrentBalance, TotalDebt or Type turn a DBNull into empty
        /// text, which Convert rejects with FormatException.
        /// </summary>
        public static MemberAccountSummary Map(DataRow row)
        {
            // HasAccount is converted from the raw cell rather than its text. A bool passes
            // through unchanged, and a number is true when non-zero, so 1 gives true and 0 gives
            // false. A DBNull throws InvalidCastException.
            var  memberAccountSummary = new MemberAccountSummary
            {
               
                CreditLimit =
                    row[CREDITLIMIT] != System.DBNull.Value
                     ? System.Convert.ToDecimal(row[CREDITLIMIT].ToString())
                    : (decimal?)null,
            
                CreditRemaining =
                    row[CREDITREMAINING] != System.DBNull.Value
                     ? System.Convert.ToDecimal(row[CREDITREMAINING].ToString())
                    : (decimal?)null,

                CurrentBalance = System.Convert.ToDecimal(row[CURRENTBALANCE].ToString()),
            
                DebtToDate = System.Convert.ToDecimal(row[DEBTTODATE].ToString()),
            
                MemberID = System.Convert.ToInt32(row[MEMBERID].ToString()),
            
                PaymentMethodDescription = row[PAYMENTMETHODDESCRIPTION] == System.DBNull.Value ? null : row[PAYMENTMETHODDESCRIPTION].ToString(),
                
                PaymentMethodID = row[PAYMENTMETHODID] == System.DBNull.Value ? null : row[PAYMENTMETHODID].ToString(),
            
                Pro_Forma = System.Convert.ToDecimal(row[PRO_FORMA].ToString()),
            
                SubMemberCreditLimit =
                    row[SUBMEMBERCREDITLIMIT] != System.DBNull.Value
                     ? System.Convert.ToDecimal(row[SUBMEMBERCREDITLIMIT].ToString())
                    : (decimal?)null,
            
                SubMemberID =
                    row[SUBMEMBERID] != System.DBNull.Value
                     ? System.Convert.ToInt32(row[SUBMEMBERID].ToString())
                    : (int?)null,
            
                SubMemberSpend =
                    row[SUBMEMBERSPEND] != System.DBNull.Value
                     ? System.Convert.ToDecimal(row[SUBMEMBERSPEND].ToString())
                    : (decimal?)null,
            
                MainMemberCreditLimit =
                    row[MAINMEMBERCREDITLIMIT] != System.DBNull.Value
                     ? System.Convert.ToDecimal(row[MAINMEMBERCREDITLIMIT].ToString())
                    : (decimal?)null,
            
                MainMemberID = row[MAINMEMBERID] == System.DBNull.Value ? 0 : System.Convert.ToInt32(row[MAINMEMBERID].ToString()),
            
                MainMemberSpent =
                    row[MAINMEMBERSPENT] != System.DBNull.Value
                     ? System.Convert.ToDecimal(row[MAINMEMBERSPENT].ToString())
                    : (decimal?)null,
            
                TotalDebt = System.Convert.ToDecimal(row[TOTALDEBT].ToString()),
            
                TotalPaid = System.Convert.ToDecimal(row[TOTALPAID].ToString()),
            
                Type = System.Convert.ToInt32(row[TYPE].ToString()),
            
                Unallocated = System.Convert.ToDecimal(row[UNALLOCATED].ToString()),
            
                HasAccount = System.Convert.ToBoolean(row[HASACCOUNT])
            };

            return memberAccountSummary;
        }

        /// <summary>
        /// An empty table returns an empty list; the first row that fails to convert aborts the
        /// whole call, and no partial list comes back.
        /// </summary>
        public static List<MemberAccountSummary> Map(DataTable table)
        {
            var  memberAccountSummaries = new List<MemberAccountSummary>();

            foreach (DataRow row in table.Rows)
            {
                memberAccountSummaries.Add(Map(row));
            }

            return memberAccountSummaries;
        }


    }
}
