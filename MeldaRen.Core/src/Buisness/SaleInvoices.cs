/*
 * Loads, filters and reshapes sale invoice records for members, bookings and subscriptions, and
 * builds receipt, ticket and refund views from rows that a data-access object returns. The class
 * is itself a list of SaleInvoice objects: most constructors fill it straight away from a data
 * query, and DueAfter, DueFrom, Arrears and RemoveVoidAndCreditSales then narrow it in place.
 * Other methods get their data object from GetSaleInvoicesData, which creates one on first use and
 * caches it, using the stored connection details when a server name was given. Detail and refund
 * methods flatten DataTable rows into entities, group them by invoice or sale link, and rebuild
 * invoice, product, payment and refund objects. The refund path runs GetRefundSummaryFromDataSet,
 * GetRefundDetailsFromSales and GetSaleRefundFromSummary in that order, since each step reads the
 * list the step before it filled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Constants.SaleInvoice;
using MeldaRen.Core.Constants.Members;
using MeldaRen.Core.Constants.Subscriptions;
using MeldaRen.Core.Utilities;
using SaleInvoiceLib = MeldaRen.Core.Data.SaleInvoices;
using MeldaRen.Core.Business;
using DataSet = System.Data.DataSet;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Being a List&lt;SaleInvoice&gt;, the instance holds the loaded invoices directly, so the
    /// filter methods below change the list the caller already holds instead of returning a new
    /// one.
    /// </summary>
    public class SaleInvoices : List<SaleInvoice>, ISalesInvoices, IBaseDataObject
    {
        /// <summary>
        /// Set only by the member-history constructor, from its saleInvoicesData argument; nothing
        /// else in this class reads it back.
        /// </summary>
        private ISaleInvoicesData SaleInvoicesData;
        /// <summary>
        /// Cached data object behind GetSaleInvoicesData. It is either injected through the
        /// single-argument constructor or created on first use; once set it is never replaced, so
        /// every later call shares it.
        /// </summary>
        private ISaleInvoicesData _SaleInvoicesData;
        /// <summary>
        /// Cached members data object behind GetMembersDataData, created on first use with the same
        /// connection rule as the sale invoices data object.
        /// </summary>
        private IMembersData _MembersData;
        /// <summary>
        /// Connection details, set only by the six-argument constructor. A null _serverName is what
        /// tells the lazy getters to use the parameterless data classes instead.
        /// </summary>
        string _dbName, _serverName, _userId, _password;
        bool _useTrustedSecurity;
        string _applicationName;



        /// <summary>
        /// Read-only view of the server name given to the connection constructor; null for every
        /// other constructor.
        /// </summary>
        public string ServerName
        {
            get
            {
                return _serverName;
            }
        }



        /// <summary>
        /// Read-only view of the database name given to the connection constructor; null for every
        /// other constructor.
        /// </summary>
        public string DbName
        {
            get
            {
                return _dbName;
            }
        }




        /// <summary>
        /// Default Constructor
        /// </summary>
        public SaleInvoices()
        {
        }

        /// <summary>
        /// Constructor used by SaleInvoice for Subscritpion Invoicing
        /// </summary>
        /// <param name="memberId"></param>
        public SaleInvoices(int subscriptionRef, int memberId)
        {
           
            // A new parameterless data object is made here, so this constructor never uses stored
            // connection details or an injected data object.
            var si = new MeldaRen.Core.Data.SaleInvoices();
            // The query is pinned to the Subscriptions type, so only subscription invoices for
            // this reference and member are loaded.
            foreach (var invoice in si.GetSaleInvoices(subscriptionRef, memberId, TypeInd.Subscriptions))
            {
                // The false argument is passed to SaleInvoice for every subscription invoice,
                // unlike the booking constructor below, which uses the one-argument SaleInvoice
                // constructor.
                this.Add(new SaleInvoice(invoice, false));
            }
        }

        /// <summary>
        /// Constructor used by SaleInvoice for Booking Invoicing
        /// </summary>
        /// <param name="memberId"></param>
        public SaleInvoices(int linkId, int memberId, TypeInd type)
        {
            
            // Like the subscription constructor, this loads through a fresh parameterless data
            // object, with the invoice type chosen by the caller rather than fixed.
            var si = new MeldaRen.Core.Data.SaleInvoices();
            foreach (var invoice in si.GetSaleInvoices(linkId, memberId, type))
            {
                // Each row becomes a SaleInvoice through the one-argument constructor, in the
                // order the data layer returns them.
                this.Add(new SaleInvoice(invoice));
            }
        }

        /// <summary>
        /// Constructor used by get invoice history list for given member
        /// </summary>
        public SaleInvoices(int memberId, StatusInd statusType):this(memberId,statusType,null,null)
        {
            
        }

        /// <summary>
        /// Forwards to the five-argument constructor with no injected data object, so a default
        /// data object is made there; the account type is passed on as a filter.
        /// </summary>
        public SaleInvoices(int memberId, StatusInd statusType, int accountTypeInd)
            : this(memberId, statusType, null, accountTypeInd)
        {

        }

        /// <summary>
        /// Forwards with the injected data object and no account type filter, so a test double or
        /// shared data object can be used for the history query.
        /// </summary>
        public SaleInvoices(int memberId, StatusInd statusType, ISaleInvoicesData saleInvoicesData)
            : this(memberId, statusType, saleInvoicesData, null)
        {

        }
        /// <summary>
        /// All three shorter member-history constructors end up here. includeDescription defaults
        /// to true and is handed to every SaleInvoice made below.
        /// </summary>
        public SaleInvoices(int memberId, StatusInd statusType,ISaleInvoicesData saleInvoicesData, int? accountTypeInd, bool includeDescription = true)
        {
            // The argument is kept as given, even when null; the fallback on the next line goes
            // only to a local variable.
            this.SaleInvoicesData = saleInvoicesData;
            // When no data object is supplied a parameterless one is made, so callers can pass
            // null and still get a working query.
            ISaleInvoicesData saleInvoiceData = saleInvoicesData ?? new MeldaRen.Core.Data.SaleInvoices();
            // A null accountTypeInd is passed to the data layer as is; the shorter constructors
            // use that when no account type filter is wanted.
            foreach (var invoice in saleInvoiceData.GetMemberInvoices(memberId, statusType, accountTypeInd))
            {
                // The same data object used for the query is handed to each SaleInvoice, so any
                // further loading those invoices do goes through it too.
                this.Add(new SaleInvoice(invoice, saleInvoiceData, includeDescription));
            }
        }


        /// <summary>
        /// Get all open invoices for a subset of members
        /// </summary>
        /// <param name="memberIds">member ids to query</param>
        /// <param name="statusType">sales invoice status type</param>
        public SaleInvoices(List<int> memberIds, StatusInd statusType)
        {
            // The member ids are turned into one string before the query, so the limit below
            // applies to the string's length, not to the number of ids.
            var memberIdsCsv = memberIds.ToCommaSeparatedString();
            
            // Any string of 3998 characters or more is rejected before the database is touched, so
            // the largest id count allowed depends on how many digits the ids have.
            if ( memberIdsCsv.Length >= 3998) 
                {
                throw new ArgumentOutOfRangeException("memberIds","List.Length too large");
                }


            // A parameterless data object is used here, whatever connection details or injected
            // data object the instance might have.
            var si = new MeldaRen.Core.Data.SaleInvoices();
            // The query takes the whole id string in one call and returns rows for every listed
            // member with the given status.
            var mds = si.GetMembersInvoices(memberIdsCsv, statusType);
            foreach (var md in mds)
            {
                this.Add(new SaleInvoice(md));
            }
        }


        /// <summary>
        /// Stores connection details only and loads nothing; the list stays empty until a caller
        /// adds to it, and the lazy getters use these values when they first build their data
        /// objects.
        /// </summary>
        public SaleInvoices(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Lazily creates and caches the sale invoices data object that the layout, ticket, detail
        /// and pass-through methods share, so one instance serves all calls on this object.
        /// </summary>
        internal ISaleInvoicesData GetSaleInvoicesData()
        {
            // After the first call, or when the single-argument constructor injected a data
            // object, the cached value is returned without checking connection details again.
            if (_SaleInvoicesData == null)
            {
                // A null server name means no connection constructor was used, so the data class's
                // own default connection is relied on.
                if (_serverName == null)
                    _SaleInvoicesData = new SaleInvoiceLib();
                else
                    _SaleInvoicesData = new SaleInvoiceLib(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }

            return _SaleInvoicesData;
        }

        /// <summary>
        /// Same lazy-cache rule as GetSaleInvoicesData, for the members data object used to check
        /// that a member id exists before detail queries.
        /// </summary>
        internal IMembersData GetMembersDataData()
        {
            if (_MembersData == null)
            {
                // The null server name test picks the default members data class, matching the
                // choice made for the sale invoices data object.
                if (_serverName == null)
                    _MembersData = new MeldaRen.Core.Data.Members();
                else
                    _MembersData = new MeldaRen.Core.Data.Members(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }

            return _MembersData;
        }
         

        /// <summary>
        /// Lets a caller supply the data object that GetSaleInvoicesData then returns; no invoices
        /// are loaded and no connection details are stored.
        /// </summary>
        public SaleInvoices(ISaleInvoicesData saleInvoicesData)
        {
            _SaleInvoicesData = saleInvoicesData;
        }
     
        /// <summary>
        /// returns list of invoices given invoice IDs
        /// </summary>
        /// <param name="invoiceList">List of invioce ids to return details</param>
        /// <returns></returns>
        public List<SaleInvoice> GetInvoiceListDetails(List<int> invoiceList)
        {
            // A newly made parameterless data object is used rather than GetSaleInvoicesData, so
            // stored connection details and an injected data object do not apply here.
            var si = new MeldaRen.Core.Data.SaleInvoices();
            var mds = si.GetInvoiceListDetails(invoiceList);
            // Each call builds a separate list; the instance's own contents are left untouched.
            var lstInvoices = new List<SaleInvoice>();
            foreach (var md in mds)
            {
                lstInvoices.Add(new SaleInvoice(md));
            }
            return lstInvoices;
        }


        /// <summary>
        /// Returns the same invoices as GetInvoiceListDetails, typed through the
        /// ISaleInvoiceService interface.
        /// </summary>
        public List<ISaleInvoiceService> GetInvoiceListDetailsTestable(List<int> invoiceList)
        {
            var invoiceItems = this.GetInvoiceListDetails(invoiceList);
            var result = new List<ISaleInvoiceService>();
            // GetInvoiceListDetails always builds a list, so this check only matters if that
            // method changes; with no results an empty list is returned.
            if (invoiceItems != null)
            {
                foreach (var invoice in invoiceItems)
                {
                    result.Add(invoice);

                }
            }
            return result;
        }

        /// <summary>
        /// Retrieves the list of unpaid Sale Invoices for a given member link
        /// </summary>
        public List<LinkUnpaidInvoiceDetails> GetUnpaidLinkSaleInvoices(int memberId, int forMemberId, DateTime dueDate)
        {
            // Direct pass-through to a new parameterless data object; the result is returned
            // unchanged.
            var data = new MeldaRen.Core.Data.SaleInvoices();
            return data.GetUnpaidLinkSaleInvoices(memberId, forMemberId, dueDate);
        }

        /// <summary>
        /// Keeps only invoices due strictly after the date, so one due on the date itself is
        /// removed. FindAll copies matches first so the list can be cleared and refilled safely.
        /// </summary>
        public void DueAfter(DateTime date)
        {
            var sales = this.FindAll(i => i.DueDate > date);
            this.Clear();
            this.AddRange(sales);
        }

        /// <summary>
        /// Unlike DueAfter this bound is inclusive, and voided invoices and credit notes are also
        /// dropped in the same pass.
        /// </summary>
        public void DueFrom(DateTime date)
        {
            var sales = this.FindAll
                            (
                                i => i.DueDate >= date
                                   && i.StatusInd != StatusInd.Void
                                   && i.StatusInd != StatusInd.Credit_Note
                            )
                           ;
            this.Clear();
            this.AddRange(sales);
        }

        /// <summary>
        /// DateTime.Today is midnight of the current local day, so an invoice due today is not
        /// counted as in arrears; only earlier due dates are kept.
        /// </summary>
        public void Arrears()
        {
            var sales = this.FindAll(i => i.DueDate < DateTime.Today);
            this.Clear();
            this.AddRange(sales);
        }

        /// <summary>
        /// Removes voided invoices and credit notes and keeps every other status, with no date
        /// condition.
        /// </summary>
        public void RemoveVoidAndCreditSales()
        {
            var sales = this.FindAll(i => i.StatusInd != StatusInd.Void
                                   && i.StatusInd != StatusInd.Credit_Note);
            this.Clear();
            this.AddRange(sales);
        }

        /// <summary>
        /// Any non-zero amount paid counts, negative amounts included; an empty list returns false.
        /// </summary>
        public bool AnyPaid()
        {
            foreach (var invoice in this)
            {
                if (invoice.AmountPaid != 0M)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the layout from the first row for the given PC id, or null when the data layer
        /// returns no table or no rows.
        /// </summary>
        public ReceiptLayout GetReceiptLayout(int pcId)
        {
            // Only negative ids are rejected here; zero and ids with no layout get through and
            // simply produce null.
            if (pcId < 0)
            {
                throw new ArgumentException("PC ID does not exist");
            }

            var saleInvoicesData = this.GetSaleInvoicesData();
            var receiptLayoutTable = saleInvoicesData.GetReceiptLayout(pcId);
            ReceiptLayout layout = null;

            // When the query returns several rows, only row 0 is read; the rest are ignored.
            if (receiptLayoutTable != null && receiptLayoutTable.Rows.Count > 0)
            {
                layout = new ReceiptLayout();
                // Text columns go through ToString, so a DBNull value there becomes an empty
                // string instead of throwing.
                layout.BitMap = receiptLayoutTable.Rows[0]["BitMap"].ToString();
                layout.Description = receiptLayoutTable.Rows[0]["Description"].ToString();
                layout.FooterText = receiptLayoutTable.Rows[0]["FooterText"].ToString();
                layout.HeaderText = receiptLayoutTable.Rows[0]["HeaderText"].ToString();
                // The numeric columns are converted with Convert, which throws on DBNull, so these
                // columns must hold values in every row returned.
                layout.HideTaxTotalsInd = Convert.ToInt16(receiptLayoutTable.Rows[0]["HideTaxTotalsInd"]);
                layout.Id = receiptLayoutTable.Rows[0]["Id"].ToString();
                layout.MemberUserFieldA = Convert.ToInt32(receiptLayoutTable.Rows[0]["MemberUserFieldA"]);
                layout.MemberUserFieldB = Convert.ToInt32(receiptLayoutTable.Rows[0]["MemberUserFieldB"]);
                // The stored integer is cast straight to ReceiptLayoutUserDetails; a number with
                // no matching enum member still converts without error.
                layout.UserDetail = (ReceiptLayoutUserDetails)Convert.ToInt32(receiptLayoutTable.Rows[0]["UserDetail"]);
            }

            return layout;
        }

        /// <summary>
        /// Same column mapping as GetReceiptLayout, applied to every row; with no table or no rows
        /// an empty list is returned, never null.
        /// </summary>
        public List<ReceiptLayout> GetAllReceiptLayout()
        {
            var saleInvoicesData = this.GetSaleInvoicesData();
            var receiptLayoutTable = saleInvoicesData.GetAllReceiptLayout();
            ReceiptLayout layout;
            var receiptLayoutList = new List<ReceiptLayout>();

            // The Rows.Count test only avoids building an empty loop; a null table is the case it
            // really guards against.
            if (receiptLayoutTable != null && receiptLayoutTable.Rows.Count > 0)
            {
                foreach (DataRow row in receiptLayoutTable.Rows)
                {
                    layout = new ReceiptLayout();
                    layout.BitMap = row["BitMap"].ToString();
                    layout.Description = row["Description"].ToString();
                    layout.FooterText = row["FooterText"].ToString();
                    layout.HeaderText = row["HeaderText"].ToString();
                    layout.HideTaxTotalsInd = Convert.ToInt16(row["HideTaxTotalsInd"]);
                    layout.Id = row["Id"].ToString();
                    layout.MemberUserFieldA = Convert.ToInt32(row["MemberUserFieldA"]);
                    layout.MemberUserFieldB = Convert.ToInt32(row["MemberUserFieldB"]);
                    layout.UserDetail = (ReceiptLayoutUserDetails)Convert.ToInt32(row["UserDetail"]);

                    receiptLayoutList.Add(layout);
                }
            }

            return receiptLayoutList;
        }

        /// <summary>
        /// Returns null when no table or no rows come back for the layout id; otherwise only the
        /// first row is used.
        /// </summary>
        public TicketLayout GetTicketLayout(string layoutId)
        {
            var saleInvoicesData = this.GetSaleInvoicesData();
            var ticketLayoutTable = saleInvoicesData.GetTicketLayout(layoutId);
            TicketLayout layout = null;

            if (ticketLayoutTable != null && ticketLayoutTable.Rows.Count > 0)
            {
                layout = new TicketLayout();
                layout.Id = ticketLayoutTable.Rows[0]["Id"].ToString();
                layout.Layout = ticketLayoutTable.Rows[0]["Data"].ToString();
                // A null Bitmap column becomes an empty path, so callers can test for an empty
                // string instead of null.
                layout.BitMapPath = ticketLayoutTable.Rows[0]["Bitmap"] == DBNull.Value ? string.Empty : ticketLayoutTable.Rows[0]["Bitmap"].ToString();
            }

            return layout;
        }

        /// <summary>
        /// returns list of placeholder data.
        /// </summary>
        /// <param name="memberId">this must be passed because the reservations for that member have top priority.</param>
        /// <param name="productId">unit of booking measure. this is requireds as only that product type can occupy limited slot capacity.</param>
        /// <param name="bookingId">booking's product type. this is requireds as only that product type can occupy limited slot capacity.</param>
        /// <param name="isMemberAlreadyLoaded">set to true if specified memberId was loaded in the terminal/ dashboard. it limits payments to only to that member.</param>
        /// <param name="salesInvoiceId">item data eg: used by FRD tablet for display, only to load recpt if same member placed order.</param>
        /// <param name="bookingRef">item data, only set to 'remote' value if order placed from FRD tablet else null</param>
        public TicketPlaceHoldersData GetPlaceHoldersData(int memberId, string productId, int bookingId,
            bool isMemberAlreadyLoaded = false, int? salesInvoiceId = null, int? bookingRef = null)
        {
            // Straight pass-through to the cached data object; all optional arguments keep their
            // defaults unless the caller sets them.
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.GetPlaceHoldersData(memberId, productId, bookingId, isMemberAlreadyLoaded,
                salesInvoiceId, bookingRef);
        }



        /// <summary>
        /// Updates the ticket counter
        /// </summary>
        /// <param name="bookingRefs"></param>
        /// <param name="productId"></param>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public bool UpdateTicketCounter(List<int> bookingRefs, List<string> productIds, int memberId, List<int> bookingIds)
        {
            // Pass-through to the cached data object. The three lists are handed over as given, so
            // any pairing between their items is up to the data layer.
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.UpdateTicketCounter(bookingRefs, productIds, memberId, bookingIds);
        }

        /// <summary>
        /// Flat shape of one detail row, which is one product line of one invoice. Header fields
        /// repeat on every row of an invoice and are read from its first row when invoices are
        /// rebuilt.
        /// </summary>
        private sealed class GetMembersInvoiceDetailsEntity
        {
            public string ProductID { get; set; }
            public int Quantity { get; set; }
            public decimal Amount { get; set; }
            public int ID { get; set; }
            public int MemberID { get; set; }
            public int ForMemberID { get; set; }
            public byte StatusInd { get; set; }
            public byte AccountTypeInd { get; set; }
            public byte TypeInd { get; set; }
            public DateTime DueDate { get; set; }
            public decimal AmountPaid { get; set; }
            public string Reference { get; set; }
            public decimal Total { get; set; }
            public string Description { get; set; }
            public int? SaleReceiptID { get; set; }
            public decimal TaxRate { get; set; }
            public string ProductDescription { get; set; }
            public DateTime StartDateTime { get; set; }
            public string ActivityDescription { get; set; }
            public string SubscriptionDesc { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime EndDate { get; set; }
            public MeldaRen.Core.Constants.Activity.ActivityType ActivityType { get; set; }
            public int Duration { get; set; }
            public int SaleLinkId { get; set; }
            public bool ReceiptInd { get; set; }
            public byte BookAllSlotsInd { get; set; }
            public byte ChargeProductsOnceInd { get; set; }
            public byte ProduceOneInvoiceInd { get; set; }
            public DateTime SessionStartDateTime { get; set; }
            public DateTime SessionEndDateTime { get; set; }
            public int SessionCount { get; set; }
            public int SessionNumber { get; set; }
            public DateTime SessionDateTime { get; set; }
            public int BookingId { get; set; }
            public string TicketLayout { get; set; }
            public int LinkId { get; set; }
            public bool IsBasketDiscount { get; set; }
            public string RefundReason { get; set; }
            public string NonMemberFirstName { get; set; }
            public string NonMemberLastName { get; set; }
            public byte AuxRecieptInd { get; set; }
            public int LoyaltyPoints { get; set; }
        }

        /// <summary>
        /// Holds the column names and the row-to-entity conversion. Names such as SalesReceiptID,
        /// SubcriptionDesc, SessionEndtDateTime and NonMemberFirstNames must match the result set's
        /// columns exactly.
        /// </summary>
        private sealed class GetMembersInvoiceDetailsMap
        {
            public static string PRODUCTID = "ProductID";
            public static string PRODUCTDESCRIPTION = "ProductDescription";
            public static string TAXRATE = "TaxRate";
            public static string QUANTITY = "Quantity";
            public static string AMOUNT = "Amount";
            public static string ID = "ID";
            public static string MEMBERID = "MemberID";
            public static string FORMEMBERID = "ForMemberID";
            public static string STATUSIND = "StatusInd";
            public static string ACCOUNTTYPEIND = "AccountTypeInd";
            public static string TYPEIND = "TypeInd";
            public static string DUEDATE = "DueDate";
            public static string AMOUNTPAID = "AmountPaid";
            public static string REFERENCE = "Reference";
            public static string TOTAL = "Total";
            public static string SALEDESC = "SaleDescription";
            public static string SALERECEIPTID = "SalesReceiptID";
            public static string SALELINKID = "SaleLinkID";

            public static string STARTDATETIME = "StartDateTime";
            public static string ACTIVITYDESCRIPTION = "ActivityDescription";
            public static string SUBCRIPTIONDESC = "SubcriptionDesc";
            public static string STARTDATE = "StartDate";
            public static string ENDDATE = "EndDate";
            public static string ACTIVITYTYPE = "ActivityType";
            public static string DURATION = "Duration";
            public static string RECEIPTIND = "ReceiptInd";
            public static string AUXRECEIPTIND = "AuxReceiptInd";
            public static string BOOKALLSLOTSIND = "BookAllSlotsInd";
            public static string CHARGEPRODUCTSONCEIND = "ChargeProductsOnceInd";
            public static string PRODUCEONEINVOICEIND = "ProduceOneInvoiceInd";
            public static string SESSIONSTARTDATETIME = "SessionStartDateTime";
            public static string SESSIONENDDATETIME = "SessionEndtDateTime";
            public static string SESSIONCOUNT = "SessionCount";
            public static string SESSIONNUMBER = "SessionNumber";
            public static string SESSIONDATETIME = "SessionDateTime";
            public static string BookingId = "BookingId";
            public static string TicketLayout = "TicketLayout";
            public static string LinkId = "LinkId";
            public static string BasketDiscountSales = "BasketDiscountSales";
            public static string REFUNDREASON = "RefundReason";
            public static string NON_MEMBER_FIRST_NAME = "NonMemberFirstNames";
            public static string NON_MEMBER_LAST_NAME = "NonMemberLastName";
            public static string LOYALTY_POINTS = "LoyaltyPoints";
            public static string PRODUCT_TYPE_IND = "ProductTypeInd";

            /// <summary>
            /// Columns read without a Contains check (ID, MemberID, ForMemberID, ProductID,
            /// StatusInd, AccountTypeInd, TypeInd, DueDate, AmountPaid, Reference, Total,
            /// SaleDescription, SalesReceiptID, ReceiptInd, Quantity, Amount) must exist in every
            /// table passed in, or the indexer throws; the others fall back to defaults when the
            /// column is absent.
            /// </summary>
            public static GetMembersInvoiceDetailsEntity Map(DataRow row)
            {
                var dataObject = new GetMembersInvoiceDetailsEntity()
                {
                    ID = Convert.ToInt32(row[ID]),
                    MemberID = Convert.ToInt32(row[MEMBERID]),
                    ForMemberID = Convert.ToInt32(row[FORMEMBERID]),
                    ProductID = Convert.ToString(row[PRODUCTID])
                };

                // A null quantity or amount becomes zero, so a line with no price still maps
                // rather than failing.
                dataObject.Quantity = row.IsNull(QUANTITY) ? 0 : Convert.ToInt32(row[QUANTITY]);
                dataObject.Amount = row.IsNull(AMOUNT) ? Decimal.Zero : Convert.ToDecimal(row[AMOUNT]);
                // These conversions have no null check, so a DBNull in StatusInd, AccountTypeInd,
                // TypeInd, AmountPaid or Total throws.
                dataObject.StatusInd = Convert.ToByte(row[STATUSIND]);
                dataObject.AccountTypeInd = Convert.ToByte(row[ACCOUNTTYPEIND]);
                dataObject.TypeInd = Convert.ToByte(row[TYPEIND]);
                dataObject.DueDate = row[DUEDATE] == DBNull.Value
                                         ? DateTime.MinValue
                                         : Convert.ToDateTime(row[DUEDATE])
                                         ;
                dataObject.AmountPaid = Convert.ToDecimal(row[AMOUNTPAID]);
                dataObject.Reference = row.IsNull(REFERENCE) ? String.Empty : Convert.ToString(row[REFERENCE]);
                dataObject.Total = Convert.ToDecimal(row[TOTAL]);
                // Optional columns use the pattern "column missing or null gives the default", so
                // one mapper serves result sets with different column lists.
                dataObject.TaxRate = !row.Table.Columns.Contains(TAXRATE) ? Decimal.Zero : row.IsNull(TAXRATE) ? Decimal.Zero : Convert.ToDecimal(row[TAXRATE]);
                dataObject.Description = row.IsNull(SALEDESC) ? String.Empty : Convert.ToString(row[SALEDESC]);
                dataObject.ProductDescription = !row.Table.Columns.Contains(PRODUCTDESCRIPTION) ? String.Empty : Convert.ToString(row[PRODUCTDESCRIPTION]);
                dataObject.SaleReceiptID = !row.IsNull(SALERECEIPTID) ? Convert.ToInt32(row[SALERECEIPTID]) : (int?)null;
                dataObject.StartDateTime = !row.Table.Columns.Contains(STARTDATETIME) ? DateTime.MinValue : row.IsNull(STARTDATETIME) ? DateTime.MinValue : Convert.ToDateTime(row[STARTDATETIME]);
                dataObject.ActivityDescription = !row.Table.Columns.Contains(ACTIVITYDESCRIPTION) ? String.Empty : Convert.ToString(row[ACTIVITYDESCRIPTION]);
                dataObject.StartDate = !row.Table.Columns.Contains(STARTDATE) ? DateTime.MinValue : row.IsNull(STARTDATE) ? DateTime.MinValue : Convert.ToDateTime(row[STARTDATE]);
                dataObject.EndDate = !row.Table.Columns.Contains(ENDDATE) ? DateTime.MinValue : row.IsNull(ENDDATE) ? DateTime.MinValue : Convert.ToDateTime(row[ENDDATE]);
                dataObject.SubscriptionDesc = !row.Table.Columns.Contains(SUBCRIPTIONDESC) ? string.Empty : Convert.ToString(row[SUBCRIPTIONDESC]);
                // A missing or null activity type becomes -1 cast to the enum, a value callers can
                // test for as "not set".
                dataObject.ActivityType = (MeldaRen.Core.Constants.Activity.ActivityType)(row.Table.Columns.Contains(ACTIVITYTYPE) ? (!row.IsNull(ACTIVITYTYPE) ? Convert.ToInt16(row[ACTIVITYTYPE]) : (Int16)(-1)) : (Int16)(-1));
                dataObject.Duration = row.Table.Columns.Contains(DURATION) ? !row.IsNull(DURATION) ? Convert.ToInt16(row[DURATION]) : (Int16)0 : (Int16)0;
                dataObject.SaleLinkId = !row.Table.Columns.Contains(SALELINKID) ? 0 : row.IsNull(SALELINKID) ? 0 : Convert.ToInt32(row[SALELINKID]);
                // Any non-zero byte maps to true and zero or null to false; for example a stored 2
                // gives true.
                dataObject.ReceiptInd = (row.IsNull(RECEIPTIND) ? 0 : Convert.ToByte(row[RECEIPTIND]) == 0 ? 0 : 1) == 1;
                dataObject.BookAllSlotsInd = row.Table.Columns.Contains(BOOKALLSLOTSIND) ? row.IsNull(BOOKALLSLOTSIND) ? (Byte)0 : Convert.ToByte(row[BOOKALLSLOTSIND]) : (Byte)0;
                dataObject.AuxRecieptInd = row.Table.Columns.Contains(AUXRECEIPTIND) ? row.IsNull(AUXRECEIPTIND) ? (Byte)0 : Convert.ToByte(row[AUXRECEIPTIND]) : (Byte)0;
                dataObject.ChargeProductsOnceInd = row.Table.Columns.Contains(CHARGEPRODUCTSONCEIND) ? row.IsNull(CHARGEPRODUCTSONCEIND) ? (Byte)0 : Convert.ToByte(row[CHARGEPRODUCTSONCEIND]) : (Byte)0;
                dataObject.ProduceOneInvoiceInd = row.Table.Columns.Contains(PRODUCEONEINVOICEIND) ? row.IsNull(PRODUCEONEINVOICEIND) ? (Byte)0 : Convert.ToByte(row[PRODUCEONEINVOICEIND]) : (Byte)0;
                dataObject.SessionStartDateTime = !row.Table.Columns.Contains(SESSIONSTARTDATETIME) ? DateTime.MinValue : row.IsNull(SESSIONSTARTDATETIME) ? DateTime.MinValue : Convert.ToDateTime(row[SESSIONSTARTDATETIME]);
                dataObject.SessionEndDateTime = !row.Table.Columns.Contains(SESSIONENDDATETIME) ? DateTime.MinValue : row.IsNull(SESSIONENDDATETIME) ? DateTime.MinValue : Convert.ToDateTime(row[SESSIONENDDATETIME]);
                dataObject.SessionCount = !row.Table.Columns.Contains(SESSIONCOUNT) ? 0 : row.IsNull(SESSIONCOUNT) ? 0 : Convert.ToInt32(row[SESSIONCOUNT]);
                dataObject.SessionNumber = !row.Table.Columns.Contains(SESSIONNUMBER) ? 0 : row.IsNull(SESSIONNUMBER) ? 0 : Convert.ToInt32(row[SESSIONNUMBER]);
                dataObject.SessionDateTime = !row.Table.Columns.Contains(SESSIONDATETIME) ? DateTime.MinValue : row.IsNull(SESSIONDATETIME) ? DateTime.MinValue : Convert.ToDateTime(row[SESSIONDATETIME]);
                dataObject.TicketLayout = !row.Table.Columns.Contains(TicketLayout) ? string.Empty : row.IsNull(TicketLayout) ? string.Empty : Convert.ToString(row[TicketLayout]);
                dataObject.BookingId = !row.Table.Columns.Contains(BookingId) ? 0 : row.IsNull(BookingId) ? 0 : Convert.ToInt32(row[BookingId]);
                dataObject.LinkId = !row.Table.Columns.Contains(LinkId) ? 0 : row.IsNull(LinkId) ? 0 : Convert.ToInt32(row[LinkId]);
                // A row is marked as a basket discount only when its BasketDiscountSales value
                // equals its own invoice ID; a missing or null column gives false.
                dataObject.IsBasketDiscount = row.Table.Columns.Contains(BasketDiscountSales) && !row.IsNull(BasketDiscountSales) &&
                                              Convert.ToInt32(row[BasketDiscountSales]) == Convert.ToInt32(row[ID]);
                dataObject.RefundReason = !row.Table.Columns.Contains(REFUNDREASON) ? string.Empty : Convert.ToString(row[REFUNDREASON]);
                dataObject.NonMemberFirstName = !row.Table.Columns.Contains(NON_MEMBER_FIRST_NAME) ? string.Empty : Convert.ToString(row[NON_MEMBER_FIRST_NAME]);
                dataObject.NonMemberLastName = !row.Table.Columns.Contains(NON_MEMBER_LAST_NAME) ? string.Empty : Convert.ToString(row[NON_MEMBER_LAST_NAME]);
                // The short-circuit order matters: the DBNull test is only reached when the column
                // exists, so a missing column gives 0 without throwing.
                dataObject.LoyaltyPoints = !row.Table.Columns.Contains(LOYALTY_POINTS) || row[LOYALTY_POINTS] == DBNull.Value ? 0 : Convert.ToInt32(row[LOYALTY_POINTS]);

                return dataObject;
            }

            /// <summary>
            /// Maps every row in table order with no filtering, so duplicate lines in the table
            /// stay duplicated in the result.
            /// </summary>
            public static List<GetMembersInvoiceDetailsEntity> Map(DataTable table)
            {
                var items = new List<GetMembersInvoiceDetailsEntity>();
                foreach (DataRow row in table.Rows)
                {
                    items.Add(Map(row));
                }
                return items;
            }

            /// <summary>
            /// This will eliminate duplicate sales invoice ids.
            /// </summary>
            /// <param name="table"></param>
            /// <returns></returns>
            public static List<GetMembersInvoiceDetailsEntity> MapRemoveDuplicateSalesInvoiceId(DataTable table)
            {
                // Rows are dropped when invoice id, product counter, quantity and product id all
                // match. Product id is compared without case. For each invoice id, every stored
                // entry is compared.
                var salesInvoiceIDWithProductCounterList = new List<SalesInvoiceIDWithProductCounter>();
                // Both lists grow together: a row is mapped and recorded only when no earlier kept
                // row has the same key, so the first row of a duplicate set wins.
                var items = new List<GetMembersInvoiceDetailsEntity>();
                foreach (DataRow row in table.Rows)
                {   
                    // The null-safe quantity is worked out once, so the comparison and the stored
                    // key both use the same value.
                    int quantity = row.IsNull(QUANTITY) ? 0 : Convert.ToInt32(row[QUANTITY]);
                    // A row with a null ProductCounter or ID throws here, since Convert.ToInt32 on
                    // DBNull is not allowed; the ProductCounter column must exist in this table.
                    if (IsDuplicateSalesInvoiceIdWithProductCounter(salesInvoiceIDWithProductCounterList, Convert.ToInt32(row[ID]),
                        Convert.ToInt32(row["ProductCounter"]), quantity, Convert.ToString(row[PRODUCTID])))
                    {
                        // For example rows (invoice 5, counter 1, quantity 2, "abc") and (5, 1, 2,
                        // "ABC") give one entity, while (5, 1, 3, "abc") is kept as a separate
                        // line.
                        items.Add(Map(row));
                        var entity = new SalesInvoiceIDWithProductCounter()
                        {
                            SalesInvoiceId = Convert.ToInt32(row[ID]),
                            ProductCounter = Convert.ToInt32(row["ProductCounter"]),
                            ProductId = Convert.ToString(row[PRODUCTID]),
                            Quantity = quantity
                        };

                        salesInvoiceIDWithProductCounterList.Add(entity);
                    }
                    
                }
                return items;
            }

            /// <summary>
            /// Despite the name, true means "not a duplicate, keep the row"; an empty or null key
            /// list always gives true.
            /// </summary>
            private static bool IsDuplicateSalesInvoiceIdWithProductCounter(List<SalesInvoiceIDWithProductCounter> salesInvoiceIDWithProductCounterList,
                int currentSalesInvoiceId, int currentProductCounter, int currentProductQuantity, string currentProductId)
            {
                bool returnBool = true;
                if (salesInvoiceIDWithProductCounterList != null && salesInvoiceIDWithProductCounterList.Count > 0)
                {
                    // Any stored entry of this invoice with the same product counter, quantity and
                    // product id marks the row as a duplicate.
                    var salesInvoiceIdEntity = salesInvoiceIDWithProductCounterList.Where(e => e.SalesInvoiceId == currentSalesInvoiceId
                        && e.ProductCounter == currentProductCounter
                        && e.Quantity == currentProductQuantity
                        && e.ProductId.ToLower() == currentProductId.ToLower()).FirstOrDefault();
                    // A match whose invoice id is zero or negative is not treated as a duplicate,
                    // so rows with such ids are all kept.
                    if (salesInvoiceIdEntity != null && salesInvoiceIdEntity.SalesInvoiceId > 0)
                    {
                        returnBool = false;
                    }
                }

                return returnBool;
            }
        }

        /// <summary>
        /// Gets products for given invoice and use flag to determine if it returns all products or only receipt products
        /// </summary>
        /// <param name="salesReceiptIds">Sale Receipt Id for which invoices needs to be created</param>
        /// <param name="returnAllProducts">Flag to decide whether it returns all products or only receipt products</param>
        /// <returns></returns>
        public List<SalesInvoice> GetMembersInvoiceDetails(int memberId, int salesReceiptId, bool returnAllProducts = false, bool accountForReceiptInd = false)
        {
            //Validate member id against the database

            if(memberId != 0)
            {
                // Only a non-zero member id is checked; zero skips the check and the query runs
                // without reference to any member.
                IMembersData objMemberRegistration = GetMembersDataData();
                var md = objMemberRegistration.Retrieve(memberId);
                // The retrieved record having MemberId 0 is read as "not found", and the method
                // stops before any invoice query.
                if (md.MemberId == 0)
                    throw new ArgumentException("Member with specified ID does not exist");
            }
             

            var invoices = new List<SalesInvoice>();
            var saleInvoicesData = this.GetSaleInvoicesData();

            // Looks up by receipt id with the Paid search type; the member id is not passed to
            // this query and only served for validation above.
            var dataTable = saleInvoicesData.GetMembersInvoiceDetailsBySalesReceiptId(SearchType.Paid, salesReceiptId);

           // The plain mapper is used here, so duplicate product rows reach the grouping below;
           // the by-invoice-id method uses the de-duplicating mapper instead.
           var listGetMembersInvoiceDetailsEntity =  GetMembersInvoiceDetailsMap.Map(dataTable);
            // GroupBy keeps invoices in the order their first row appears and keeps row order
            // within each invoice, so the header below comes from each invoice's earliest row.
            var groupedInvoices = listGetMembersInvoiceDetailsEntity.GroupBy(e => e.ID);

            foreach (var invoice in groupedInvoices)
            {
                // Grouping never yields an empty group, so indexing row 0 below is always
                // possible.
                var invoiceDetails = invoice.ToList<GetMembersInvoiceDetailsEntity>();

                var listOfInvoiceSaleReceiptIDs = new List<int>();
                var listOfProductIDs = new List<string>();
                var listOfInvoiceProducts = new List<SalesInvoiceProduct>();

                // Every header field is copied from the first row only; values that differ on
                // later rows of the same invoice are not looked at.
                var salesInvoice = new SalesInvoice()
                {
                    ID = invoice.Key,
                    MemberID = invoiceDetails[0].MemberID,
                    ForMemberID = invoiceDetails[0].ForMemberID,
                    AccountType = (AccountType)invoiceDetails[0].AccountTypeInd,
                    AmountPaid = invoiceDetails[0].AmountPaid,
                    Description = invoiceDetails[0].Description,
                    DueDate = invoiceDetails[0].DueDate,
                    SalesReference = invoiceDetails[0].Reference,
                    SalesStatus = (StatusInd)invoiceDetails[0].StatusInd,
                    SalesType = (TypeInd)invoiceDetails[0].TypeInd,
                    TotalPrice = invoiceDetails[0].Total,
                    StartDateTime = invoiceDetails[0].StartDateTime,
                    ActivityDescription = invoiceDetails[0].ActivityDescription,
                    SubscriptionDesc = invoiceDetails[0].SubscriptionDesc,
                    StartDate = invoiceDetails[0].StartDate,
                    EndDate = invoiceDetails[0].EndDate,
                    ActivityType = invoiceDetails[0].ActivityType,
                    Duration = invoiceDetails[0].Duration,
                    SaleLinkId = invoiceDetails[0].SaleLinkId,
                    BookAllSlotsInd = invoiceDetails[0].BookAllSlotsInd,
                    ChargeProductsOnceInd = invoiceDetails[0].ChargeProductsOnceInd,
                    ProduceOneInvoiceInd = invoiceDetails[0].ProduceOneInvoiceInd,
                    SessionStartDateTime = invoiceDetails[0].SessionStartDateTime,
                    SessionEndDateTime = invoiceDetails[0].SessionEndDateTime,
                    SessionCount = invoiceDetails[0].SessionCount,
                    SessionNumber = invoiceDetails[0].SessionNumber,
                    SessionDateTime = invoiceDetails[0].SessionDateTime,
                    BookingId = invoiceDetails[0].BookingId,
                    TicketLayout = invoiceDetails[0].TicketLayout,
                    LinkId = invoiceDetails[0].LinkId,
                    IsBasketDiscount = invoiceDetails[0].IsBasketDiscount,
                    RefundReason = invoiceDetails[0].RefundReason,
                    NonMemberFirstName = invoiceDetails[0].NonMemberFirstName,
                    NonMemberLastName = invoiceDetails[0].NonMemberLastName,
                    LoyaltyPoints = invoiceDetails[0].LoyaltyPoints
                };

                // Each row adds its receipt id to the invoice's receipt list once, and adds a
                // product according to the returnAllProducts flag.
                foreach (var invoiceDetail in invoiceDetails)
                {
                    // Receipt ids are kept distinct and in first-seen order; rows with no receipt
                    // id are skipped.
                    if (invoiceDetail.SaleReceiptID != null && !(listOfInvoiceSaleReceiptIDs.Contains((int)invoiceDetail.SaleReceiptID)))
                    {
                        listOfInvoiceSaleReceiptIDs.Add((int)invoiceDetail.SaleReceiptID);
                    }

                    // By default one product per distinct product id is kept, taken from its first
                    // row. For example rows A, A, B give products A and B; with returnAllProducts
                    // set they give A, A, B.
                    if (!returnAllProducts)
                    {
                        // The product id comparison is an exact, case-sensitive string match.
                        if (!listOfProductIDs.Contains(invoiceDetail.ProductID))
                        {
                            listOfProductIDs.Add(invoiceDetail.ProductID);

                            var salesInvoiceProduct = new SalesInvoiceProduct()
                            {
                                ProductID = invoiceDetail.ProductID,
                                Quantity = invoiceDetail.Quantity,
                                UnitPrice = invoiceDetail.Amount,
                                ProductDescription = invoiceDetail.ProductDescription,
                                TaxRate = invoiceDetail.TaxRate,
                                ReceiptInd = invoiceDetail.ReceiptInd,
                                AuxRecieptInd = invoiceDetail.AuxRecieptInd
                            };

                            listOfInvoiceProducts.Add(salesInvoiceProduct);
                        }
                    }
                    else
                    {
                        //Returns all the products
                        if (!listOfProductIDs.Contains(invoiceDetail.ProductID))
                        {
                            listOfProductIDs.Add(invoiceDetail.ProductID);
                        }

                        // Every row becomes its own product, so quantities for a repeated product
                        // id stay on separate lines rather than being added together.
                        var salesInvoiceProduct = new SalesInvoiceProduct()
                        {
                            ProductID = invoiceDetail.ProductID,
                            Quantity = invoiceDetail.Quantity,
                            UnitPrice = invoiceDetail.Amount,
                            ProductDescription = invoiceDetail.ProductDescription,
                            TaxRate = invoiceDetail.TaxRate,
                            ReceiptInd = invoiceDetail.ReceiptInd,
                            AuxRecieptInd = invoiceDetail.AuxRecieptInd
                        };

                        listOfInvoiceProducts.Add(salesInvoiceProduct);
                    }
                }

                // Products and receipt ids are attached only after all rows of the invoice have
                // been read.
                salesInvoice.Products = listOfInvoiceProducts;
                salesInvoice.SalesReceiptIDs = listOfInvoiceSaleReceiptIDs;
                invoices.Add(salesInvoice);
            }

            return invoices;
        }

        /// <summary>
        /// Gets products based on the member id and sales invoice id and is dependent on the return all products
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="salesInvoiceId"></param>
        /// <param name="returnAllProducts"></param>
        /// <returns></returns>
        public List<SalesInvoice> GetMembersInvoiceDetailsBySaleInvoiceId(int memberId, int saleInvoiceId, bool returnAllProducts = false, bool accountForReceiptInd = false)
        {
             // Same member check as the by-receipt method: only a non-zero id is checked, and an
             // unknown one throws before any query.
             if (memberId != 0)
             {
                 IMembersData objMemberRegistration = GetMembersDataData();
                 var md = objMemberRegistration.Retrieve(memberId);
                 if (md.MemberId == 0)
                     throw new ArgumentException("Member with specified ID does not exist");
             }


            var invoices = new List<SalesInvoice>();
            var saleInvoicesData = this.GetSaleInvoicesData();

            // Looks up by a single sales invoice id, so the grouping below normally yields at most
            // one invoice unless the data layer returns others.
            var dataTable = saleInvoicesData.GetMembersInvoiceDetailsBySalesInvoiceId(SearchType.Paid, saleInvoiceId);

            // The de-duplicating mapper drops repeated rows with the same invoice, product
            // counter, quantity and product id before grouping; the rest of this method matches
            // the by-receipt version.
            var listGetMembersInvoiceDetailsEntity = GetMembersInvoiceDetailsMap.MapRemoveDuplicateSalesInvoiceId(dataTable);
            var groupedInvoices = listGetMembersInvoiceDetailsEntity.GroupBy(e => e.ID);
     
            foreach (var invoice in groupedInvoices)
            {
                var invoiceDetails = invoice.ToList<GetMembersInvoiceDetailsEntity>();

                var listOfInvoiceSaleReceiptIDs = new List<int>();
                var listOfProductIDs = new List<string>();
                var listOfInvoiceProducts = new List<SalesInvoiceProduct>();

                var salesInvoice = new SalesInvoice()
                {
                    ID = invoice.Key,
                    MemberID = invoiceDetails[0].MemberID,
                    ForMemberID = invoiceDetails[0].ForMemberID,
                    AccountType = (AccountType)invoiceDetails[0].AccountTypeInd,
                    AmountPaid = invoiceDetails[0].AmountPaid,
                    Description = invoiceDetails[0].Description,
                    DueDate = invoiceDetails[0].DueDate,
                    SalesReference = invoiceDetails[0].Reference,
                    SalesStatus = (StatusInd)invoiceDetails[0].StatusInd,
                    SalesType = (TypeInd)invoiceDetails[0].TypeInd,
                    TotalPrice = invoiceDetails[0].Total,
                    StartDateTime = invoiceDetails[0].StartDateTime,
                    ActivityDescription = invoiceDetails[0].ActivityDescription,
                    SubscriptionDesc = invoiceDetails[0].SubscriptionDesc,
                    StartDate = invoiceDetails[0].StartDate,
                    EndDate = invoiceDetails[0].EndDate,
                    ActivityType = invoiceDetails[0].ActivityType,
                    Duration = invoiceDetails[0].Duration,
                    SaleLinkId = invoiceDetails[0].SaleLinkId,
                    BookAllSlotsInd = invoiceDetails[0].BookAllSlotsInd,
                    ChargeProductsOnceInd = invoiceDetails[0].ChargeProductsOnceInd,
                    ProduceOneInvoiceInd = invoiceDetails[0].ProduceOneInvoiceInd,
                    SessionStartDateTime = invoiceDetails[0].SessionStartDateTime,
                    SessionEndDateTime = invoiceDetails[0].SessionEndDateTime,
                    SessionCount = invoiceDetails[0].SessionCount,
                    SessionNumber = invoiceDetails[0].SessionNumber,
                    SessionDateTime = invoiceDetails[0].SessionDateTime,
                    BookingId = invoiceDetails[0].BookingId,
                    TicketLayout = invoiceDetails[0].TicketLayout,
                    LinkId = invoiceDetails[0].LinkId,
                    IsBasketDiscount = invoiceDetails[0].IsBasketDiscount,
                    RefundReason = invoiceDetails[0].RefundReason,
                    NonMemberFirstName = invoiceDetails[0].NonMemberFirstName,
                    NonMemberLastName = invoiceDetails[0].NonMemberLastName,
                    LoyaltyPoints = invoiceDetails[0].LoyaltyPoints
                };

                // Same product and receipt rules as the by-receipt method; because duplicates were
                // removed earlier, returnAllProducts here lists each distinct counter line once.
                foreach (var invoiceDetail in invoiceDetails)
                {
                    if (invoiceDetail.SaleReceiptID != null && !(listOfInvoiceSaleReceiptIDs.Contains((int)invoiceDetail.SaleReceiptID)))
                    {
                        listOfInvoiceSaleReceiptIDs.Add((int)invoiceDetail.SaleReceiptID);
                    }

                    // With the flag off, rows sharing a product id but with different counters
                    // collapse to the first one's quantity and price.
                    if (!returnAllProducts)
                    {
                        if (!listOfProductIDs.Contains(invoiceDetail.ProductID))
                        {
                            listOfProductIDs.Add(invoiceDetail.ProductID);

                            var salesInvoiceProduct = new SalesInvoiceProduct()
                            {
                                ProductID = invoiceDetail.ProductID,
                                Quantity = invoiceDetail.Quantity,
                                UnitPrice = invoiceDetail.Amount,
                                ProductDescription = invoiceDetail.ProductDescription,
                                TaxRate = invoiceDetail.TaxRate,
                                ReceiptInd = invoiceDetail.ReceiptInd,
                                AuxRecieptInd = invoiceDetail.AuxRecieptInd
                            };

                            listOfInvoiceProducts.Add(salesInvoiceProduct);
                        }
                    }
                    else
                    {
                        //Returns all the products
                        if (!listOfProductIDs.Contains(invoiceDetail.ProductID))
                        {
                            listOfProductIDs.Add(invoiceDetail.ProductID);
                        }

                        var salesInvoiceProduct = new SalesInvoiceProduct()
                        {
                            ProductID = invoiceDetail.ProductID,
                            Quantity = invoiceDetail.Quantity,
                            UnitPrice = invoiceDetail.Amount,
                            ProductDescription = invoiceDetail.ProductDescription,
                            TaxRate = invoiceDetail.TaxRate,
                            ReceiptInd = invoiceDetail.ReceiptInd,
                            AuxRecieptInd = invoiceDetail.AuxRecieptInd
                        };

                        listOfInvoiceProducts.Add(salesInvoiceProduct);
                    }
                }

                salesInvoice.Products = listOfInvoiceProducts;
                salesInvoice.SalesReceiptIDs = listOfInvoiceSaleReceiptIDs;
                invoices.Add(salesInvoice);
            }

            return invoices;
        }

        /// <summary>
        /// Get the print receipt details (payment and sales details) for the list of sales receipt ids
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="salesReceiptIds"></param>
        /// <param name="returnAllProducts"></param>
        /// <returns></returns>
        public PrintReceiptDetails GetMembersInvoiceDetails(int memberId, List<int> salesReceiptIds, bool returnAllProducts = false, bool accountForReceiptInd = false)
        {
            // The cached data object is read once and used for every receipt lookup in the loop.
            var saleInvoiceData = this.GetSaleInvoicesData();
            var receiptDetails = new PrintReceiptDetails
                                     {
                                         Payments =
                                             new List<SaleReceiptPaymentDetails>(),
                                         Invoices =
                                             new List<SalesInvoice>()
                                     };

            // Each receipt id gets its own detail query and receipt lookup, so a repeated id in
            // the list gives duplicate invoices and payments.
            foreach (var id in salesReceiptIds)
            {
                // The member check inside this call runs again on every pass, so an unknown member
                // id throws on the first receipt.
                var salesInvoices = GetMembersInvoiceDetails
                    (
                        memberId
                      , id
                      , returnAllProducts
                      , accountForReceiptInd
                    );

                // The receipt lookup result is read without a null check, so every id must have a
                // receipt record.
                var salesReceipt = saleInvoiceData.GetSalesReceiptByID(id);

                // A payment counts as a cashless top-up when the receipt's account type is 1 and
                // its status is 0; those two numbers are the only test.
                var paymentDetails = new SaleReceiptPaymentDetails
                                         {
                                             PaymentMethodId = salesReceipt.PaymentMethodID,
                                             PaymentMethodDescription = salesReceipt.PaymentMethodDescription,
                                             Amount = salesReceipt.Amount,
                                             IsCashlessTopUp = (salesReceipt.AccountTypeInd == 1 &&
                                                                salesReceipt.StatusInd == 0)
                                         };

                receiptDetails.Invoices.AddRange(salesInvoices);
                receiptDetails.Payments.Add(paymentDetails);
            }

            return receiptDetails;
        }

        /// <summary>
        /// Get the print receipt details (payment and sales details) for the list of sales Invoice ids
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="salesReceiptIds"></param>
        /// <param name="returnAllProducts"></param>
        /// <returns></returns>
        public PrintReceiptDetails GetMembersInvoiceDetailsBySalesInvoiceId
            (
                int memberID
              , List<int> salesInvoiceIds
              , bool returnAllProducts = false
              , bool accountForReceiptInd = false
            )
        {
            // Unlike the by-receipt version, payments here come from every receipt linked to each
            // invoice, and a shared receipt can show up under several invoices.
            var saleInvoiceData = this.GetSaleInvoicesData();
            var receiptDetails = new PrintReceiptDetails
            {
                Payments =
                    new List<SaleReceiptPaymentDetails>(),
                Invoices =
                    new List<SalesInvoice>()
            };
            // Receipt ids already turned into payments, shared across all invoices in this call so
            // ShallAddInPayments can see earlier ones.
            List<int> salesReceiptIdsList = new List<int>();

            // Invoices are processed in list order, and each one's invoices are added even when it
            // has no linked receipts.
            foreach (var id in salesInvoiceIds)
            {
                var salesInvoices = GetMembersInvoiceDetailsBySaleInvoiceId
                    (
                        memberID
                      , id
                      , returnAllProducts
                      , accountForReceiptInd
                    );

                // A null or empty receipt list just adds no payments for this invoice.
                var salesReceiptList = saleInvoiceData.GetSalesReceiptBySalesInvoiceID(id);
                
                if (salesReceiptList != null && salesReceiptList.Count > 0)
                {
                    foreach (var salesReceipt in salesReceiptList)
                    {
                        // Only a repeated cashless top-up is skipped. For example receipt 7
                        // (status 0, account type 1) linked to invoices 1 and 2 is paid once,
                        // while a repeated receipt with any other status is added again.
                        if (ShallAddInPayments(salesReceiptIdsList, salesReceipt.ID, salesReceipt.StatusInd, salesReceipt.AccountTypeInd))
                        {
                            var paymentDetails = new SaleReceiptPaymentDetails
                            {
                                PaymentMethodId = salesReceipt.PaymentMethodID,
                                PaymentMethodDescription = salesReceipt.PaymentMethodDescription,
                                Amount = salesReceipt.Amount,
                                IsCashlessTopUp = (salesReceipt.AccountTypeInd == 1 &&
                                                   salesReceipt.StatusInd == 0)
                            };
                            salesReceiptIdsList.Add(salesReceipt.ID);
                            receiptDetails.Payments.Add(paymentDetails);
                        }
                    }
                }

                // Invoices are appended after their payments, so both lists follow the order of
                // salesInvoiceIds.
                receiptDetails.Invoices.AddRange(salesInvoices);
            }

            return receiptDetails;
        }

        /// <summary>
        /// Returns false only when the receipt id is already in the list and the receipt is a
        /// cashless top-up (status 0, account type 1); a new id or any other status gives true.
        /// </summary>
        private bool ShallAddInPayments(List<int> salesReceiptIds, int currentSalesReceiptId, int currentItemStatusInd, int currentItemAccountTypeInd)
        {
            bool returnBool = true;
            if (salesReceiptIds != null && salesReceiptIds.Count > 0)
            {
                bool matchSalesReceiptId = salesReceiptIds.Contains(currentSalesReceiptId);
                if (matchSalesReceiptId)
                {
                    // A status of 0 with account type 1 is the same pair the payment builders use
                    // to set IsCashlessTopUp.
                    if (currentItemStatusInd == 0 && currentItemAccountTypeInd == 1)
                    {
                        returnBool = false;
                    }
                }
            }
            return returnBool;
        }

        /// <summary>
        /// Pass-through to the cached data object; the list returned by the data layer is handed
        /// back unchanged.
        /// </summary>
        public List<SalesInvoice> GetInvoicingAccountInvoices(int invoiceId)
        {
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.GetInvoicingAccountInvoices(invoiceId);
        }


        /// <summary>
        /// Gives true when the receipt exists with a positive id and account type 1; otherwise
        /// false.
        /// </summary>
        public bool IsCashlessReceipt(int salesReceiptid)
        {
            var saleInvoiceData = this.GetSaleInvoicesData();
            var salesReceipt = saleInvoiceData.GetSalesReceiptByID(salesReceiptid);

            var cashlessReceipt = false;
            // A null receipt or one with id zero or below counts as not found and gives false
            // rather than throwing.
            if (salesReceipt != null && salesReceipt.ID > 0)
            {
                cashlessReceipt = salesReceipt.AccountTypeInd == 1;
            }
            return cashlessReceipt;
        }

        /// <summary>
        /// Retrieve the sales invoice ids for the provided sales links ids
        /// </summary>
        /// <param name="saleLinkIdsCsv"></param>
        /// <returns></returns>
        public List<int> GetSalesInvoiceIdBySaleLinkId(string saleLinkIdsCsv)
        {
            // The sale link ids are passed as one comma-separated string, built by the caller, to
            // the cached data object.
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.GetSalesInvoiceIdBySaleLinkId(saleLinkIdsCsv);
        }

        /// <summary>
        /// Retrieve the sales invoice ids for the provided sales links ids
        /// </summary>
        /// <param name="saleLinkIdsCsv"></param>
        /// <returns></returns>
        public List<int> GetSalesInvoiceIdByLinkIdForTypeInd(string saleLinkIdsCsv, int typeInd)
        {
            // Same as the sale-link lookup, with the results narrowed by the given type number
            // inside the data layer.
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.GetSalesInvoiceIdByLinkIdForTypeInd(saleLinkIdsCsv, typeInd);
        }

        /// <summary>
        /// Gets products for given member over given range of sales date.
        /// </summary>
        /// <param name="memberID">Member Id</param>
        /// <param name="dateFrom">Sales From Date</param>
        /// <param name="dateTo">Sales To Date</param>
        /// <returns></returns>
        public List<SalesInvoice> GetMembersInvoiceDetails(int memberId, DateTime dateFrom, DateTime dateTo, SearchDateType dateSearchType, SearchType typesToInclude, string productId)
        {
            //check for hard failure.
            if (memberId != 0)
            {
                // As in the other detail methods, only a non-zero member id is checked against
                // stored members.
                IMembersData objMemberRegistration = GetMembersDataData();
                var md = objMemberRegistration.Retrieve(memberId);
                if (md.MemberId == 0)
                    throw new ArgumentException("Member with specified ID does not exist");
            }

            
            // Equal dates are allowed, so a one-day range passes; only a start later than the end
            // throws.
            if (DateTime.Compare(dateFrom, dateTo) > 0)
            {
                throw new ArgumentException("Date From cannot be greator than Date To");
            }

            // An empty or null product id skips this check, and the query then runs without a
            // product filter.
            if (!string.IsNullOrEmpty(productId))
            {
                MeldaRen.Core.Data.Products objProduct = new MeldaRen.Core.Data.Products();
                // Rows returned by this validation are treated as ids that do not exist, so any
                // row at all makes the method throw.
                DataTable dt = objProduct.ValidateProductIds(new[] { productId });
                if (dt != null && dt.Rows.Count > 0)
                {
                    throw new ArgumentException(string.Format("Product ID : {0} does not exist", productId));
                }
            }
            
            

            var invoices = new List<SalesInvoice>();
            // Picks the data object with the same server-name rule as GetSaleInvoicesData but
            // builds a new one each call instead of using the cache.
            var saleInvoicesData = _serverName == null
                ? new MeldaRen.Core.Data.SaleInvoices()
                : new MeldaRen.Core.Data.SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);

            

            var dataTable = saleInvoicesData.GetMembersInvoiceDetails(memberId, dateFrom, dateTo, dateSearchType, typesToInclude, productId);
    

            // The plain mapper is used, so duplicate rows are collapsed only by the distinct
            // product id check below.
            var listGetMembersInvoiceDetailsEntity = GetMembersInvoiceDetailsMap.Map(dataTable);
            var groupedInvoices = listGetMembersInvoiceDetailsEntity.GroupBy(e => e.ID);
     
            foreach (var invoice in groupedInvoices)
            {
                var invoiceDetails = invoice.ToList<GetMembersInvoiceDetailsEntity>();

                var listOfInvoiceSaleReceiptIDs = new List<int>();
                var listOfProductIDs = new List<string>();
                var listOfInvoiceProducts = new List<SalesInvoiceProduct>();

                // This header carries fewer fields than the other detail methods: no activity,
                // session, booking or refund values are copied.
                var salesInvoice = new SalesInvoice()
                {
                    ID = invoice.Key,
                    MemberID = invoiceDetails[0].MemberID,
                    ForMemberID = invoiceDetails[0].ForMemberID,
                    AccountType = (AccountType)invoiceDetails[0].AccountTypeInd,
                    AmountPaid = invoiceDetails[0].AmountPaid,
                    Description = invoiceDetails[0].Description,
                    DueDate = invoiceDetails[0].DueDate,
                    SalesReference = invoiceDetails[0].Reference,
                    SalesStatus = (StatusInd)invoiceDetails[0].StatusInd,
                    SalesType = (TypeInd)invoiceDetails[0].TypeInd,
                    TotalPrice = invoiceDetails[0].Total
                };

                foreach (var invoiceDetail in invoiceDetails)
                {
                    if (invoiceDetail.SaleReceiptID != null && !(listOfInvoiceSaleReceiptIDs.Contains((int)invoiceDetail.SaleReceiptID)))
                    {
                        listOfInvoiceSaleReceiptIDs.Add((int)invoiceDetail.SaleReceiptID);
                    }

                    // Products are always distinct by id here, with no returnAllProducts option;
                    // the first row for each id supplies quantity and unit price.
                    if (!listOfProductIDs.Contains(invoiceDetail.ProductID))
                    {
                        listOfProductIDs.Add(invoiceDetail.ProductID);

                        // Only id, quantity and unit price are set, so description, tax rate and
                        // receipt flags keep the SalesInvoiceProduct defaults.
                        var salesInvoiceProduct = new SalesInvoiceProduct()
                        {
                            ProductID = invoiceDetail.ProductID,
                            Quantity = invoiceDetail.Quantity,
                            UnitPrice = invoiceDetail.Amount
                        };

                        listOfInvoiceProducts.Add(salesInvoiceProduct);
                    }
                }

                salesInvoice.Products = listOfInvoiceProducts;
                salesInvoice.SalesReceiptIDs = listOfInvoiceSaleReceiptIDs;
                invoices.Add(salesInvoice);
            }

            return invoices;
        }

        /// <summary>
        /// Pass-through that writes through the cached data object; the invoice ids arrive as one
        /// comma-separated string built by the caller.
        /// </summary>
        public void AddSalesReceiptAllocationsAdditionalDetails(string salesInvoiceIdsCsv, int memberId)
        {
            var saleInvoicesData = this.GetSaleInvoicesData();
            saleInvoicesData.InsertSalesReceiptAllocationsAdditionalDetails(salesInvoiceIdsCsv, memberId);
        }

        /// <summary>
        /// Pass-through read through the cached data object, returning whatever id list the data
        /// layer builds for the invoice and receipt pair.
        /// </summary>
        public List<int> GetSalesInvoiceIdFromSalesReceiptAllocationAdditionalDetails(int salesInvoiceId, int salesReceiptId)
        {
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.GetSalesInvoiceIdFromSalesReceiptAllocationAdditionalDetails(salesInvoiceId, salesReceiptId);
        }

        /// <summary>
        /// Credit Member
        /// </summary>
        /// <param name="salesReceiptID"></param>
        /// <param name="type"></param>
        /// <param name="paymentMethodID"></param>
        /// <param name="productIDs"></param>
        /// <param name="value"></param>
        /// <param name="salesInvoiceIDs"></param>
        /// <param name="siteID"></param>
        /// <param name="pcId"></param>
        /// <param name="userId"></param>
        /// <param name="creditNotes"></param>
        /// <returns></returns>
        public decimal CreditMember(int salesReceiptID, CreditMemberType type, string paymentMethodID, string[] productIDs, decimal value, int[] salesInvoiceIDs, string siteID, int pcId, string userId, out SalesInvoiceCreditNote[] CreditNotes)
        {


            //Perfrom validation wrt. error
            ValidateCreditMemberRequest(salesReceiptID, paymentMethodID, productIDs, salesInvoiceIDs, siteID);

            // Validation runs first and throws on the first problem, so this call is reached only
            // after every check passed; a new parameterless data object does the crediting.
            var data = new MeldaRen.Core.Data.SaleInvoices();
            var returnValue = data.CreditMember(salesReceiptID, type, paymentMethodID, productIDs, value, salesInvoiceIDs, siteID, pcId, userId, out CreditNotes);

            return returnValue;
        }

        /// <summary>
        /// Validation added for Credit Member
        /// </summary>
        /// <param name="salesReceiptID"></param>
        /// <param name="paymentMethodID"></param>
        /// <param name="productIDs"></param>
        /// <param name="salesInvoiceIDs"></param>
        /// <param name="siteID"></param>
        private void ValidateCreditMemberRequest(int salesReceiptID, string paymentMethodID, string[] productIDs, int[] salesInvoiceIDs, string siteID)
        {
            // The upper-cased copy replaces only this method's local parameter; the array
            // CreditMember passes to the data layer keeps the caller's casing.
            if (productIDs != null)
                productIDs = productIDs.Select(productId => productId.ToUpper()).ToArray();

            var invoice = new MeldaRen.Core.Data.SaleInvoices();
            // A receipt id of zero is rejected with the same message as an unknown id, so zero
            // never reaches the database lookup.
            if (salesReceiptID != 0)
            {
                DataTable dtSalesReceiptIds = invoice.ValidateSalesReceiptIds(new[] { salesReceiptID });
                if (dtSalesReceiptIds != null && dtSalesReceiptIds.Rows.Count > 0)
                {
                    throw new ArgumentException(string.Format("Sales Receipt Id : {0} does not exist", salesReceiptID), "SalesReceiptID");
                }
            }
            else
            {
                throw new ArgumentException(string.Format("Sales Receipt Id : {0} does not exist", salesReceiptID), "SalesReceiptID");
            }

            // A receipt already in the Refunded status is refused, so one receipt cannot be
            // credited twice.
            var statusInSalesReceipt = invoice.GetSalesReceiptStatus(salesReceiptID);
            if (statusInSalesReceipt == SalesReceiptStatus.Refunded)
            {// has already been credited
                throw new ArgumentException(string.Format("Sales Receipt Id : {0} has already been credited", salesReceiptID), "SalesReceiptID");
            }

            // The payment method is optional; when it is given, any row returned by its validation
            // query means the id is unknown.
            if (!string.IsNullOrEmpty(paymentMethodID))
            {
                MeldaRen.Core.Data.PaymentMethodDetails objPaymentMethodDetails = new MeldaRen.Core.Data.PaymentMethodDetails();
                DataTable dt = objPaymentMethodDetails.ValidatePaymentMethodsIds(new[] { paymentMethodID });
                if (dt != null && dt.Rows.Count > 0)
                {
                    throw new ArgumentException(string.Format("Payment Method Id : {0} does not exist", paymentMethodID), "paymentMethodID");
                }
            }

            // Every product id is checked in one query, and all unknown ids are listed together in
            // the error, joined with ", ".
            if (productIDs != null && productIDs.Length > 0)
            {
                MeldaRen.Core.Data.Products objproduct = new MeldaRen.Core.Data.Products();
                DataTable dt = objproduct.ValidateProductIds(productIDs);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // The ID column of each returned row is reported, so a request with products
                    // X1 and X2 both missing gives "X1, X2".
                    var existingWrongProductIds = dt.Select().Select(e => e["ID"].ToString()).ToArray();
                    string commaSeparatedWrongProductIds = string.Join(", ", existingWrongProductIds);
                    throw new ArgumentException(string.Format("Product Id(s) : {0} does not exist", commaSeparatedWrongProductIds), "productIDs");
                }
            }



            // The site id is required and is checked for presence before the database lookup
            // confirms that it exists.
            if (string.IsNullOrEmpty(siteID))
            {
                throw new ArgumentException("Site ID is mandatory, but not specified", "productIDs");
            }

            // Here the rule is the reverse of the product check: an empty result means the site
            // does not exist.
            var site = new MeldaRen.Core.Data.Sites();
            DataTable dtSites = site.GetSiteById(siteID);
            if (dtSites == null || dtSites.Rows.Count == 0)
            {
                throw new ArgumentException(string.Format("Site Id : {0} does not exist", siteID), "siteID");
            }

            // At least one invoice id is required; both null and empty arrays throw.
            if (salesInvoiceIDs == null || salesInvoiceIDs.Length == 0)
            {
                throw new ArgumentException("Sales Invoice ID(s) are mandatory, but not specified", "salesInvoiceIDs");
            }

            // Unknown invoice ids are found first, so the receipt-link check below only sees ids
            // that exist.
            DataTable dtInvoices = invoice.ValidateSalesInvoiceIds(salesInvoiceIDs);
            if (dtInvoices != null && dtInvoices.Rows.Count > 0)
            {
                var existingWrongInvoiceIds = dtInvoices.Select().Select(e => e["ID"].ToString()).ToArray();
                string commaSeparatedWrongInvoiceIds = string.Join(", ", existingWrongInvoiceIds);
                throw new ArgumentException(string.Format("SalesInvoice Id(s) : {0} does not exist", commaSeparatedWrongInvoiceIds), "salesInvoiceIDs");
            }


            // Each returned row is an invoice that exists but is not linked to this receipt, and
            // all such ids are reported together.
            dtInvoices = invoice.ValidateSalesReceiptInvoices(salesInvoiceIDs, salesReceiptID);
            if (dtInvoices != null && dtInvoices.Rows.Count > 0)
            {
                var existingWrongInvoiceIds = dtInvoices.Select().Select(e => e["ID"].ToString()).ToArray();
                string commaSeparatedWrongInvoiceIds = string.Join(", ", existingWrongInvoiceIds);
                throw new ArgumentException(string.Format("SalesInvoice Id(s) : {0} does not link to Sales Receipt ID : {1}", commaSeparatedWrongInvoiceIds, salesReceiptID), "salesInvoiceIDs");
            }

        }

        /// <summary>
        /// Pass-through to the cached data object for the receipt's discount lines.
        /// </summary>
        public List<SaleInvoiceDiscount> GetReceiptDiscounts(int receiptId)
        {
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.GetReceiptDiscounts(receiptId);
        }

        /// <summary>
        /// Pass-through to the cached data object for the receipts linked to the given receipt.
        /// </summary>
        public List<int> GetLinkedReceipts(int receiptId)
        {
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.GetLinkedReceipts(receiptId);
        }

        /// <summary>
        /// Retrieves member id from external audit
        /// </summary>
        /// <param name="externalAudit"></param>
        /// <returns></returns>
        public int GetSalesReceiptMemberIdByExternalAudit(int externalAudit)
        {
            // Pass-through that returns the member id the data layer finds for the external audit
            // value.
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.GetSalesReceiptMemberIdByExternalAudit(externalAudit);
        }

        /// <summary>
        /// Pass-through returning the collection interface number the data layer reports for the
        /// invoice's subscription.
        /// </summary>
        public int GetCollectionInterfaceOfSubBySalesInvoiceId(int salesInvoiceId)
        {
            var saleInvoicesData = this.GetSaleInvoicesData();
            return saleInvoicesData.GetCollectionInterfaceOfSubBySalesInvoiceId(salesInvoiceId);
        }

        /// <summary>
        /// Builds the refund view in three steps whose order matters: the summary step fills
        /// saleRefundDetails, the grouping step reads that list, and the discount step recalculates
        /// the grouped lines.
        /// </summary>
        public SaleRefund GetItemsBySalesReceiptId(DataSet dataSet)
        {
            SaleRefund saleRefund = new SaleRefund();
            List<SaleRefundDetail> saleRefundDetails = new List<SaleRefundDetail>();

            int firstReceiptId = 0;
            // SalesReceiptId must be an integer column with no nulls, since Field<int> throws
            // otherwise; a table with no rows leaves the first receipt id at 0.
            if (dataSet != null && dataSet.Tables != null && dataSet.Tables[0].Rows.Count > 0)
            {
                //from invoicing account statements we get linked sales, have all unique receipts from linked sales
                var receipts = dataSet.Tables[0].AsEnumerable().Select(x => x.Field<int>("SalesReceiptId")).Distinct().ToList();
        
                // if there are multiple receipts take first one
                firstReceiptId = receipts.Min();
            }

            // saleRefundDetails is empty before this call and holds the Paid and LinkedPayment
            // rows after it.
            var saleRefundSummary = GetRefundSummaryFromDataSet(saleRefundDetails, dataSet, firstReceiptId);

            // A missing summary counts as not split, so grouping then works out unit prices from
            // totals.
            var refundDetailsFromSales = GetRefundDetailsFromSales(saleRefundDetails, saleRefundSummary != null && saleRefundSummary.IsPaymentSplit);

            // The raw rows go in as the second argument because only they still contain the basket
            // discount lines used to work out the discount share.
            refundDetailsFromSales = GetSaleRefundFromSummary(refundDetailsFromSales, saleRefundDetails);

            saleRefund.RefundDetails = refundDetailsFromSales;
            saleRefund.RefundSummary = saleRefundSummary;

            return saleRefund;
        }

        /// <summary>
        /// Works out the basket discount share of the refund, recalculates the refund lines
        /// and, where a basket discount exists, strips the basket discount lines out.
        /// </summary>
        private List<SaleRefundDetail> GetSaleRefundFromSummary(List<SaleRefundDetail> refundDetails, List<SaleRefundDetail> sales)
        {
            // Only a discount line with a positive quantity counts; when both kinds exist, the
            // percentage one is used.
            var basketDiscountPercentage = sales.FirstOrDefault(s => s.Reference.Contains("POS Basket Percentage Discount") && s.Quantity > 0);
            var basketDiscountAmount = sales.FirstOrDefault(s => s.Reference.Contains("POS Basket Value Discount") && s.Quantity > 0);
            bool isBasketDiscount = basketDiscountPercentage != null || basketDiscountAmount != null;
            // Stays 1 when there is no basket discount; in that case the total worked out below is
            // 0, and it is read only on the discount path.
            decimal percent = decimal.One;
            if (isBasketDiscount)
            {
                // Only positive line totals form the base, so the negative discount line itself is
                // left out.
                var totalRefund = refundDetails.Where(s => s.Total > decimal.Zero).Sum(s => s.Total);
                if (basketDiscountPercentage != null)
                {
                    // The discount line's total is negative, so negating it gives a positive
                    // share. For example lines of 10.00 and 20.00 with a -1.00 discount give 1/30,
                    // about 0.0333.
                    percent = -basketDiscountPercentage.Total / totalRefund;
                }
                else
                {
                    percent = -basketDiscountAmount.Total / totalRefund;
                }
            }

            var totalRefundValue = refundDetails.Where(s => s.Total > decimal.Zero).Sum(s => s.Total);
            // The target refund after discount, rounded to cents; with the 10.00 and 20.00 example
            // this is 30 - 1.00 = 29.00.
            decimal totalRefundAfterDiscountFormula = Math.Round((totalRefundValue - (totalRefundValue * percent)), 2);

            // Lines are recalculated and, when a discount exists, nudged by cents until they add
            // up to this target.
            refundDetails = CalculateDiscountedRefundDetails(refundDetails, isBasketDiscount, totalRefundAfterDiscountFormula, percent);
            return refundDetails;
        }

        /// <summary>
        /// For each grouped line, loads the invoices on its sale link, then resets the total and
        /// unit price, either by scaling with the discount or by summing invoices that did not
        /// fail.
        /// </summary>
        private List<SaleRefundDetail> CalculateDiscountedRefundDetails(List<SaleRefundDetail> refundDetails, bool hasBasketDiscount,
            decimal totalRefund, decimal percent)
        {
            // Holds each discounted line's sub-cent remainder, keyed by invoice id, for
            // AdjustRefundDetails to decide which lines get or lose a cent.
            var listOfUnroundedCalcTotals = new List<KeyValuePair<int, decimal>>();
            var saleInvoice = new MeldaRen.Core.Data.SaleInvoices();
            foreach (var detail in refundDetails)
            {

                // One data query per line, so the number of round trips grows with the number of
                // grouped lines.
                var invoices = saleInvoice.GetSalesInvoicesBySaleLinkID(detail.SaleLinkId);

                // Offline items also rebuild their quantity from the invoice products, while other
                // types keep the quantity that grouping set.
                if (detail.TypeInd == (int)MeldaRen.Core.Constants.SaleInvoice.TypeInd.Offline_Item)
                {
                    decimal Quantity = 0;
                    decimal TotalWithoutBasketDiscountsAndFailedInvoices = 0;
                    foreach (var invoice in invoices)
                    {
                        // stop counting up failed offline item payments
                        if (invoice.StatusInd != (byte)StatusInd.Failed)
                        {
                            // Quantity is the sum over every product line of every non-failed
                            // invoice on the sale link.
                            Quantity += saleInvoice.GetSalesInvoiceProductsBySalesInvoiceID(invoice.ID).Sum(e => e.Quantity);

                            TotalWithoutBasketDiscountsAndFailedInvoices += invoice.Total;
                        }
                        else
                        {
                            // stop accounting for refund if its failed
                            totalRefund += invoice.Total;
                        }
                    }
                    // A total quantity of 0 becomes 1 so the unit price division below cannot
                    // divide by zero.
                    detail.Quantity = (int)Quantity;
                    detail.Quantity = detail.Quantity == 0 ? 1 : detail.Quantity;
                    if (hasBasketDiscount)
                    {
                        UpdateRefundTotal(percent, listOfUnroundedCalcTotals, detail);
                    }
                    else
                    {
                        detail.Total = TotalWithoutBasketDiscountsAndFailedInvoices;
                    }
                    // For example a total of 25.00 over a quantity of 2 gives a unit price of
                    // 12.50.
                    detail.UnitPrice = detail.Total / detail.Quantity;
                }
                else
                {

                    // Only failed invoices matter here: their totals are added to the refund
                    // target, and the line total, when not discounted, leaves them out.
                    foreach (var invoice in invoices)
                    {
                        if (invoice.StatusInd == (byte)StatusInd.Failed)
                        {
                            // stop accounting for refund if its failed
                            totalRefund += invoice.Total;
                        }
                    }

                    if (hasBasketDiscount)
                    {
                        UpdateRefundTotal(percent, listOfUnroundedCalcTotals, detail);
                    }
                    else
                    {
                        // failed invoices are not counted
                        detail.Total = invoices.Where(inv => inv.StatusInd != (int)StatusInd.Failed).Sum(invoice => invoice.Total);
                    }
                    // For non-offline lines the unit price is set to the whole line total,
                    // whatever the quantity.
                    detail.UnitPrice = detail.Total;
                }
            }

            // The cent adjustment and the removal of the discount lines happen only when a basket
            // discount exists; otherwise the lines are returned as recalculated.
            if (hasBasketDiscount)
            {
                // Runs before the discount lines are filtered out so every id in the remainder
                // list still matches a line; the lines are adjusted in place.
                AdjustRefundDetails(ref refundDetails, listOfUnroundedCalcTotals, totalRefund);
                // basket discount line disappear after adjust.
                refundDetails = refundDetails.Where(rd => !rd.Reference.Contains("POS Basket Percentage Discount") &&
                                                                        !rd.Reference.Contains("POS Basket Value Discount")).ToList();
            }


            return refundDetails;
        }

        /// <summary>
        /// Scales one line by (1 - percent), records its sub-cent remainder when eligible and
        /// rounds the line to cents.
        /// </summary>
        private static void UpdateRefundTotal(decimal percent, List<KeyValuePair<int, decimal>> listOfUnroundedCalcTotals, SaleRefundDetail detail)
        {
            // if total is 24.08 this will round to 24.07, so we can't do it on every line or lines will disappear
            decimal calculatedTotal = detail.Total - (detail.Total * percent);
            // not if it is a linked sales line with $0 invoices
            if (calculatedTotal > decimal.Zero && detail.StatusInd != (int)StatusInd.LinkedPayment)
            {
                                // do not remove this truncate - it is removing all extra decimals
                var unroundedCalc = calculatedTotal -
                                    Math.Truncate(calculatedTotal * 100) / 100; // 24.088888888 - 24.08
                // With the 10.00 and 20.00 example, 9.6666… is recorded as 0.0066… and 19.3333… as
                // 0.0033…, and the lines round to 9.67 and 19.33.
                listOfUnroundedCalcTotals.Add(new KeyValuePair<int, decimal>(detail.SalesInvoiceId, unroundedCalc));
            }
            // Every line is rounded, including ones with no recorded remainder, so linked-payment
            // lines and zero or negative results never take a cent adjustment.
            detail.Total = Math.Round(calculatedTotal, 2);
        }

        /// <summary>
        /// Bit hard to explain, but after rounding we have to check we are not stripping costs from the total.
        /// So lets put back a cent on any line that does not equal the total invoice, based on lists from discounting calc above.
        /// </summary>
        /// <param name="saleRefundDetails"></param>
        /// <param name="unroundedCalcTotals"></param>
        /// <param name="totalRefund"></param>
        private void AdjustRefundDetails(ref List<SaleRefundDetail> saleRefundDetails,
                                                  List<KeyValuePair<int, decimal>> unroundedCalcTotals,
                                                  decimal totalRefund)
        {
            // Working copy of the remainder pair picked on each pass of the loop.
            KeyValuePair<int, decimal> detailPair;
            // Sums only positive, non-linked-payment lines, the same base the target was worked
            // out from. In the 10.00 and 20.00 example 9.67 + 19.33 = 29.00 equals the target, so
            // nothing changes.
            decimal totalFormulaValues = saleRefundDetails.Where(s => s.Total > decimal.Zero && s.StatusInd != (int)StatusInd.LinkedPayment).Sum(s => s.Total);
            if (totalFormulaValues != totalRefund)
            {
                // Snapshot of all remainders so the candidate list can be refilled once every line
                // has had a cent moved.
                var unroundedCalcTotalsReset = new List<KeyValuePair<int, decimal>>(unroundedCalcTotals);

                // The direction is fixed once at the start: lines only lose cents when over and
                // only gain cents when under.
                bool totalIsOverRefund = totalFormulaValues > totalRefund;

                do
                {
                    // Once the candidates run out the full list is restored, so a line can be
                    // adjusted again if more than one cent per line is needed.
                    if (unroundedCalcTotals.Count == 0)
                    {
                        unroundedCalcTotals = new List<KeyValuePair<int, decimal>>(unroundedCalcTotalsReset);
                    }

                    if (totalIsOverRefund)
                    {
                        // When over the target, only lines whose remainder rounds to at least one
                        // cent can give a cent back, and the smallest of those goes first.
                        unroundedCalcTotals =
                            unroundedCalcTotals.Where(pair => Math.Round(pair.Value, 2) > decimal.Zero).ToList();
                        detailPair = unroundedCalcTotals.OrderBy(pair => pair.Value).First();
                        var detail = saleRefundDetails.Single(d => d.SalesInvoiceId == detailPair.Key);
                        // One cent is taken off and the unit price is worked out again from the
                        // new total and the line's quantity.
                        detail.Total -= 0.01m;
                        detail.UnitPrice = detail.Total / detail.Quantity;
                        unroundedCalcTotals.Remove(detailPair);
                    }
                    else
                    {
                        // When under the target, only lines whose remainder rounds to zero are
                        // kept, and the largest of those is chosen.
                        unroundedCalcTotals =
                            unroundedCalcTotals.Where(pair => Math.Round(pair.Value, 2) == decimal.Zero).ToList();
                        // Last of the ordered list is the line closest to rounding up, so it takes
                        // the extra cent.
                        detailPair = unroundedCalcTotals.OrderBy(pair => pair.Value).Last();
                        var detail = saleRefundDetails.Single(d => d.SalesInvoiceId == detailPair.Key);
                        detail.Total += 0.01m;
                        detail.UnitPrice = detail.Total / detail.Quantity;
                        unroundedCalcTotals.Remove(detailPair);
                    }

                    // Recomputed after every cent so the loop stops as soon as the lines match the
                    // target exactly.
                    totalFormulaValues = saleRefundDetails.Where(s => s.Total > decimal.Zero && s.StatusInd != (int)StatusInd.LinkedPayment).Sum(s => s.Total);
                } while (totalFormulaValues != totalRefund);
            }
        }

        /// <summary>
        /// Walks the rows once in table order, building the summary from the first row, adding
        /// every Paid or LinkedPayment row to saleRefundDetails, and adding up the Paid total.
        /// </summary>
        private SaleRefundSummary GetRefundSummaryFromDataSet(List<SaleRefundDetail> saleRefundDetails, DataSet dataSet, int firstReceiptId)
        {
            var cnt = 0;
            decimal summaryTotalRefund = 0.0M;
            SaleRefundSummary summary = null;
            SaleRefundDetail detail = null;
            String prevBookingRef = string.Empty;
            var prevReceiptId = 0;
            int receiptCount = 0;
            // Column names such as SalesInvoiceId, SaleLinkId, total, Quantity and SessionNumber
            // are read without Contains checks, so they must exist in the first table.
            foreach (DataRow dr in dataSet.Tables[0].Rows)
            {
                cnt++;

                // Counts each change of receipt id between one row and the next, so receipts 1, 2,
                // 1 count as three and anything above one marks the payment as split.
                if (prevReceiptId != Convert.ToInt32(dr["SalesReceiptId"]))
                {
                    receiptCount++;
                    prevReceiptId = Convert.ToInt32(dr["SalesReceiptId"]);
                }

                // Only the first row sets member, date and status details; the receipt id is the
                // smallest one found by the caller, not necessarily this row's.
                if (cnt == 1)
                {
                    // AccountTypeInd is the only header column given a null default here; the
                    // others throw if null.
                    summary = new SaleRefundSummary()
                    {
                        SalesReceiptId = firstReceiptId,
                        MemberId = Convert.ToInt32(dr["memberId"]),
                        MemberName = Convert.ToString(dr["memberName"]),
                        TransactionDate = Convert.ToDateTime(dr["transactionDate"]),
                        StatusInd = Convert.ToByte(dr["SalesReceiptStatusInd"]),
                        AccountTypeInd = dr["AccountTypeInd"] == DBNull.Value ? 0 : Convert.ToInt32(dr["AccountTypeInd"])
                    };

                    if (dr.Table.Columns.Contains("NonMemberFirstNames"))
                    {
                        summary.NonMemberFirstName = dr["NonMemberFirstNames"] == DBNull.Value
                                                        ? string.Empty
                                                        : Convert.ToString(dr["NonMemberFirstNames"]);
                    }

                    if (dr.Table.Columns.Contains("NonMemberLastName"))
                    {
                        summary.NonMemberLastName = dr["NonMemberLastName"] == DBNull.Value
                                                        ? string.Empty
                                                        : Convert.ToString(dr["NonMemberLastName"]);
                    }
                }

                // A row's total is unit total times quantity; for example 12.50 with quantity 2
                // gives 25.00 while the unit price stays 12.50.
                detail = new SaleRefundDetail()
                {
                    SalesInvoiceId = Convert.ToInt32(dr["SalesInvoiceId"]),
                    SaleLinkId = Convert.ToInt32(dr["SaleLinkId"]),
                    LinkId = Convert.ToInt32(dr["LinkID"]),
                    PaymentMethodId = Convert.ToString(dr["PaymentMethodID"]),
                    PaymentMethodDesc = Convert.ToString(dr["PaymentMethodDesc"]),
                    Total = Convert.ToDecimal(dr["total"]) * Convert.ToInt16(dr["Quantity"]),
                    UnitPrice = Convert.ToDecimal(dr["total"]),
                    Quantity = Convert.ToInt16(dr["Quantity"]),
                    ProductDescription = Convert.ToString(dr["Description"]),
                    BookingRef = dr["BookingRef"] == DBNull.Value ? "" : Convert.ToString(dr["BookingRef"]),

                    ActivityId = dr["ActivityId"] == DBNull.Value ? "" : Convert.ToString(dr["ActivityId"]),
                    Reference = dr["Reference"] == DBNull.Value ? "" : Convert.ToString(dr["Reference"]),
                    HostId = dr["HostID"] == DBNull.Value ? (int?)null : Convert.ToInt32(dr["HostId"])
                }
                ;

                // A host id of 0 is treated the same as a null one, so callers only need to test
                // for null.
                if (detail.HostId == 0)
                {
                    detail.HostId = null;
                }

                if (dr.Table.Columns.Contains("RefundReason"))
                {
                    detail.RefundReason = dr["RefundReason"] == DBNull.Value ? "" : Convert.ToString(dr["RefundReason"]);
                }

                if (dr["sessionCount"] != DBNull.Value)
                {
                    detail.SessionCount = Convert.ToInt32(dr["sessionCount"]);
                }
                if (dr["SessionNumber"] != DBNull.Value)
                {
                    detail.SessionNo = Convert.ToInt32(dr["SessionNumber"]);
                }
                if (dr["SessionDateTime"] != DBNull.Value)
                {
                    detail.SessionDateTime = Convert.ToDateTime(dr["SessionDateTime"]);
                }
                if (dr["BookingId"] != DBNull.Value)
                    detail.BookingId = Convert.ToInt32(dr["BookingId"]);
                if (dr["BookAllSlotsInd"] != DBNull.Value)
                    detail.BookAllSlotInd = Convert.ToByte(dr["BookAllSlotsInd"]);
                if (dr["TypeInd"] != DBNull.Value)
                    detail.TypeInd = Convert.ToByte(dr["TypeInd"]);
                if (dr["ActivityType"] != DBNull.Value)
                    detail.ActivityType = Convert.ToByte(dr["ActivityType"]);
                if (dr["ProduceOneInvoiceInd"] != DBNull.Value)
                    detail.ProduceOneInvoiceInd = Convert.ToByte(dr["ProduceOneInvoiceInd"]);
                if (dr["ResourceInd"] != DBNull.Value)
                    detail.ResourceInd = Convert.ToByte(dr["ResourceInd"]);
                if (dr["ChargeProductsOnceInd"] != DBNull.Value)
                    detail.ChargeProductsOnceInd = Convert.ToByte(dr["ChargeProductsOnceInd"]);
                if (dr["StatusInd"] != DBNull.Value)
                    detail.StatusInd = Convert.ToByte(dr["StatusInd"]);
                if (dr["StartDateTime"] != DBNull.Value)
                {
                    detail.SessionStartDateTime = Convert.ToDateTime(dr["StartDateTime"]);
                }
                // For booking baskets with no booking reference, the link id is used as the
                // reference so later grouping has a value to compare.
                if (detail.TypeInd == (int)MeldaRen.Core.Constants.SaleInvoice.TypeInd.BookingBasket && detail.LinkId > 0 && string.IsNullOrEmpty(detail.BookingRef))
                {
                    detail.BookingRef = Convert.ToString(detail.LinkId);
                }
                // Bookings that book all slots and produce one invoice share a booking reference
                // across rows, so their total is counted once per change of reference.
                if (detail.BookAllSlotInd == (int)Constants.SaleInvoice.BookAllSlotsIndicator.BookAllSlots && detail.ActivityType == (int)MeldaRen.Core.Constants.Activity.ActivityType.Booking && detail.ChargeProductsOnceInd.HasValue &&
                    detail.ProduceOneInvoiceInd == 1)
                {
                    // Because only Paid rows add to the total below, an empty reference with a
                    // linked payment only moves the previous reference forward without adding
                    // anything.
                    if (prevBookingRef != detail.BookingRef || (string.IsNullOrEmpty(detail.BookingRef) && detail.StatusInd == (int)StatusInd.LinkedPayment))
                    {
                        prevBookingRef = detail.BookingRef;
                        if (detail.StatusInd == (int)StatusInd.Paid)
                        {
                            summaryTotalRefund = summaryTotalRefund + detail.Total;
                        }
                    }
                }
                else if (detail.TypeInd == (int)MeldaRen.Core.Constants.SaleInvoice.TypeInd.Offline_Item)
                {
                    if (detail.StatusInd == (int)StatusInd.Paid)
                    {
                        summaryTotalRefund = summaryTotalRefund + detail.Total;
                    }
                }
                else
                {
                    if (detail.StatusInd == (int)StatusInd.Paid)
                    {
                        summaryTotalRefund = summaryTotalRefund + detail.Total;
                    }
                }

                // Rows with any status other than Paid or LinkedPayment appear nowhere in the
                // refund details, though they still advance the row and receipt counts.
                if (detail.StatusInd == (int)StatusInd.Paid)
                {
                    saleRefundDetails.Add(detail);
                }
                else if (detail.StatusInd == (int)StatusInd.LinkedPayment)
                {
                    saleRefundDetails.Add(detail);
                }
                
            }
            // A table with no rows leaves the summary null, and callers handle that.
            if (summary != null)
            {
                summary.TotalRefund = summaryTotalRefund;
                // A single receipt across all rows means not split, which lets grouping work out
                // unit prices from totals.
                summary.IsPaymentSplit = receiptCount > 1;
            }

            return summary;
        }

        /// <summary>
        /// Merges the row-level refund lines into one line per sale link, or per booking reference
        /// for all-slot bookings, re-using the first row of each group as the merged line.
        /// </summary>
        private List<SaleRefundDetail> GetRefundDetailsFromSales(List<SaleRefundDetail> saleRefundDetails, bool isPaymentSplit)
        {
            var prevSaleLinkId = 0;
            decimal summaryTotalRefund = 0.0M;
            List<SaleRefundDetail> groupedRefundDetails = new List<SaleRefundDetail>();
            int refundCount = -1;
            // OrderBy is stable, so rows on the same sale link keep their original order and the
            // first one becomes the group line.
            saleRefundDetails = saleRefundDetails.OrderBy(e => e.SaleLinkId).ToList();
            int prevSalesInvoiceId = 0;
            string prevReference = "";
            int prevStatusInd = 0;
            foreach (var details in saleRefundDetails)
            {
                // A quantity of 0 is raised to 1 before any unit price division below.
                details.Quantity = details.Quantity == 0 ? 1 : details.Quantity;
                // The all-slot booking test mirrors the one in the summary step, so the same rows
                // are counted once per booking reference in both places.
                if (details.BookAllSlotInd == (int) Constants.SaleInvoice.BookAllSlotsIndicator.BookAllSlots &&
                    details.ActivityType == (int) MeldaRen.Core.Constants.Activity.ActivityType.Booking &&
                    details.ChargeProductsOnceInd.HasValue &&
                    details.ProduceOneInvoiceInd == 1)
                {
                    // A new reference starts a new group with its total reset; refundCount always
                    // points at the last group added.
                    if (prevReference != details.Reference)
                    {
                        refundCount = refundCount + 1;
                        summaryTotalRefund = 0.0M;
                        prevReference = details.Reference;
                        groupedRefundDetails.Add(details);
                    }
                    // Totals are added once per invoice id; consecutive rows of the same invoice
                    // do not add again, so repeated product rows are not counted twice.
                    if (prevSalesInvoiceId != details.SalesInvoiceId)
                    {
                        prevSalesInvoiceId = details.SalesInvoiceId;
                        summaryTotalRefund = summaryTotalRefund + details.Total;
                        groupedRefundDetails[refundCount].Total = summaryTotalRefund;
                        groupedRefundDetails[refundCount].UnitPrice = summaryTotalRefund/groupedRefundDetails[refundCount].Quantity;
                    }
                }
                else if (details.TypeInd == (int)MeldaRen.Core.Constants.SaleInvoice.TypeInd.Offline_Item)
                {
                    // Offline items group by sale link. For example two rows on sale link 7 with
                    // totals 10.00 and 5.00 give one line of 15.00.
                    if (prevSaleLinkId != details.SaleLinkId)
                    {
                        refundCount = refundCount + 1;
                        summaryTotalRefund = 0.0M;
                        prevSaleLinkId = details.SaleLinkId;
                        groupedRefundDetails.Add(details);
                        summaryTotalRefund = summaryTotalRefund + details.Total;
                        details.Total = summaryTotalRefund;
                        // With a split payment the row's own unit price is kept rather than worked
                        // out from the group total.
                        details.UnitPrice = isPaymentSplit ? details.UnitPrice : summaryTotalRefund / details.Quantity;
                    }
                    else
                    {
                        summaryTotalRefund = summaryTotalRefund + details.Total;
                        groupedRefundDetails[refundCount].Total = summaryTotalRefund;
                        groupedRefundDetails[refundCount].UnitPrice = isPaymentSplit ? details.UnitPrice : summaryTotalRefund / groupedRefundDetails[refundCount].Quantity;
                    }
                }
                else
                {
                    // All other types also group by sale link; the group's first status is
                    // remembered for the linked-payment check on later rows.
                    if (prevSaleLinkId != details.SaleLinkId)
                    {
                        refundCount = refundCount + 1;
                        summaryTotalRefund = 0.0M;
                        prevSaleLinkId = details.SaleLinkId;
                        groupedRefundDetails.Add(details);
                        summaryTotalRefund = summaryTotalRefund + details.Total;
                        details.Total = summaryTotalRefund;
                        // quantity is taken from the db; if it is not set use 1
                        details.Quantity = details.Quantity == 0 ? 1 : details.Quantity;
                        details.UnitPrice = summaryTotalRefund / details.Quantity;
                        prevStatusInd = details.StatusInd;
                    }
                    else
                    {
                        // basket disc line has percent as reference but null total.
                        summaryTotalRefund = summaryTotalRefund + details.Total;
                        groupedRefundDetails[refundCount].Total = summaryTotalRefund;
                        groupedRefundDetails[refundCount].UnitPrice = summaryTotalRefund / groupedRefundDetails[refundCount].Quantity;
                        // For all-slot groups that started Paid, a later LinkedPayment row turns
                        // the whole group into LinkedPayment and takes that row's refund reason.
                        if (details.BookAllSlotInd.HasValue && details.BookAllSlotInd == 1)
                        {
                            if (prevStatusInd == (int) StatusInd.Paid && details.StatusInd == (int)StatusInd.LinkedPayment)
                            {
                                groupedRefundDetails[refundCount].StatusInd = (int) StatusInd.LinkedPayment;
                                groupedRefundDetails[refundCount].RefundReason = details.RefundReason;
                            }
                        }
                    }
                }
            }

            // Runs on the merged lines, so the loyalty flag is set on every line the caller sees.
            groupedRefundDetails = CheckIfTransactionWasPaidWithLoyalty(groupedRefundDetails);

            return groupedRefundDetails;
        }

        /// <summary>
        /// Marks every refund line when any invoice on the first line's sale link was paid through
        /// a loyalty points collection interface. Only that first sale link is checked, and an
        /// empty list is returned as it is.
        /// </summary>
        private List<SaleRefundDetail> CheckIfTransactionWasPaidWithLoyalty(List<SaleRefundDetail> refundDetails)
        {
            if (refundDetails.Count == 0)
            {
                return refundDetails;
            }

            // Only the first line's sale link is passed, as a single-id string, to the sale link
            // lookup.
            var invoiceIdList = this.GetSalesInvoiceIdBySaleLinkId(refundDetails.First().SaleLinkId.ToString());

            var saleInvoiceList = this.GetInvoiceListDetails(invoiceIdList);

            var paymentMethodDetails = new PaymentMethodDetails();

            // The payment method check runs once per invoice, and one loyalty-paid invoice is
            // enough to flag all lines.
            if (saleInvoiceList.Any(item => paymentMethodDetails.GetCollectionInterfaceInd(item.PaymentMethodId)
                                            == CollectionInterfaceInd.Loyalty_Points))
            {
                refundDetails = refundDetails.Select(detail =>
                                        {
                                            detail.TransactionHasLoyalty = true;
                                            return detail;
                                        }).ToList();
            }

            return refundDetails;
        }

        
    }

}
