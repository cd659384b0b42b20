/*
 * Reads and writes sales invoices, sales receipts and their allocations by running GCUSP_ stored
 * procedures on the SQL Server database. Each public method resets the parameter set, binds its
 * inputs, and runs one procedure through ExecuteDataTable, ExecuteNonQuery or ExecuteScalar.
 * Results come back as a raw DataTable, a scalar, or entities built by the SalesReceiptMap,
 * SalesReceiptsAllocationsMap and SalesInvoiceMap classes. The private helpers build booking
 * ticket data: ReadDataReaderForBookingTicket turns a row into a BookingTicketInfo,
 * PopulateProducts appends product and product group text to it, and the two reference helpers
 * return lookups through out parameters. Bound parameters stay on the instance between
 * SetInputParameter and the Execute call, so each reset, bind and execute sequence must finish
 * before another query starts on the same object.
 */
#region Imports
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using MeldaRen.Core.Constants;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Data.Map;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;

#endregion

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Data object for sales invoice table(s).
    /// </summary>
    public partial class SaleInvoices : BaseDataObject, ISaleInvoicesData
    {
        #region BACKEDND METHODS - Added Method to populate Product Data

        /// <summary>
        /// Fills the product fields of an existing BookingTicketInfo from two queries. The first
        /// query is keyed by invoice and the second by booking. Values already on the object are
        /// kept and the new ones are appended to them, so calling this twice on the same object
        /// adds the rows a second time.
        /// </summary>
        private void PopulateProducts(BookingTicketInfo bookingTicketInfo, int? salesInvoiceId, int bookingId)
        {
            // Each of the two queries starts with its own reset so it does not send the other
            // query's parameter.
            ResetParameters();
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);

            DataTable dt = ExecuteDataTable("GCUSP_GetActivityProductsForTickets", CommandType.StoredProcedure);

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row goes either to the resource fields or to the price fields,
                    // depending on this flag. Convert.ToBoolean throws on a DBNull, so the
                    // procedure must always return a value in ResourceInd.
                    bool resourceInd = Convert.ToBoolean(dr["ResourceInd"]);
                    if (resourceInd)
                    {
                        // The first match is assigned as it is. Each later match is appended after
                        // a separator.
                        if (string.IsNullOrEmpty(bookingTicketInfo.ResourceProductId))
                        {
                            bookingTicketInfo.ResourceProductId = dr[ID].ToString();
                            bookingTicketInfo.ResourceProductDesc = dr["Description"].ToString();
                        }
                        else
                        {
                            // The verbatim literal @"\r\n" inserts the four characters backslash,
                            // r, backslash, n, not a line break. For example, resource rows R1
                            // "Court" and R2 "Lane" give ResourceProductId R1\r\nR2 written with
                            // those literal characters.
                            bookingTicketInfo.ResourceProductId = bookingTicketInfo.ResourceProductId + @"\r\n" + dr[ID];
                            bookingTicketInfo.ResourceProductDesc = bookingTicketInfo.ResourceProductDesc + @"\r\n" + dr["Description"];
                        }
                    }

                    else
                    {
                        if (string.IsNullOrEmpty(bookingTicketInfo.PriceProductId))
                        {
                            bookingTicketInfo.PriceProductId = dr[ID].ToString();
                            bookingTicketInfo.PriceProductDesc = dr["Description"].ToString();
                        }
                        else
                        {
                            // This uses the same verbatim separator as the resource branch, so
                            // price ids and descriptions are also joined with literal backslash
                            // sequences.
                            bookingTicketInfo.PriceProductId = bookingTicketInfo.PriceProductId + @"\r\n" + dr[ID];
                            bookingTicketInfo.PriceProductDesc = bookingTicketInfo.PriceProductDesc + @"\r\n" + dr["Description"];
                        }
                    }

                }
            }


            // This second query is keyed by booking id, not invoice id, so a group can appear here
            // even when the first query returned nothing.
            ResetParameters();

            SetInputParameter("@BookingID", SqlDbType.Int, bookingId);

            dt = ExecuteDataTable("GCUSP_GetActivityProductsGroupsForTickets", CommandType.StoredProcedure);

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {

                    if (string.IsNullOrEmpty(bookingTicketInfo.ProductGroupId))
                    {
                        bookingTicketInfo.ProductGroupId = dr[ID].ToString();
                        bookingTicketInfo.ProductGroupDesc = dr["Description"].ToString();
                    }
                    else
                    {
                        // This is a regular string literal, so product groups are joined with a
                        // real carriage return and line feed, unlike the product fields above.
                        bookingTicketInfo.ProductGroupId = bookingTicketInfo.ProductGroupId + "\r\n" + dr[ID];
                        bookingTicketInfo.ProductGroupDesc = bookingTicketInfo.ProductGroupDesc + "\r\n" + dr["Description"];
                    }

                }

            }

            // When an id is still null after both loops, the id and its description are set to
            // empty strings. Callers then get empty strings, never null. A description is cleared
            // only when its id is empty.
            if (string.IsNullOrEmpty(bookingTicketInfo.ResourceProductId))
            {
                bookingTicketInfo.ResourceProductId = string.Empty;
                bookingTicketInfo.ResourceProductDesc = string.Empty;
            }

            if (string.IsNullOrEmpty(bookingTicketInfo.PriceProductId))
            {
                bookingTicketInfo.PriceProductId = string.Empty;
                bookingTicketInfo.PriceProductDesc = string.Empty;
            }

            if (string.IsNullOrEmpty(bookingTicketInfo.ProductGroupId))
            {
                bookingTicketInfo.ProductGroupId = string.Empty;
                bookingTicketInfo.ProductGroupDesc = string.Empty;
            }

        }

        /// <summary>
        /// Maps one booking row to a new BookingTicketInfo. Every column named here must exist in
        /// the row, because the DataRow indexer throws ArgumentException for a missing column name.
        /// </summary>
        private static BookingTicketInfo ReadDataReaderForBookingTicket(DataRow dr)
        {
            // ActivityID has no DBNull check. Convert.ToString turns DBNull into an empty string.
            // Other text columns fall back to empty strings, and the three date columns fall back
            // to DateTime.MinValue. Counts such as MaxBookees and PartySize are kept as strings,
            // not parsed.
            var bookingTicketInfo = new BookingTicketInfo { ActivityId = Convert.ToString(dr["ActivityID"]),
                                                            ActivityDescription = (dr["Description"] != DBNull.Value ? Convert.ToString(dr["Description"]) : string.Empty),
                                                            SwipeCheckPeriod = (dr["SwipeCheckPeriod"] != DBNull.Value ? Convert.ToString(dr["SwipeCheckPeriod"]) : string.Empty),
                                                            BookingStart = (dr["StartDateTime"] != DBNull.Value ? Convert.ToDateTime(dr["StartDateTime"]) : DateTime.MinValue),
                                                            BookingEnd = (dr["EndDateTime"] != DBNull.Value ? Convert.ToDateTime(dr["EndDateTime"]) : DateTime.MinValue),
                                                            BookedDateTime = (dr["BookedDateTime"] != DBNull.Value ? Convert.ToDateTime((dr["BookedDateTime"])) : DateTime.MinValue),
                                                            NonMemberFirstNames = (dr["NonMemberFirstNames"] != DBNull.Value ? Convert.ToString(dr["NonMemberFirstNames"]) : string.Empty),
                                                            NonMemberLastName = (dr["NonMemberLastName"] != DBNull.Value ? Convert.ToString(dr["NonMemberLastName"]) : string.Empty),
                                                            MemberInfo = (dr["Info"] != DBNull.Value ? Convert.ToString(dr["Info"]) : string.Empty),
                                                            ActivityGroupID = dr["ActivityGroupID"] != DBNull.Value ? Convert.ToString(dr["ActivityGroupID"]) : string.Empty,
                                                            ActivityGroupDescription = dr["ActivityGroupDescription"] != DBNull.Value ? Convert.ToString(dr["ActivityGroupDescription"]) : string.Empty,
                                                            ActivityComments = dr["ActivityComments"] != DBNull.Value ? Convert.ToString(dr["ActivityComments"]) : string.Empty,
                                                            BookingComments = dr["BookingComments"] != DBNull.Value ? Convert.ToString(dr["BookingComments"]) : string.Empty,
                                                            MaxBookees = dr["MaxBookees"] != DBNull.Value ? Convert.ToString(dr["MaxBookees"]) : string.Empty,
                                                            MinBookees = dr["MinBookees"] != DBNull.Value ? Convert.ToString(dr["MinBookees"]) : string.Empty,
                                                            PartySize = dr["PartySize"] != DBNull.Value ? Convert.ToString(dr["PartySize"]) : string.Empty
                                                        };

            return bookingTicketInfo;

        }

        /// <summary>
        /// Collects every product reference for one product on one invoice. The out list is created
        /// first, so the caller always receives a list, even an empty one.
        /// </summary>
        private bool GetProductReferece(int salesInvoiceId, string productID, out List<string> references)
        {
            references = new List<string>();

            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@ProductID", SqlDbType.NVarChar, productID);

            DataTable dt = ExecuteDataTable("GCUSP_GetProductReference", CommandType.StoredProcedure);

            if (dt.Rows != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // A DBNull reference is stored as an empty string, not skipped. It still
                    // counts toward the result.
                    references.Add(dr["ProductReference"] == DBNull.Value ? string.Empty : Convert.ToString(dr["ProductReference"]));
                }
            }

            // The result is true when at least one row came back. For example, rows DBNull and
            // "ABC" give the list ["", "ABC"] and true.
            return ((references != null && references.Count > 0) ? true : false);
        }

        /// <summary>
        /// Gets the booking reference.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if booking reference found; otherwise, <c>false</c>.
        /// </returns>
        private bool GetBookingReference(int salesInvoiceId, out string reference)
        {
            // The out value starts empty, so it is empty whenever the method returns false.
            reference = string.Empty;
            ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);

            DataTable dt = ExecuteDataTable("GCUSP_GetBookingReference", CommandType.StoredProcedure);

            if (dt.Rows != null && dt.Rows.Count > 0)
            {
                // Only the first row's LinkID is read. Any further rows are ignored.
                reference = dt.Rows[0]["LinkID"] == DBNull.Value ? string.Empty : Convert.ToString(dt.Rows[0]["LinkID"]);
            }

            // The result is false when no row came back, and also when a row exists but its LinkID
            // is null or empty.
            return !string.IsNullOrEmpty(reference);
        }
        #endregion



        #region [R8.4] - [2014.01.11] - Gym Site Booking Override - To add sales receipt allocation details to global table

        /// <summary>
        /// Inserts the sales receipt allocations additional details.
        /// </summary>
        /// <param name="salesInvoiceIdsCsv">The sales invoice ids CSV.</param>
        /// <param name="memberId">The member id.</param>
        public void InsertSalesReceiptAllocationsAdditionalDetails(string salesInvoiceIdsCsv, int memberId)
        {
            // The invoice ids are passed as one comma-separated string, exactly as the caller
            // built it. No splitting or checking is done here.
            ResetParameters();
            SetInputParameter("@salesInvoiceIds", SqlDbType.NVarChar, salesInvoiceIdsCsv);
            SetInputParameter("@memberId", SqlDbType.Int, memberId);
            ExecuteNonQuery("GCUSP_InsertSalesReceiptAllocationsAdditionalDetails");
        }

        /// <summary>
        /// Gets the sales invoice id from sales receipt allocation additional details.
        /// </summary>
        /// <param name="salesInvoiceId">The sales invoice id.</param>
        /// <param name="salesReceiptId">The sales receipt id.</param>
        /// <returns></returns>
        public List<int> GetSalesInvoiceIdFromSalesReceiptAllocationAdditionalDetails(int salesInvoiceId, int salesReceiptId)
        {
            // Returns an empty list, never null, when the procedure finds no rows.
            ResetParameters();

            List<int> listSaleInvoiceIds = new List<int>();

            SetInputParameter("@salesInvoiceId", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@saleReceiptId", SqlDbType.Int, salesReceiptId);
            DataTable dataTable = ExecuteDataTable("GCUSP_GetSalesInvoiceIdsFromSalesReceiptAllocationAdditionalDetails", CommandType.StoredProcedure);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    // The column is named by the SalesInvoiceId member. Convert.ToInt32 throws on
                    // a DBNull, so that column must always have a value. Duplicate ids are kept in
                    // row order.
                    int saleInvoiceId = Convert.ToInt32(dr[SalesInvoiceId]);
                    listSaleInvoiceIds.Add(saleInvoiceId);
                }
            }
            return listSaleInvoiceIds;
        }
        #endregion /.

        #region [R8.4] - [2014.01.14] - Booking Override - Grouping Sales Invoice on
        /// <summary>
        /// Returns the procedure's table unchanged, so callers depend on the columns that
        /// GCUSP_ValidateSalesReceiptIDs returns.
        /// </summary>
        public DataTable ValidateSalesReceiptIds(int[] salesReceiptIds)
        {
            ResetParameters();
            // The ids are joined with commas and no spaces. For example, [12, 7, 30] becomes
            // "12,7,30", and an empty array becomes an empty string. A null array makes Select
            // throw ArgumentNullException.
            string[] arr = salesReceiptIds.Select(e => e.ToString()).ToArray();
            string strSalesReceiptIds = String.Join(",", arr);
            SetInputParameter("@SalesReceiptIds", SqlDbType.VarChar, strSalesReceiptIds);
            DataTable dTable = ExecuteDataTable("GCUSP_ValidateSalesReceiptIDs", CommandType.StoredProcedure);
            return dTable;
        }
        #endregion [R8.4] - [2014.01.14] - Booking Override - Grouping Sales Invoice off

        #region [R8.4] - [2014.01.15] - Booking Override - Validating Sales Receipt and Sales Invoice
        /// <summary>
        /// Checks a set of invoices against one receipt. The invoice ids are joined the same way as
        /// in ValidateSalesReceiptIds, and the receipt id is bound as its own integer.
        /// </summary>
        public DataTable ValidateSalesReceiptInvoices(int[] salesInvoiceIds, int saleReceiptID)
        {
            ResetParameters();
            string[] arr = salesInvoiceIds.Select(e => e.ToString()).ToArray();
            string strSalesInvoiceIds = String.Join(",", arr);
            SetInputParameter("@SalesInvoiceIDs", SqlDbType.VarChar, strSalesInvoiceIds);
            SetInputParameter("@SaleReceiptID", SqlDbType.Int, saleReceiptID);
            DataTable dTable = ExecuteDataTable("GCUSP_ValidateSalesReceiptInvoices", CommandType.StoredProcedure);
            return dTable;
        }
        #endregion

        #region [R8.3] - [2014.03.20] - Gym Site Booking Override

        /// <summary>
        /// The procedure's output is not read. The method returns true every time ExecuteNonQuery
        /// returns, so the true value carries no validation result.
        /// </summary>
        public bool ValidateSalesReceipt(int salesReceiptId)
        {
            ResetParameters();
            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptId);
            ExecuteNonQuery("GCUSP_ValidateSalesReceipt");
            return true;
        }
        #endregion

        /// <summary>
        /// Returns the procedure's table unchanged. An invoice with nothing remaining gives an
        /// empty table.
        /// </summary>
        public DataTable GetRemainingInvoicesForPartRefund(int salesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);
            DataTable table = ExecuteDataTable("GCUSP_GetRemainingInvoicesForPartRefund", CommandType.StoredProcedure);
            return table;
        }

        /// <summary>
        /// Uses the same single-parameter pattern as the part-refund query above. The table's
        /// columns come from the procedure.
        /// </summary>
        public DataTable GetLinkedBookingDetailsPartRefund(int salesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);
            DataTable table = ExecuteDataTable("GCUSP_GetLinkedBookingDetailsPartRefund", CommandType.StoredProcedure);
            return table;
        }

        /// <summary>
        /// Reads a scalar and narrows it to a byte before casting it to the enum. A null scalar
        /// converts to 0, and a DBNull makes Convert.ToByte throw. The cast accepts any byte, so a
        /// value of 3 gives status 3 even if the enum defines no such member.
        /// </summary>
        public Constants.SaleInvoice.SalesReceiptStatus GetSalesReceiptStatus(int salesReceiptId)
        {
            ResetParameters();
            SetInputParameter("@SalesReceiptId", SqlDbType.Int, salesReceiptId);

            byte status = Convert.ToByte(ExecuteScalar("GCUSP_GetSalesReceiptStatus"));
            return (Constants.SaleInvoice.SalesReceiptStatus)status;
        }

        /// <summary>
        /// Returns 0 in three cases: the procedure returns null, it returns DBNull, or any
        /// exception is thrown. Callers cannot tell "not found" from "failed" by the result alone.
        /// </summary>
        public int GetSalesReceiptMemberIdByExternalAudit(int externalAudit)
        {
            ResetParameters();
            SetInputParameter("@ExternalAudit", SqlDbType.Int, externalAudit);

            try
            {
                object result = ExecuteScalar("GCUSP_GetSalesReceiptMemberIdByExternalAudit");
                if (result is DBNull || result == null)
                {
                    return 0;
                }

                // The scalar read here is the value the method returns, despite the local
                // variable's name.
                int groupSaleCount = Convert.ToInt32(result);
                return groupSaleCount;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetSalesReceiptMemberIdByExternalAudit", ex);
                return 0;
            }
        }

        /// <summary>
        /// Uses -1 as the "no value" result, so that 0 stays a real indicator value. Null, DBNull
        /// and any exception all give -1, and the exception is logged first.
        /// </summary>
        public int GetCollectionInterfaceOfSubBySalesInvoiceId(int salesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);

            try
            {
                object result = ExecuteScalar("GCUSP_GetCollecInterfaceIndOfSubBySalesInvoiceId");
                if (result is DBNull || result == null)
                {
                    return -1;
                }

                int collecInterfaceInd = Convert.ToInt32(result);
                return collecInterfaceInd;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GCUSP_GetCollecInterfaceIndOfSubBySalesInvoiceId", ex);
                return -1;
            }
        }


        #region SalesInvoice Receipt

        /// <summary>
        /// The receipt must exist. With no rows, Rows[0] throws IndexOutOfRangeException.
        /// GetSalesInvoiceByID returns null in that case instead.
        /// </summary>
        public SalesReceipt GetSalesReceiptByID(int salesReceiptID)
        {
            this.ResetParameters();

            SetInputParameter("@SaleReceiptID", SqlDbType.Int, salesReceiptID);

            DataTable dTable = this.ExecuteDataTable("GCUSP_GetSalesReceiptByID", CommandType.StoredProcedure);

            SalesReceipt salesReceipt = SalesReceiptMap.Map(dTable.Rows[0]);

            return salesReceipt;
        }

        public List<SalesReceipt> GetSalesReceiptBySalesInvoiceID(int salesInvoiceID)
        {
            this.ResetParameters();

            SetInputParameter("@SaleInvoiceID", SqlDbType.Int, salesInvoiceID);

            DataTable dTable = this.ExecuteDataTable("GCUSP_GetSalesReceiptBySalesInvoiceID", CommandType.StoredProcedure);

            List<SalesReceipt> salesReceipts = new List<SalesReceipt>();
            
            foreach (DataRow dRow in dTable.Rows)
            {
                SalesReceipt salesReceipt = SalesReceiptMap.Map(dRow);
                salesReceipts.Add(salesReceipt);
            }

            return salesReceipts;
        }

        /// <summary>
        /// Binds every property of the receipt, including ID, so the caller supplies the id. The
        /// result is true whenever ExecuteNonQuery returns.
        /// </summary>
        public Boolean InsertSalesReceipt(SalesReceipt salesReceipt)
        {
            this.ResetParameters();

            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, salesReceipt.AccountTypeInd);
            // Each money value uses the same extended SetInputParameter overload with the
            // arguments 9, 18 and 2. Keep them identical across the amount parameters.
            SetInputParameter("@Amount", SqlDbType.Decimal, 9, salesReceipt.Amount, 18, 2);
            SetInputParameter("@ArchivingMemberId", SqlDbType.Int, salesReceipt.ArchivingMemberId);
            SetInputParameter("@ExternalAudit", SqlDbType.Int, salesReceipt.ExternalAudit);
            SetInputParameter("@ID", SqlDbType.Int, salesReceipt.ID);
            SetInputParameter("@LinkID", SqlDbType.Int, salesReceipt.LinkID);
            SetInputParameter("@LocationInd", SqlDbType.TinyInt, salesReceipt.LocationInd);
            SetInputParameter("@MemberID", SqlDbType.Int, salesReceipt.MemberID);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, salesReceipt.PaymentMethodID);
            SetInputParameter("@PCID", SqlDbType.SmallInt, salesReceipt.PCID);
            SetInputParameter("@ProcessedDate", SqlDbType.DateTime, salesReceipt.ProcessedDate);
            SetInputParameter("@ReceivedDate", SqlDbType.DateTime, salesReceipt.ReceivedDate);
            SetInputParameter("@Reference", SqlDbType.NVarChar, salesReceipt.Reference);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, salesReceipt.SiteID);
            // Unlike the update method, this method passes SplitDate through
            // GetSafeNullableDateTime before binding it.
            SetInputParameter("@SplitDate", SqlDbType.DateTime, GetSafeNullableDateTime(salesReceipt.SplitDate));
            SetInputParameter("@StatusInd", SqlDbType.TinyInt, salesReceipt.StatusInd);
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, salesReceipt.TypeInd);
            SetInputParameter("@UserID", SqlDbType.NVarChar, salesReceipt.UserID);

            ExecuteNonQuery("GCUSP_InsertSalesReceipt");

            return true;
        }

        /// <summary>
        /// Binds the same eighteen parameters as InsertSalesReceipt, so keep the two lists in step
        /// when adding a column. Here SplitDate is bound directly.
        /// </summary>
        public Boolean UpdateSalesReceipt(SalesReceipt salesReceipt)
        {
            this.ResetParameters();

            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, salesReceipt.AccountTypeInd);
            SetInputParameter("@Amount", SqlDbType.Decimal, 9, salesReceipt.Amount, 18, 2);
            SetInputParameter("@ArchivingMemberId", SqlDbType.Int, salesReceipt.ArchivingMemberId);
            SetInputParameter("@ExternalAudit", SqlDbType.Int, salesReceipt.ExternalAudit);
            SetInputParameter("@ID", SqlDbType.Int, salesReceipt.ID);
            SetInputParameter("@LinkID", SqlDbType.Int, salesReceipt.LinkID);
            SetInputParameter("@LocationInd", SqlDbType.TinyInt, salesReceipt.LocationInd);
            SetInputParameter("@MemberID", SqlDbType.Int, salesReceipt.MemberID);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, salesReceipt.PaymentMethodID);
            SetInputParameter("@PCID", SqlDbType.SmallInt, salesReceipt.PCID);
            SetInputParameter("@ProcessedDate", SqlDbType.DateTime, salesReceipt.ProcessedDate);
            SetInputParameter("@ReceivedDate", SqlDbType.DateTime, salesReceipt.ReceivedDate);
            SetInputParameter("@Reference", SqlDbType.NVarChar, salesReceipt.Reference);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, salesReceipt.SiteID);
            SetInputParameter("@SplitDate", SqlDbType.DateTime, salesReceipt.SplitDate);
            SetInputParameter("@StatusInd", SqlDbType.TinyInt, salesReceipt.StatusInd);
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, salesReceipt.TypeInd);
            SetInputParameter("@UserID", SqlDbType.NVarChar, salesReceipt.UserID);

            ExecuteNonQuery("GCUSP_UpdateSalesReceipt");

            return true;
        }

        /// <summary>
        /// Uses the DataTable overload of SalesReceiptsAllocationsMap.Map, which converts the whole
        /// result set in one call.
        /// </summary>
        public List<SalesReceiptsAllocations> GetSalesReceiptAllocationsBySaleReceiptID(int salesReceiptID)
        {
            this.ResetParameters();

            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptID);

            DataTable dTable = this.ExecuteDataTable("GCUSP_GetSalesReceiptAllocationsBySaleReceiptID", CommandType.StoredProcedure);

            List<SalesReceiptsAllocations> salesReceiptAllocations = SalesReceiptsAllocationsMap.Map(dTable);

            return salesReceiptAllocations;
        }


        public List<SalesReceiptsAllocations> GetSalesReceiptAllocationsBySaleInvoiceID(int saleInvoiceId)
        {
            this.ResetParameters();

            SetInputParameter("@SaleInvoiceId", SqlDbType.Int, saleInvoiceId);

            DataTable dTable = this.ExecuteDataTable("GCUSP_GetSalesReceiptAllocationsBySaleInvoiceID", CommandType.StoredProcedure);

            List<SalesReceiptsAllocations> salesReceiptAllocations = SalesReceiptsAllocationsMap.Map(dTable);

            return salesReceiptAllocations;
        }

        /// <summary>
        /// Binds the six allocation fields and returns true whenever ExecuteNonQuery returns. It
        /// sends no identity of its own, only the invoice and receipt ids.
        /// </summary>
        public Boolean InsertSalesReceiptAllocation(SalesReceiptsAllocations salesReceiptAllocation)
        {
            this.ResetParameters();
             
            SetInputParameter("@AmountAllocated", SqlDbType.Decimal, 9, salesReceiptAllocation.AmountAllocated, 18, 2);
            SetInputParameter("@DateAllocated", SqlDbType.DateTime, salesReceiptAllocation.DateAllocated);
            SetInputParameter("@PCID", SqlDbType.SmallInt, salesReceiptAllocation.PCID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesReceiptAllocation.SalesInvoiceID);            
            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptAllocation.SalesReceiptID);
            SetInputParameter("@UserID", SqlDbType.NVarChar, salesReceiptAllocation.UserID);

            ExecuteNonQuery("GCUSP_InsertSalesReceiptAllocation");

            return true;
        }

        /// <summary>
        /// Uses the same six parameters as InsertSalesReceiptAllocation, so changes to one list
        /// belong in the other.
        /// </summary>
        public Boolean UpdateSalesReceiptAllocation(SalesReceiptsAllocations salesReceiptAllocation)
        {
            this.ResetParameters();

            SetInputParameter("@AmountAllocated", SqlDbType.Decimal, 9, salesReceiptAllocation.AmountAllocated, 18, 2);
            SetInputParameter("@DateAllocated", SqlDbType.DateTime, salesReceiptAllocation.DateAllocated);
            SetInputParameter("@PCID", SqlDbType.SmallInt, salesReceiptAllocation.PCID);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesReceiptAllocation.SalesInvoiceID);
            SetInputParameter("@SalesReceiptID", SqlDbType.Int, salesReceiptAllocation.SalesReceiptID);
            SetInputParameter("@UserID", SqlDbType.NVarChar, salesReceiptAllocation.UserID);

            ExecuteNonQuery("GCUSP_UpdateSalesReceiptAllocation");

            return true;
        }

        #endregion


        #region SalesInvoice

        /// <summary>
        /// Joins the invoice ids into a comma-separated string, the same way as
        /// ValidateSalesReceiptIds. For example, [5, 9] becomes "5,9". Returns the procedure's
        /// table unchanged.
        /// </summary>
        public DataTable ValidateSalesInvoiceIds(int[] salesInvoiceIds)
        {
            ResetParameters();
            string[] arr = salesInvoiceIds.Select(e => e.ToString()).ToArray();
            string strSalesInvoiceIds = String.Join(",", arr);
            SetInputParameter("@SalesInvoiceIDs", SqlDbType.VarChar, strSalesInvoiceIds);
            DataTable dTable = ExecuteDataTable("GCUSP_ValidateSalesInvoiceIDs", CommandType.StoredProcedure);
            return dTable;
        }

        /// <summary>
        /// Returns null when no row matches and maps only the first row when several come back.
        /// Callers must check for null.
        /// </summary>
        public SalesInvoice GetSalesInvoiceByID(int salesInvoiceID)
        {
            this.ResetParameters();

            SalesInvoice si = null;

            SetInputParameter("@SaleInvoiceID", SqlDbType.Int, salesInvoiceID);

            DataTable dTable = this.ExecuteDataTable("GCUSP_GetSalesInvoiceById", CommandType.StoredProcedure);

            // Both a null table and an empty table leave si as null.
            if (dTable != null && dTable.Rows.Count > 0)
            {
                si = SalesInvoiceMap.Map(dTable.Rows[0]);
            }
            return si;
        }

        public List<SalesInvoice> GetSalesInvoicesBySaleLinkID(int salesInvoiceID)
        {
            this.ResetParameters();

            SetInputParameter("@SaleInvoiceID", SqlDbType.Int, salesInvoiceID);

            DataTable dTable = this.ExecuteDataTable("GCUSP_GetSalesInvoiceBySaleLinkId", CommandType.StoredProcedure);

            List<SalesInvoice> si = SalesInvoiceMap.Map(dTable);

            return si;
        }

        public List<SalesInvoice> GetLinkedInvoices(int salesInvoiceID)
        {
            this.ResetParameters();

            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceID);

            DataTable dTable = this.ExecuteDataTable("GCUSP_GetLinkedInvoices", CommandType.StoredProcedure);

            List<SalesInvoice> si = SalesInvoiceMap.Map(dTable);

            return si;
        }

        /// <summary>
        /// Binds every invoice column, including ID, and returns true whenever ExecuteNonQuery
        /// returns.
        /// </summary>
        public bool InsertSalesInvoice(SalesInvoice salesInvoice)
        {
           this.ResetParameters();

            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, salesInvoice.AccountTypeInd);
            SetInputParameter("@AmountCredited", SqlDbType.Decimal, 9, salesInvoice.AmountCredited, 18, 2);
            SetInputParameter("@AmountDiscounted", SqlDbType.Decimal, 9, salesInvoice.AmountDiscounted, 18, 2);
            SetInputParameter("@AmountPaid", SqlDbType.Decimal, 9, salesInvoice.AmountPaid, 18, 2);
            SetInputParameter("@AmountRefunded", SqlDbType.Decimal, 9, salesInvoice.AmountRefunded, 18, 2);
            SetInputParameter("@ArchivingMemberId", SqlDbType.Int, salesInvoice.ArchivingMemberId);
            SetInputParameter("@CollatedInvoiceID", SqlDbType.Int, salesInvoice.CollatedInvoiceID);
            SetInputParameter("@CorporateDiscountAmount", SqlDbType.Decimal, 9, salesInvoice.CorporateDiscountAmount, 18, 2);
            SetInputParameter("@DishonourBookingID", SqlDbType.Int, salesInvoice.DishonourBookingID);
            SetInputParameter("@DueDate", SqlDbType.DateTime, salesInvoice.DueDate);
            SetInputParameter("@ExternalAudit", SqlDbType.Int, salesInvoice.ExternalAudit);
            SetInputParameter("@ForMemberID", SqlDbType.Int, salesInvoice.ForMemberID);
            SetInputParameter("@ID", SqlDbType.Int, salesInvoice.ID);
            // Information is bound as NText, the only ntext parameter in this method.
            SetInputParameter("@Information", SqlDbType.NText, salesInvoice.Information);
            SetInputParameter("@InvoicePrintedDate", SqlDbType.DateTime, salesInvoice.InvoicePrintedDate);
            // LinkID is bound as NVarChar here, while the receipt methods bind their LinkID as
            // Int.
            SetInputParameter("@LinkID", SqlDbType.NVarChar, salesInvoice.LinkID);
            SetInputParameter("@LocationInd", SqlDbType.TinyInt, salesInvoice.LocationInd);
            SetInputParameter("@LoyaltyPoints", SqlDbType.Int, salesInvoice.LoyaltyPoints);
            SetInputParameter("@MemberID", SqlDbType.Int, salesInvoice.MemberID);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, salesInvoice.PaymentMethodID);
            SetInputParameter("@PCID", SqlDbType.SmallInt, salesInvoice.PCID);
            SetInputParameter("@ProFormaInd", SqlDbType.TinyInt, salesInvoice.ProFormaInd);
            SetInputParameter("@RaisedDate", SqlDbType.DateTime, salesInvoice.RaisedDate);
            SetInputParameter("@RaisedSiteID", SqlDbType.NVarChar, salesInvoice.RaisedSiteID);
            SetInputParameter("@Reference", SqlDbType.NVarChar, salesInvoice.Reference);
            SetInputParameter("@SaleLinkID", SqlDbType.Int, salesInvoice.SaleLinkID);
            SetInputParameter("@SaleModified", SqlDbType.TinyInt, salesInvoice.SaleModified);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, salesInvoice.SiteID);
            SetInputParameter("@StatusDate", SqlDbType.DateTime, salesInvoice.StatusDate);
            SetInputParameter("@StatusInd", SqlDbType.TinyInt, salesInvoice.StatusInd);
            SetInputParameter("@SubscriptionDiscountAmount", SqlDbType.Decimal, 9, salesInvoice.SubscriptionDiscountAmount, 18, 2);
            SetInputParameter("@Total", SqlDbType.Decimal, 9, salesInvoice.Total, 18, 2);
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, salesInvoice.TypeInd);
            SetInputParameter("@UserID", SqlDbType.NVarChar, salesInvoice.UserID);

            ExecuteNonQuery("GCUSP_InsertSalesInvoice");
            return true;
        }

        #endregion
    }
}
