/*
 * Data-access methods for member billing accounts, top-ups, sales transfers, payment tokens, bank
 * details, cards and member actions, each calling one or more stored procedures. Every method
 * starts with ResetParameters, adds named parameters through SetInputParameter on this shared
 * instance, then runs one Execute* call, so two calls must not interleave their parameter setup on
 * the same object. The methods that change several things (top-ups, sales transfers, automatic
 * allocation, unlinking) wrap the work in StartTransaction, then either commit or roll back, and
 * always close the connection. Readers are mapped to transport objects or DataTables; single
 * values come back through ExecuteScalar with null and DBNull checks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Business;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.HelperClasses.Enums;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Data
{
    public partial class Members : BaseDataObject, IMembersData
    {
        public void AddSubMemberBillingAccount(SubAccountHolderDetails accountDetails, int mainAccountHolderID)
        {
            ResetParameters();
            if (accountDetails.CreditLimit != null)
                SetInputParameter("@Limit", SqlDbType.Decimal, 9, accountDetails.CreditLimit, 18, 2);
            SetInputParameter("@MemberID", SqlDbType.Int, accountDetails.MemberId);
            SetInputParameter("@MinimumBalance", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, "CASH");
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, (int)accountDetails.AccountType);
            SetInputParameter("@LinkedTo", SqlDbType.Int, mainAccountHolderID);
            ExecuteNonQuery("GCUSP_InsertMemberBillingAccount");

        }

        public void AddMemberBillingAccount(MemberAccountDetails accountDetails)
        {
            ResetParameters();
            if (accountDetails.CreditLimitAmount != null)
                SetInputParameter("@Limit", SqlDbType.Decimal, 9, accountDetails.CreditLimitAmount, 18, 2);
            SetInputParameter("@MemberID", SqlDbType.Int, accountDetails.MemberId);
            SetInputParameter("@MinimumBalance", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, accountDetails.PaymentMethodId);
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, (int)accountDetails.AccountType);
            ExecuteNonQuery("GCUSP_InsertMemberBillingAccount");
        }

        /// <summary>
        /// Updates a sub-account through the same parameter set as AddSubMemberBillingAccount,
        /// including the fixed "CASH" method and the link to the main holder, but calls the update
        /// procedure.
        /// </summary>
        public void UpdateSubMemberBillingAccount(SubAccountHolderDetails accountDetails, int mainAccountHolderId)
        {
            ResetParameters();
            if (accountDetails.CreditLimit != null)
                SetInputParameter("@Limit", SqlDbType.Decimal, 9, accountDetails.CreditLimit, 18, 2);
            SetInputParameter("@MemberID", SqlDbType.Int, accountDetails.MemberId);
            SetInputParameter("@MinimumBalance", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, "CASH");
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, (int)accountDetails.AccountType);
            SetInputParameter("@LinkedTo", SqlDbType.Int, mainAccountHolderId);
            ExecuteNonQuery("GCUSP_UpdateMemberBillingAccount");
        }

        public void DeleteSubMemberBillingAccount(SubAccountHolderDetails accountDetails)
        {
            ResetParameters();
            if (accountDetails.MemberId != 0)
                SetInputParameter("@MemberID", SqlDbType.Int, accountDetails.MemberId);

            SetInputParameter("@TypeInd", SqlDbType.TinyInt, (int)accountDetails.AccountType);
            ExecuteNonQuery("GCUSP_DeleteMemberBillingAccount");
        }

        public void UpdateMemberBillingAccount(MemberAccountDetails accountDetails)
        {
            ResetParameters();
            if (accountDetails.CreditLimitAmount != null)
                SetInputParameter("@Limit", SqlDbType.Decimal, 9, accountDetails.CreditLimitAmount, 18, 2);
            SetInputParameter("@MemberID", SqlDbType.Int, accountDetails.MemberId);
            SetInputParameter("@MinimumBalance", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, accountDetails.PaymentMethodId);
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, (int)accountDetails.AccountType);
            ExecuteNonQuery("GCUSP_UpdateMemberBillingAccount");
        }

        /// <summary>
        /// Runs TopUp inside its own transaction and returns the id the procedure reports. On any
        /// exception it rolls back, closes the connection and rethrows with "throw;", keeping the
        /// original stack trace; on success it commits and then closes.
        /// </summary>
        public int TopUpMemberBillingAccount(SalesReceipt salesReceipt, int? salesReceiptId = null)
        {
            int salesReceiptDebtCollectionsId;
            try
            {
                StartTransaction();
                salesReceiptDebtCollectionsId = TopUp(salesReceipt, salesReceiptId);
            }
            catch 
            {
                RollbackSqlTransaction();
                CloseConnection();
                throw;
            }
            CommitSqlTransaction();
            CloseConnection();
            return salesReceiptDebtCollectionsId;
        }

        private int TopUp(SalesReceipt salesReceipt, int? salesReceiptId = null)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, salesReceipt.MemberID);
            SetInputParameter("@Amount", SqlDbType.Decimal, 9, salesReceipt.Amount, 18, 2);
            SetInputParameter("@UserID", SqlDbType.NVarChar, salesReceipt.UserID);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, salesReceipt.SiteID);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, salesReceipt.PaymentMethodID);
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, salesReceipt.TypeInd);
            SetInputParameter("@LocationInd", SqlDbType.TinyInt, salesReceipt.LocationInd);
            SetInputParameter("@PCID", SqlDbType.SmallInt, salesReceipt.PCID);
            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, salesReceipt.AccountTypeInd);
            SetInputParameter("@Reference", SqlDbType.NVarChar, salesReceipt.Reference);
            SetInputParameter("@StatusInd", SqlDbType.TinyInt, salesReceipt.StatusInd);
            if (salesReceiptId.HasValue)
            {
                SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptId.Value);
            }

            return Convert.ToInt32(ExecuteScalar("GCUSP_TopUpMemberBillingAccount", CommandType.StoredProcedure));
        }

        /// <summary>
        /// Returns the member's unpaid sales as a DataTable, filtered by site, type and account
        /// type.
        /// </summary>
        public DataTable GetMemberUnpaidSales(int memberId, string siteId, int typeInd, int accountTypeInd)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, typeInd);
            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, accountTypeInd);
            return ExecuteDataTable("GCUSP_GetMemberUnpaidSales", CommandType.StoredProcedure);
        }

        /// <summary>
        /// Uses ExecuteDataTableWithErrorDetails rather than ExecuteDataTable, with no explicit
        /// CommandType, unlike GetMemberUnpaidSales.
        /// </summary>
        public DataTable GetMemberAccountDetails(int memberId, string siteId, int accountTypeInd)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, accountTypeInd);
            return ExecuteDataTableWithErrorDetails("GCUSP_GetMemberAccountDetails");
        }

        /// <summary>
        /// Transactional wrapper around TransferSales, rolling back and rethrowing on failure and
        /// committing otherwise. The returned value is whatever the procedure sets through the ref
        /// parameter.
        /// </summary>
        public int TransferMemberSales(int memberId, List<int> salesInvoiceIds, AccountTypeEnum accountType)
        {
            int returnValue;

            try
            {
                StartTransaction();
                returnValue = TransferSales(memberId, salesInvoiceIds, accountType);
            }
            catch 
            {
                RollbackSqlTransaction();
                CloseConnection();
                throw;
            }

            CommitSqlTransaction();
            CloseConnection();

            return returnValue;
        }

        /// <summary>
        /// Public and usable without a transaction; TransferMemberSales is the path that adds one.
        /// </summary>
        public int TransferSales(int memberId, List<int> salesInvoiceIds, AccountTypeEnum accountType)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            //This converts the list of ints to a formatted string of ints (88,22,1) with no comma after the last element);
            SetInputParameter("@SalesInvoiceIds", SqlDbType.NVarChar, 3999, string.Join(",", salesInvoiceIds.Select(id => id.ToString()).ToArray()));
            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, (int)accountType);

            int returnValue = 0;
            // returnValue starts at 0 and is overwritten by the procedure's return code through
            // the ref argument.
            ExecuteStoredProc("GCUSP_TransferMemberSales", ref returnValue);
            return returnValue;
        }

        /// <summary>
        /// Records the receipt through TopUp, then marks each invoice in invoicesToPay with the
        /// given status and allocates that invoice's full Total against the new receipt, all in one
        /// transaction. A failure on any invoice rolls back the top-up and every earlier invoice as
        /// well. totalPaid is the sum of the invoice totals, for example 10.00 and 15.50 give
        /// 25.50. It stays 0 if an exception is thrown.
        /// </summary>
        public int TopUpMemberBillingAccountWithAutomaticAllocation(SalesReceipt salesReceipt,
            List<SaleInvoiceDetails> invoicesToPay, Constants.SaleInvoice.StatusInd status, int externalAuditId, byte? typeIndForSalesReceipt,
            out decimal totalPaid, int pcId)
        {
            var salesReceiptDebtCollectionsId = -1;//default - not actually used 
            totalPaid = 0;
            try
            {
                StartTransaction();
                // No salesReceiptId is passed here, so @SalesReceiptID is never sent on this path.
                salesReceiptDebtCollectionsId = TopUp(salesReceipt);

                var totalToBeDeducted = invoicesToPay.Sum(e => e.Total);
                // The SaleInvoices helper is built on this same data object, using the receipt's
                // LocationInd and the separate typeIndForSalesReceipt.
                var saleInvoices = new SaleInvoices(this, (byte?)salesReceipt.LocationInd, typeIndForSalesReceipt);
                foreach (var invoice in invoicesToPay)
                {
                    // The invoice's whole Total is written as the amount paid. Partial payment of
                    // an invoice is not handled on this path.
                    saleInvoices.UpdateSalesInvoiceDetails(invoice.ID, status, externalAuditId, invoice.Total,
                        salesReceipt.PaymentMethodID, invoice.Reference, null);
                    saleInvoices.InsertSalesRecAllocationsForSubs(salesReceiptDebtCollectionsId, invoice.ID, salesReceipt.UserID,
                        invoice.Total, pcId);// allocate the payment to the invoice
                }
                // Assigned only after every invoice has been processed, so a caller never sees a
                // partial total.
                totalPaid = totalToBeDeducted;
            }
            catch
            {
                RollbackSqlTransaction();
                CloseConnection();
                throw;
            }
            CommitSqlTransaction();
            CloseConnection();
            return salesReceiptDebtCollectionsId;
        }

        /// <summary>
        /// Asks the procedure for a card id within [minValue, maxValue]. A null or DBNull result
        /// becomes 0, so callers must treat 0 as "none found". The direct (int) unboxing requires
        /// the scalar to be a SQL int; any other numeric type throws InvalidCastException.
        /// </summary>
        internal int GetNextUnusedCardId(int minValue, int maxValue)
        {
            ResetParameters();
            SetInputParameter("@MinValue", SqlDbType.Int, minValue);
            SetInputParameter("@MaxValue", SqlDbType.Int, maxValue);
            var output = ExecuteScalar("GCUSP_GetNextUnusedCardId");

            var retValue = 0;
            if (output != null && !(output is DBNull))
            {
                retValue = (int)output;
            }
            return retValue;
        }
        
        /// <summary>
        /// Loads the member's stored tokens and turns the rows into a dictionary keyed by encrypted
        /// token.
        /// </summary>
        public Dictionary<string, string> GetPaymentTokens(int memberId)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            var result = ExecuteDataTable("GCUSP_GetPaymentTokens", CommandType.StoredProcedure);

            var paymentTokens = ConvertToPaymentTokens(result);

            return paymentTokens;
        }

        /// <summary>
        /// Inserts or updates one token, identified by member and counter, then writes an event log
        /// entry. The entry is logged as an update only when the procedure returns 1. Any other
        /// result, including null or DBNull, is logged as a creation.
        /// </summary>
        public void SavePaymentToken(int memberId, int counter, string encryptedToken, string description,
            string siteIdForLogging, string userIdForLogging, int pcIdForLogging)
        {
            ResetParameters();

            // Converting to SqlString means a null argument is sent as a SQL null value.
            var encryptedTokenSqlStringParameter = (System.Data.SqlTypes.SqlString)encryptedToken;
            var descriptionSqlStringParameter = (System.Data.SqlTypes.SqlString)description;

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@Counter", SqlDbType.Int, counter);
            // Sizes of 4000 and 100 bound the token and description lengths sent to the procedure.
            SetInputParameter("@EncryptedToken", SqlDbType.NVarChar, 4000, encryptedTokenSqlStringParameter);
            SetInputParameter("@Description", SqlDbType.NVarChar, 100, descriptionSqlStringParameter);

            const int eventLogTypeIndInsert = 603;
            const int eventLogTypeIndUpdate = 606;

            var newEventLogTypeInd = eventLogTypeIndInsert;
            var newEventLogDescription = "Payment Token Created";
            
            // The log entry is written after this call in every case where it returns without
            // throwing, so a save that changes no row is still logged.
            var returnValue = ExecuteScalar("GCUSP_SavePaymentToken");

            if (returnValue != null && returnValue != DBNull.Value)
            {
                if (Convert.ToInt32(returnValue) == 1)
                {
                    newEventLogTypeInd = eventLogTypeIndUpdate;
                    newEventLogDescription = "Payment Token Updated";
                }
            }
            // The log entry uses "MemberPayment_Tokens" as its table name and the member id as its
            // key, with 0 and empty strings in the remaining slots.
            var eventLog = new EventLog(this);
            eventLog.WriteEventLog(siteIdForLogging, newEventLogTypeInd, userIdForLogging, pcIdForLogging, memberId, 0,
                newEventLogDescription, "MemberPayment_Tokens", string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// Deletes the token identified by member and counter. It then logs the deletion, even if
        /// no row matched, because the affected-row count from ExecuteNonQuery is ignored.
        /// </summary>
        public void DeletePaymentToken(int memberId, int counter, string siteIdForLogging, string userIdForLogging,
            int pcIdForLogging)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@Counter", SqlDbType.Int, counter);

            ExecuteNonQuery("GCUSP_DeletePaymentToken");

            const int eventLogTypeIndDelete = 605;

            var eventLog = new EventLog(this);
            eventLog.WriteEventLog(siteIdForLogging, eventLogTypeIndDelete, userIdForLogging, pcIdForLogging,
                memberId, 0, "Payment Token Deleted", "MemberPayment_Tokens", string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// A null table gives an empty dictionary. A DBNull description is stored as a null value.
        /// Two rows with the same encrypted token make Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<string, string> ConvertToPaymentTokens(DataTable dataTable)
        {
            var paymentTokens = new Dictionary<string, string>();

            if (dataTable != null)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    var encryptedToken = Convert.ToString(row["EncryptedToken"]);
                    string description = null;

                    if (!row.IsNull("Description"))
                    {
                        description = Convert.ToString(row["Description"]);
                    }

                    paymentTokens.Add(encryptedToken, description);
                }
            }

            return paymentTokens;
        }

        /// <summary>
        /// Returns how many members the procedure counts for the address. A null or DBNull scalar
        /// gives 0.
        /// </summary>
        public int GetMembersCountByEmailAddress(string emailAddress)
        {
            var output = 0;

            ResetParameters();
            SetInputParameter("@EmailAddress", SqlDbType.NVarChar, emailAddress);

            var returnValue = ExecuteScalar("GCUSP_GetMembersCountByEmailAddress");

            if (returnValue != null && returnValue != DBNull.Value)
            {
                output = Convert.ToInt32(returnValue);
            }

            return output;
        }

        /// <summary>
        /// Only the first row is read. When there is no row the method returns null rather than an
        /// empty BankAccount. The using block disposes the reader on both paths.
        /// </summary>
        internal BankAccount GetBankAccount(int memberId)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            using (SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetMemberMaskedBankAccount"))
            {
                if (!dataReader.Read())
                {
                    return null;
                }

                // Only the masked account number and sort code are mapped, along with the account
                // name and reference. Convert.ToString turns DBNull into an empty string.
                return new BankAccount
                {
                    AccountName = Convert.ToString(dataReader["AccName"]),
                    MaskedAccountNumber = Convert.ToString(dataReader["MaskedAccountNumber"]),
                    MaskedSortCode = Convert.ToString(dataReader["MaskedSortCode"]),
                    Reference = Convert.ToString(dataReader["Reference"])
                };
            }
        }

        /// <summary>
        /// Reads every row's NextDebitDate in result order. Convert.ToDateTime throws
        /// InvalidCastException on a DBNull date, so the procedure must not return null dates.
        /// </summary>
        public List<DateTime> GetMemberBankAccountCollectionDates(int memberId)
        {
            var bankAccountCollectionDates = new List<DateTime>();

            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            using (SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetMemberBankAccountCollectionDates"))
            {
                while (dataReader.Read())
                {
                    DateTime nextDebitDate = Convert.ToDateTime(dataReader["NextDebitDate"]);

                    bankAccountCollectionDates.Add(nextDebitDate);
                }
            }

            return bankAccountCollectionDates;
        }

        /// <summary>
        /// Maps each row to a SubscriptionDuration. DurationTypeInd is kept as a raw int; it is not
        /// converted to an enum.
        /// </summary>
        public List<SubscriptionDuration> GetMemberSubscriptionDurations(int memberId)
        {
            var memberSubscriptionDurations = new List<SubscriptionDuration>();

            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            using (SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetMemberSubscriptionDurations"))
            {
                while (dataReader.Read())
                {
                    var duration = Convert.ToInt32(dataReader["Duration"]);
                    var durationTypeInd = Convert.ToInt32(dataReader["DurationTypeInd"]);

                    memberSubscriptionDurations.Add(new SubscriptionDuration
                    {
                        Duration = duration,
                        DurationType = durationTypeInd
                    });
                }
            }

            return memberSubscriptionDurations;
        }
        
        /// <summary>
        /// Only checks whether the procedure returns at least one row; the row's content is never
        /// read. True means at least one matching sale exists for that member, entry point and
        /// time.
        /// </summary>
        public bool GetProductSalesForMember(int memberId, string entryPointId, DateTime dateTime)
        {
            bool isProductSalesFound = false;
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            // An NVarChar size of 15 bounds the entry point id sent to the procedure.
            SetInputParameter("@EntryPointId", SqlDbType.NVarChar, 15, entryPointId);
            SetInputParameter("@DateTime", SqlDbType.DateTime, dateTime);

            using (SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetProductSalesForMember"))
            {
                if (dataReader.Read())
                {
                    isProductSalesFound = true;
                }
            }
            return isProductSalesFound;
        }

        /// <summary>
        /// Same existence check as GetProductSalesForMember, keyed by a product reference instead
        /// of a member id. The long is passed through a Float parameter.
        /// </summary>
        public bool GetProductSalesForNonMember(long productRef, string entryPointId, DateTime dateTime)
        {
            bool isProductSalesFound = false;
            ResetParameters();

            SetInputParameter("@ProductReference", SqlDbType.Float, productRef);
            SetInputParameter("@EntryPointId", SqlDbType.NVarChar, 15, entryPointId);
            SetInputParameter("@DateTime", SqlDbType.DateTime, dateTime);

            using (SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetProductSalesForNonMember"))
            {
                if (dataReader.Read())
                {
                    isProductSalesFound = true;
                }
            }
            return isProductSalesFound;
        }

        /// <summary>
        /// Resolves the login to a member id, then loads the full record through Retrieve. If no
        /// row is found, Retrieve is called with 0, so the outcome for an unknown login depends on
        /// how Retrieve handles id 0.
        /// </summary>
        public MemberDetails RetrieveByLoginId(string loginId)
        {
            int memberId = 0;
            ResetParameters();

            SetInputParameter("@LoginID", SqlDbType.NVarChar, loginId);

            SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetMemberByLoginId");

            if (dataReader.Read())
            {
                // The column name comes from the MemberId member of this class, not from a string
                // literal.
                memberId = Convert.ToInt32(dataReader[MemberId]);
            }

            // The reader is closed explicitly before Retrieve runs, because no using block wraps
            // it here.
            dataReader.Close();

            return Retrieve(memberId);
        }

        /// <summary>
        /// Convenience overload that forwards to the full search. It passes blank strings for the
        /// other text criteria and 0 for the numeric one, so only name, birth date, paging and the
        /// optional matching flags narrow the search. totalCount is passed straight through from
        /// the full overload.
        /// </summary>
        public List<MemberDetails> GetMemberSearch(string firstName, string lastName, DateTime birthDate,
            string sort, int rowIndex, int maxPageCount, out int totalCount, bool? compareFirsNametWithSalutation,
            bool? allowNullBirthDateAsMatched, bool? compareGender, byte? gender)
        {
            List<MemberDetails> returnList = GetMemberSearch(firstName, lastName, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, 0, birthDate, sort, rowIndex, maxPageCount, out totalCount, compareFirsNametWithSalutation, 
                    allowNullBirthDateAsMatched, compareGender, gender);
            return returnList;
        }
        
        /// <summary>
        /// Builds one CorporateMemberDetails per row through ReadDataReaderCorporate. The object
        /// created on the preceding line is replaced immediately by the mapped one.
        /// </summary>
        public List<CorporateMemberDetails> GetCorporateMembers(string siteId)
        {
            List<CorporateMemberDetails> memberDetailsList = new List<CorporateMemberDetails>();
            ResetParameters();
            SetInputParameter("@siteId", SqlDbType.NVarChar, siteId);

            using (SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetCorporateMembers"))
            {
                while (dataReader.Read())
                {
                    CorporateMemberDetails memberDetails = new CorporateMemberDetails();
                    memberDetails = ReadDataReaderCorporate(dataReader);
                    memberDetailsList.Add(memberDetails);
                }
                dataReader.Close();
            }

            return memberDetailsList;
        }

        /// <summary>
        /// Returns the member's links, each mapped through ReadDataReader, with the picture
        /// attached as a Base64 string when one is present.
        /// </summary>
        public List<MemberDetailsWithPicture> GetLinksWithPicture(int memberID)
        {
            ResetParameters();
            
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetMemberLinksWithPictureForID");

            List<MemberDetailsWithPicture> memberList = new List<MemberDetailsWithPicture>();

            while (dataReader.Read())
            {
                MemberDetails memberDetails = new MemberDetails();
                MemberDetailsWithPicture memberWithPic = new MemberDetailsWithPicture();
                memberDetails = ReadDataReader(dataReader);
                memberWithPic.Details = memberDetails;
                // The picture is only converted when the column exists and its string form is
                // non-empty. A DBNull picture gives "" from ToString, so PictureData stays unset
                // instead of failing the byte[] cast.
                if (dataReader.FieldExists("Picture") && dataReader["Picture"] != null && !string.IsNullOrEmpty(dataReader["Picture"].ToString()))
                {
                    memberWithPic.PictureData = Convert.ToBase64String((byte[])dataReader["Picture"]);
                }
                memberList.Add(memberWithPic);
            }
            // This reader has no using block, so an exception while reading leaves the Close call
            // unreached.
            dataReader.Close();

            return memberList;
        }

        /// <summary>
        /// Will Make the Linked Member to a Primary or Main Member and the old Main Member will be a linked member to this member.
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public bool MakeMemberPrimary(int memberId)
        {
            // Returns true once the procedure completes. Any exception propagates to the caller,
            // so false is never returned.
            try
            {
                ResetParameters();
                SetInputParameter("@MemberID", SqlDbType.Int, memberId);
                ExecuteNonQuery("GCUSP_MakeMemberPrimary");

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Will Set the LinkedTo to Null
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="linkedTo">Linked ToMember Id</param>
        /// <returns></returns>
        public bool UnlinkMember(int memberId, int? linkedTo, List<SubscriptionDetails> subs)
        {
            // Parameters are set before StartTransaction, and both the unlink and each
            // subscription removal then run inside that transaction. A failure in any of them
            // rolls back the unlink too.
            try
            {
                ResetParameters();
                SetInputParameter("@MemberID", SqlDbType.Int, memberId);
                // When linkedTo is null, @LinkedTo is left out, not sent as a SQL null.
                if (linkedTo != null)
                    SetInputParameter("@LinkedTo", SqlDbType.Int, linkedTo);
                StartTransaction();
                ExecuteNonQuery("GCUSP_UnlinkMember");
                // A null subs list skips subscription handling; an empty list does the same work
                // as null.
                if (subs != null)
                {
                    // The Subscriptions helper is built on this same data object, so its
                    // RemoveLinkSubscription calls go through this instance.
                    var subscriptions = new Subscriptions(this);
                    foreach (var sub in subs)
                    {
                        subscriptions.RemoveLinkSubscription(sub);
                    }
                }


                CommitSqlTransaction();
                CloseConnection();
                return true;
            }
            catch (Exception ex)
            {
                // The error is logged before rollback, so it is recorded even if rolling back or
                // closing throws.
                AppException.LogError("Error in UnlinkMember", ex); //log error
                RollbackSqlTransaction();
                CloseConnection();
                throw ex;
            }
        }

        /// <summary>
        /// Maps each card row to a MemberCard. Card and type ids are kept as strings.
        /// SupportsMultiples comes from AllowMoreThanOneOfSameType, and Convert.ToBoolean throws
        /// InvalidCastException on DBNull there.
        /// </summary>
        public List<MemberCard> RetrieveMemberCardsById(int memberId)
        {
            ResetParameters();
            
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            // The card id column is named by the CardId member of this class.
            SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetMemberCardsById");

            List<MemberCard> memberCardList = new List<MemberCard>();

            while (dataReader.Read())
            {
                memberCardList.Add(new MemberCard
                {
                    CardId = dataReader[CardId].ToString(),
                    CardTypeID = dataReader["CardTypeID"].ToString(),
                    CardTypeDescription = dataReader["Description"].ToString(),
                    SupportsMultiples = Convert.ToBoolean(dataReader["AllowMoreThanOneOfSameType"])
                });
            }

            dataReader.Close();
            return memberCardList;
        }

        /// <summary>
        /// Takes no parameters. ResetParameters still runs, so no parameters from an earlier call
        /// on this instance are sent.
        /// </summary>
        public List<CardType> GetCardTypes()
        {
            ResetParameters();

            SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetCardTypes");

            List<CardType> cardTypeList = new List<CardType>();

            while (dataReader.Read())
            {
                cardTypeList.Add(new CardType
                {
                    CardTypeID = dataReader[MemberId].ToString(),
                    CardTypeDescription = dataReader["Description"].ToString(),
                    SupportsMultiples = Convert.ToBoolean(dataReader["AllowMoreThanOneOfSameType"])

                });
            }

            dataReader.Close();
            return cardTypeList;
        }

        /// <summary>
        /// Most fields are read through ToString and then parsed, so a DBNull date or number throws
        /// FormatException. ActionType is cast straight from the int, so an unknown value still
        /// yields an enum value with no matching name.
        /// </summary>
        public List<MemberAction> GetMemberActions(int memberId)
        {
            ResetParameters();
            
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SqlDataReader dataReader = ExecuteStoredProc("GCUSP_GetMemberActions");

            List<MemberAction> memberActionList = new List<MemberAction>();
            while (dataReader.Read())
            {
                var memberAction = new MemberAction
                {
                    ActionDate = Convert.ToDateTime(dataReader["ActionDate"].ToString()),
                    ActionID = Convert.ToInt32(dataReader["ActionID"].ToString()),
                    MemberId = Convert.ToInt32(dataReader["MemberId"].ToString()),
                    ActionType = (ActionType)Convert.ToInt32(dataReader["ActionType"].ToString()),
                    ActionTypeSelection = dataReader["ActionTypeSelection"].ToString(),
                    Description = dataReader["Description"].ToString(),
                    RaisedSiteID = dataReader["RaisedSiteID"].ToString(),
                    SiteID = dataReader["SiteID"].ToString(),
                    RaisedDate = Convert.ToDateTime(dataReader["RaisedDate"].ToString())
                };

                // AssociationType and AdditionalInfo are optional. When the result set lacks the
                // column or holds null, the property keeps its default value.
                if (ColumnExists("AssociationType", dataReader) && dataReader["AssociationType"] != null && dataReader["AssociationType"] != DBNull.Value)
                {
                    memberAction.AssociationType = (AssociationType)Convert.ToInt32(dataReader["AssociationType"]);
                }

                if (ColumnExists("AdditionalInfo", dataReader) && dataReader["AdditionalInfo"] != null && dataReader["AdditionalInfo"] != DBNull.Value)
                {
                    memberAction.AdditionalInfo = Convert.ToString(dataReader["AdditionalInfo"]);
                }
                memberActionList.Add(memberAction);
            }

            dataReader.Close();
            return memberActionList;
        }
        
        /// <summary>
        /// Returns true when ExecuteNonQuery reports at least one affected row. A count of -1,
        /// which SQL Server reports when row counts are turned off, also gives false. The
        /// connection is closed in the finally block whether the call succeeds or fails.
        /// </summary>
        public bool AddMemberCard(int memberId, string cardId, string cardTypeId, bool isLostCardReassigned = false)
        {
            var returnValue = 0;
            try
            {
                ResetParameters();

                // memberId is sent through a VarChar parameter here, while other methods send it
                // as Int.
                SetInputParameter("@MemberId", SqlDbType.VarChar, memberId);
                SetInputParameter("@CardId", SqlDbType.VarChar, cardId);
                SetInputParameter("@CardTypeId", SqlDbType.VarChar, cardTypeId);
                SetInputParameter("@IsLostCardReassigned", SqlDbType.Bit, isLostCardReassigned);

                returnValue = ExecuteNonQuery("GCUSP_AddMemberCard");

            }
            catch (Exception ex)
            {
                // The rethrown Exception keeps the original message and the original's
                // InnerException. The original exception object and its type are not carried over,
                // so callers can only catch Exception.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                this.CloseConnection();
            }

            return returnValue > 0;
        }

        /// <summary>
        /// Deletes the member's actions for the given date. The date is sent as a DateTime
        /// parameter, so any matching on time of day is left to the procedure. Returns true when at
        /// least one row is affected, and always closes the connection.
        /// </summary>
        public bool RemoveMemberActionsByDate(int memberId, DateTime actionDate)
        {
            var returnValue = 0;
            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberId);
                SetInputParameter("@ActionDate", SqlDbType.DateTime, actionDate);
                returnValue = ExecuteNonQuery("GCUSP_RemoveMemberActionsByDate");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                this.CloseConnection();
            }

            return returnValue > 0;
        }

        /// <summary>
        /// Same pattern as RemoveMemberActionsByDate, selecting a single action by its id.
        /// </summary>
        public bool RemoveMemberActionsById(int memberId, int actionId)
        {
            var returnValue = 0;
            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberId);
                SetInputParameter("@ActionID", SqlDbType.Int, actionId);
                returnValue = ExecuteNonQuery("GCUSP_RemoveMemberActionsById");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);

            }
            finally
            {
                this.CloseConnection();
            }

            return returnValue > 0;
        }

        /// <summary>
        /// Writes the editable fields of an action back, using member, date and action id along
        /// with site, selection, type and user. Returns true when at least one row is affected;
        /// errors are rethrown the same way as AddMemberCard, and the connection is always closed.
        /// </summary>
        public bool UpdateMemberAction(MemberAction memberAction)
        {
            var returnValue = 0;
            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberAction.MemberId);
                SetInputParameter("@ActionDate", SqlDbType.DateTime, memberAction.ActionDate);
                SetInputParameter("@ActionID", SqlDbType.Int, memberAction.ActionID);
                SetInputParameter("@SiteID", SqlDbType.VarChar, memberAction.SiteID);
                SetInputParameter("@ActionTypeSelection", SqlDbType.VarChar, memberAction.ActionTypeSelection);
                // The ActionType enum value is passed as-is to an Int parameter.
                SetInputParameter("@ActionType", SqlDbType.Int, memberAction.ActionType);
                SetInputParameter("@UserID", SqlDbType.VarChar, memberAction.UserID);
                returnValue = ExecuteNonQuery("GCUSP_UpdateMemberAction");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                this.CloseConnection();
            }

            return returnValue > 0;
        }
    }
}
