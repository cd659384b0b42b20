/*
 * Reads and writes sales invoices, receipts, discounts and receipt allocations through named
 * stored procedures on the inherited database connection. Each method loads its arguments with
 * SetInputParameter, runs one procedure through ExecuteStoredProc or ExecuteDataTable, and turns
 * returned rows into objects through PopulateSalesInvoice, PopulateSalesReceiptDiscount,
 * ReadDataReader or a map class. The parameter set lives on the shared base object, so the calls
 * to ResetParameters between steps keep one procedure's arguments apart from the next. The payment
 * methods chain header updates, receipt inserts and allocation inserts inside one transaction,
 * committing at the end and rolling back when any step throws. Connection settings kept by one
 * constructor let member and product helper objects be built lazily against the same server.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.Map;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.HelperClasses;
using SalesInvoice = MeldaRen.Core.Business.SalesInvoice;
using PaymentAmount = MeldaRen.Core.Transport.QueryObjects.PaymentAmount;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Provides an Data Access object to the SalesReceipts table
    /// </summary>
    public partial class SaleInvoices : BaseDataObject, ISaleInvoicesData, ISalesInvoiceData
    {

        /// <summary>
        /// Filled only by the six-argument constructor; the lazy getters below test _serverName for
        /// emptiness to pick between a default helper object and one built from these same
        /// settings.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private string _applicationName;
        private bool _useTrustedSecurity;
        /// <summary>
        /// Both helpers stay null until their getter first runs, after which the cached instance is
        /// returned on every later call.
        /// </summary>
        IMembersData _dataMember;
        IProductData _dataProduct;

        #region Parameter Constants

        /// <summary>
        /// Column names read from data readers by this class and its other parts, for example
        /// reader[PrimaryPays] in GetUnpaidLinkSaleInvoices.
        /// </summary>
        public const string AccountTypeInd = "AccountTypeInd";
        public const string AmountCredited = "AmountCredited";
        public const string AmountDiscounted = "AmountDiscounted";
        public const string AmountPaid = "AmountPaid";
        public const string AmountRefunded = "AmountRefunded";
        public const string CollatedInvoiceId = "CollatedInvoiceId";
        public const string DueDate = "DueDate";
        public const string ExternalAudit = "ExternalAudit";
        public const string ForMemberId = "ForMemberId";
        public const string ID = "ID";
        public const string InvoicePrintedDate = "InvoicePrintedDate";
        public const string LinkId = "LinkId";
        public const string LocationInd = "LocationInd";
        public const string LoyaltyPoints = "LoyaltyPoints";
        public const string MemberId = "MemberId";
        public const string PaymentMethodId = "PaymentMethodId";
        public const string PCID = "PCID";
        public const string ProFormaInd = "ProFormaInd";
        public const string RaisedDate = "RaisedDate";
        public const string Reference = "Reference";
        public const string SiteId = "SiteId";
        public const string SiteDescription = "SiteDescription";
        public const string StatusDate = "StatusDate";
        public const string StatusInd = "StatusInd";
        public const string Total = "Total";
        public const string TypeInd = "TypeInd";
        public const string UserId = "UserId";
        public const string Information = "Information";
        public const string SaleLinkId = "SaleLinkId";
        public const string SaleModified = "SaleModified";
        public const string CorporateDiscountAmount = "CorporateDiscountAmount";
        public const string RaisedSiteId = "RaisedSiteId";
        public const string RaisedSiteDescription = "RaisedSiteDescription";
        public const string DishonourBookingId = "DishonourBookingId";
        public const string SubscriptionDiscountAmount = "SubscriptionDiscountAmount";
        public const string PayementDescription = "PaymentDescription";
        public const string CollectionInterfaceInd = "CollectionInterfaceInd";

        /// <summary>
        /// Flag columns of the linked unpaid invoice rows; GetUnpaidLinkSaleInvoices reads the
        /// middle three with Convert.ToBoolean.
        /// </summary>
        public const string IsInBasket = "IsInBasket";
        public const string PrimaryPays = "PrimaryPays";
        public const string ApplyToLinks = "ApplyToLinks";
        public const string ApplyToCorporateLinks = "ApplyToCorporateLinks";
        public const string ChargeProductsOnceInd = "ChargeProductsOnceInd";
        public const string ProduceOneInvoiceInd = "ProduceOneInvoiceInd";

        #region Discounts (GetUnpaidSales)

        /// <summary>
        /// Column names for the discount rows of unpaid sales.
        /// </summary>
        public const string SalesInvoiceId = "SalesInvoiceId";
        public const string ProductId = "ProductId";
        public const string DiscountAmount = "DiscountAmount";
        public const string DiscountQuantity = "DiscountQuantity";
        public const string ProductCounter = "ProductCounter";

        public const string DiscountId = "DiscountId";
        public const string DiscountDescription = "DiscountDescription";
        public const string DiscountRecipeDescription = "DiscountRecipeDescription";
        public const string DiscountTypeId = "DiscountTypeId";
        public const string UserDescription = "UserDescription";

        public const string Discount_LinkId = "Discount_LinkId";
        #endregion

        #region Trigerred Scheduled Job Parameters - start
        /// <summary>
        /// Column names for the scheduled job's payment rows.
        /// </summary>
        public const string Amount = "Amount";
        public const string ReceivedDate = "ReceivedDate";
        #endregion

        #region SplitPayments
        public const string SplitDate = "SplitDate";
        #endregion

        #endregion
        /// <summary>
        /// Used in situations where a web service will be called to retrieve data.
        /// </summary>
        private IMembersData GetMemberDataObject()
        {
            // Built only on the first call; the connection fields are set only in the constructor,
            // so the cached object keeps matching them.
            if (_dataMember == null)
            {
                // An empty server name means the object came from a constructor other than the
                // six-argument one, so the helper is made with its own default constructor.
                if (string.IsNullOrEmpty(_serverName))
                {
                    _dataMember = new Members();
                }
                else
                {
                    _dataMember = new Members(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            return _dataMember;
        }

        /// <summary>
        /// Same lazy, cached pattern as GetMemberDataObject, for the product data helper.
        /// </summary>
        private IProductData GetProductDataObject()
        {
            if (_dataProduct == null)
            {
                if (string.IsNullOrEmpty(_serverName))
                {
                    _dataProduct = new Products();
                }
                else
                {
                    _dataProduct = new Products(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            return _dataProduct;
        }

        /// <summary>
        /// Set only by the two constructors that take these values; a null argument leaves the
        /// property null.
        /// </summary>
        private byte? _locationIndForSalesReceipt { get;  set; }
        private byte? _typeIndForSalesReceipt { get;  set; }
        #region constructors
        public SaleInvoices()
        {
           
        }

        /// <summary>
        /// Uses the base class's default constructor; only the two optional values are kept.
        /// </summary>
        public SaleInvoices(byte? locationInd, byte? typeIndForSalesReceipt)
        {
            // Only a value that is present is copied, so passing null leaves the property at its
            // default of null.
            if(locationInd.HasValue)
                _locationIndForSalesReceipt = locationInd.Value;
            if (typeIndForSalesReceipt.HasValue)
                _typeIndForSalesReceipt = typeIndForSalesReceipt.Value;
        }

        /// <summary>create an object instance of this class using the given connection string</summary>
        /// <param name="connectionString">the database connection string</param>
        public SaleInvoices(string connectionString)
            : base(connectionString)
        {

        }

        /// <summary>
        /// This constructor takes in an instance of BaseDataObject to share connection with
        /// </summary>
        /// <param name="shareConnectionWithObject"></param>
        public SaleInvoices(BaseDataObject shareConnectionWithObject)
            : base(shareConnectionWithObject)
        {
           
        }

        /// <summary>
        /// This constructor takes in an instance of BaseDataObject to share connection with
        /// </summary>
        /// <param name="shareConnectionWithObject"></param>
        public SaleInvoices(BaseDataObject shareConnectionWithObject, byte? locationInd, byte? typeIndForSalesReceipt)
            : base(shareConnectionWithObject)
        {
            if (locationInd.HasValue)
                _locationIndForSalesReceipt = locationInd.Value;
            if (typeIndForSalesReceipt.HasValue)
                _typeIndForSalesReceipt = typeIndForSalesReceipt.Value;
        }

        /// <summary>
        /// Passes the settings to the base class and keeps a copy so the member and product helpers
        /// can connect to the same database later.
        /// </summary>
        public SaleInvoices(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #endregion constructors

        #region Interface Members

        /// <summary>
        /// Each row of the invoicing-sales procedure for the collated invoice id becomes one
        /// SalesInvoice through PopulateSalesInvoice; no rows give an empty list.
        /// </summary>
        public List<SalesInvoice> GetInvoicingAccountInvoices(int invoiceId)
        {
            var result = new List<SalesInvoice>();

            ResetParameters();
            SetInputParameter("@CollatedInvoiceId", SqlDbType.Int, invoiceId);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetInvoicingSales");
            while (reader.Read())
            {
                result.Add(PopulateSalesInvoice(reader));
            }
            reader.Close();
            return result;
        }
        /// <summary>
        /// The table that the procedure returns is turned into objects by
        /// SalesInvoiceProductsWithLoyaltyMap.Map; both update flags default to false and are sent
        /// as Int parameters.
        /// </summary>
        public List<SalesInvoiceProductWithLoyalty> GetInvoiceProductsWithLoyalty(int invoiceId, int memberId, bool updateSalesInvoice = false, bool updateMember = false)
        {            
            ResetParameters();
            SetInputParameter("@InvoiceID", SqlDbType.Int, invoiceId);
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@UpdateSalesInvoice", SqlDbType.Int, updateSalesInvoice);
            SetInputParameter("@UpdateMember", SqlDbType.Int, updateMember);            
            var invoiceProductsWithLoyalty = ExecuteDataTable("GCUSP_GetSaleInvoiceProductsWithLoyalty", CommandType.StoredProcedure);
            return SalesInvoiceProductsWithLoyaltyMap.Map(invoiceProductsWithLoyalty);
        }

        /// <summary>
        /// Each discount row for the receipt is built by PopulateSalesReceiptDiscount; a receipt
        /// with no discounts yields an empty list.
        /// </summary>
        public List<SaleInvoiceDiscount> GetReceiptDiscounts(int receiptId)
        {
            List<SaleInvoiceDiscount> discounts = new List<SaleInvoiceDiscount>();
            ResetParameters();

            SetInputParameter("@SalesReceiptID", SqlDbType.Int, receiptId);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetDiscountsBySalesReceiptId");

            while (reader.Read())
            {
                discounts.Add(PopulateSalesReceiptDiscount(reader));
            }
            reader.Close();

            return discounts;
        }

        /// <summary>
        /// Only the first column of each row is read, as text and then parsed, so a null value
        /// there becomes an empty string and Convert.ToInt32 throws a FormatException.
        /// </summary>
        public List<int> GetLinkedReceipts(int receiptId)
        {
            List<int> linkedReceiptList = new List<int>();
            ResetParameters();

            SetInputParameter("@ReceiptId", SqlDbType.Int, receiptId);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetLinkedReceipts");
            while (reader.Read())
            {
                linkedReceiptList.Add(Convert.ToInt32(reader[0].ToString()));
            }
            reader.Close();

            return linkedReceiptList;
        }

        /// <summary>
        /// Reuses GetInvoices with the id as text; when that returns null or an empty list, a new,
        /// default SaleInvoiceDetails is returned instead of the first entry.
        /// </summary>
        public SaleInvoiceDetails Retrieve(int invoiceID)
        {
            var invoiceDetail = new SaleInvoiceDetails();

            // reuse the GetInvoices(string invoiceList) method
            var invoices = GetInvoices(invoiceID.ToString());
            if (invoices != null && invoices.Count() > 0)
            {
                invoiceDetail = invoices[0];
            }

            return invoiceDetail;
        }

        /// <summary>
        /// The link id goes out as text of up to 15 characters, for example 4521 becomes "4521",
        /// while the enum type is passed as the TinyInt value.
        /// </summary>
        public List<SaleInvoiceDetails> GetSaleInvoices(int linkId, int memberId, SaleInvoice.TypeInd type)
        {
            var result = new List<SaleInvoiceDetails>();
            SetInputParameter("@linkId", SqlDbType.NVarChar, 15, linkId.ToString());
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@typeind", SqlDbType.TinyInt, type);
            var reader = ExecuteStoredProc("GCUSP_GetMemberSalesInvoicesByLinkId");
            while (reader.Read())
            {
                result.Add(ReadDataReader(reader));
            }
            reader.Close();
            return result;
        }
        /// <summary>
        /// Gets a list of sale invoices for the supplied member that have the given status
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="statusType"></param>
        /// <returns></returns>
        public List<SaleInvoiceDetails> GetMemberInvoices(int memberID, SaleInvoice.StatusInd statusType, int? accountTypeInd = null)
        {
            // The account type parameter is added only when a value is supplied, so without it the
            // procedure receives just the member id and status.
            var invoices = new List<SaleInvoiceDetails>();

            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@StatusType", SqlDbType.TinyInt, (byte)statusType);
            if (accountTypeInd != null)
            {
                SetInputParameter("@AcountTypeInd", SqlDbType.Int, accountTypeInd.Value);
            }

            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetMemberInvoices");
            while (reader.Read())
            {
                invoices.Add(ReadDataReader(reader));
            }
            reader.Close();
            return invoices;
        }

        /// <summary>
        /// The member ids travel as one VarChar string, exactly as the caller formatted it; this
        /// method does not split or check it.
        /// </summary>
        public List<SaleInvoiceDetails> GetMembersInvoices(string memberIds, SaleInvoice.StatusInd statusType)
        {
            ResetParameters();
            var invoices = new List<SaleInvoiceDetails>();

            SetInputParameter("@MemberIds", SqlDbType.VarChar, memberIds);
            SetInputParameter("@StatusType", SqlDbType.TinyInt, (byte)statusType);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetMembersInvoices");
            while (reader.Read())
            {
                invoices.Add(ReadDataReader(reader));
            }
            reader.Close();
            return invoices;
        }

        /// <summary>
        /// FormatInvoiceList turns the id list into the text form that GetInvoices takes, the same
        /// path Retrieve uses for one id.
        /// </summary>
        public List<SaleInvoiceDetails> GetInvoiceListDetails(List<int> invoiceList)
        {
            return GetInvoices(FormatInvoiceList(invoiceList));
        }


        /// <summary>
        /// Each row is filled by ReadDataReader and then given three flags; Convert.ToBoolean
        /// throws an InvalidCastException if any of these columns holds a database null.
        /// </summary>
        public List<LinkUnpaidInvoiceDetails> GetUnpaidLinkSaleInvoices(int memberID, int forMemberID, DateTime dueDate)
        {
            var invoices = new List<LinkUnpaidInvoiceDetails>();

            SetInputParameter("@DueDate", SqlDbType.DateTime, dueDate);
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@ForMemberId", SqlDbType.Int, forMemberID);
            var reader = ExecuteStoredProc("GCUSP_GetUnpaidSalesInvoicesForLinked");
            while (reader.Read())
            {
                var invoice = new LinkUnpaidInvoiceDetails();
                ReadDataReader(reader, invoice);
                invoice.PrimaryPays = Convert.ToBoolean(reader[PrimaryPays]);
                invoice.ApplyToLinks = Convert.ToBoolean(reader[ApplyToLinks]);
                invoice.ApplyToCorporateLinks = Convert.ToBoolean(reader[ApplyToCorporateLinks]);
                invoices.Add(invoice);

            }
            reader.Close();

            return invoices;
        }

        /// <summary>
        /// Inserts sales invoice products. To be used for subscription or Direct Debit payment
        /// </summary>
        public void InsertSalesInvProduct(int salesInvoiceId, decimal amount, decimal discount, string priceLevelId, int productCounter, string productId, string timeBandId, string taxCodeId, decimal taxRate)
        {
            // Forwards to the ten-argument overload with a subscription discount of zero.
            this.InsertSalesInvProduct(salesInvoiceId, amount, discount, priceLevelId, productCounter, productId, timeBandId, taxCodeId, taxRate, 0.0M);
        }
        /// <summary>
        /// Inserts sales invoice products. To be used for subscription or Direct Debit payment
        /// </summary>
        public void InsertSalesInvProduct(int salesInvoiceId, decimal amount, decimal discount, string priceLevelId, int productCounter, string productId, string timeBandId, string taxCodeId, decimal taxRate, decimal subDiscount)
        {
            //Insert Sales Invoice products
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            // Each decimal here is passed with 9, 18 and 2 beside its value, the same settings the
            // header insert uses for its amounts.
            SetInputParameter("@Amount", SqlDbType.Decimal, 9, amount, 18, 2);
            SetInputParameter("@Discount", SqlDbType.Decimal, 9, discount, 18, 2);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, 15, priceLevelId);
            SetInputParameter("@ProductCounter", SqlDbType.Int, productCounter);
            SetInputParameter("@ProductID", SqlDbType.NVarChar, 15, productId);
            SetInputParameter("@TimeBandID", SqlDbType.NVarChar, 15, timeBandId);
            SetInputParameter("@TaxCodeID", SqlDbType.NVarChar, 15, taxCodeId);
            SetInputParameter("@TaxRate", SqlDbType.Decimal, 9, taxRate, 18, 2);
            SetInputParameter("@SubDiscount", SqlDbType.Decimal, 9, subDiscount, 18, 2);
            
            int invoiceproductId = 0; //Receives identity column value
            ExecuteStoredProc("GCUSP_ConnectInsertSalesInvProductsForSubs", ref invoiceproductId);
            // Parameters are reset only after the call, not before, so the parameter set must be
            // empty on entry or left-over values from an earlier call on this object are sent
            // along.
            ResetParameters();
        }

        /// <summary>
        /// Same insert as the overload above, with every value taken from the request object.
        /// </summary>
        public void InsertSalesInvProduct(SalesInvoiceProductRequest salesInvoiceProductRequest)
        {
            //Insert Sales Invoice products
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceProductRequest.SalesInvoiceId);
            SetInputParameter("@Amount", SqlDbType.Decimal, 9, salesInvoiceProductRequest.Amount, 18, 2);
            SetInputParameter("@Discount", SqlDbType.Decimal, 9, salesInvoiceProductRequest.Discount, 18, 2);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, 15, salesInvoiceProductRequest.PriceLevelId);
            SetInputParameter("@ProductCounter", SqlDbType.Int, salesInvoiceProductRequest.ProductCounter);
            SetInputParameter("@ProductID", SqlDbType.NVarChar, 15, salesInvoiceProductRequest.ProductId);
            SetInputParameter("@TimeBandID", SqlDbType.NVarChar, 15, salesInvoiceProductRequest.TimeBandId);
            SetInputParameter("@TaxCodeID", SqlDbType.NVarChar, 15, salesInvoiceProductRequest.TaxCodeId);
            SetInputParameter("@TaxRate", SqlDbType.Decimal, 9, salesInvoiceProductRequest.TaxRate, 18, 2);
            SetInputParameter("@SubDiscount", SqlDbType.Decimal, 9, salesInvoiceProductRequest.SubDiscount, 18, 2);
            
            int invoiceproductId = 0; //Receives identity column value
            ExecuteStoredProc("GCUSP_ConnectInsertSalesInvProductsForSubs", ref invoiceproductId);
            ResetParameters();
        }

        /// <summary>
        /// Every InsertSalesInvoice overload routes to InsertSalesHeader; the shorter ones pass
        /// zero for primaryPays and subDiscount and rely on its defaults, location 3 and PC id
        /// 11000.
        /// </summary>
        public void InsertSalesInvoice(string subRefId, string nextSalesInvoiceId, int memberid, DateTime selectedDate, string paymentMethodId, decimal amountPaid,
            decimal totalAmount, string userId, string siteid, int status, byte primaryPays, decimal subDiscount, int locationInd = 3, int pcId = 11000, 
            bool addSalesToBasket = false, int? forMemberId = null, string information = "")
        {
            InsertSalesHeader(subRefId, nextSalesInvoiceId, memberid, selectedDate, paymentMethodId, amountPaid, totalAmount, userId, siteid, status, primaryPays, subDiscount, locationInd, pcId, addSalesToBasket, forMemberId, information);
        }
        public void InsertSalesInvoice(string subRefId, string nextSalesInvoiceId, int memberid, DateTime selectedDate, string paymentMethodId, decimal amountPaid,
            decimal totalAmount, string userId, string siteid, int status, decimal subDiscount)
        {
            InsertSalesHeader(subRefId, nextSalesInvoiceId, memberid, selectedDate, paymentMethodId, amountPaid,
                totalAmount, userId, siteid, status, 0, subDiscount);
        }
        public void InsertSalesInvoice(string subRefId, string nextSalesInvoiceId, int memberid, DateTime selectedDate, string paymentMethodId, decimal amountPaid,
            decimal totalAmount, string userId, string siteid, int status)
        {
            InsertSalesHeader(subRefId, nextSalesInvoiceId, memberid, selectedDate, paymentMethodId, amountPaid, 
                totalAmount, userId, siteid, status, 0, 0);
        }
        public void InsertSalesInvoice(string subRefId, string nextSalesInvoiceId, int memberid, DateTime selectedDate, string paymentMethodId, decimal amountPaid,
            decimal totalAmount, string userId, string siteid, int status, byte primaryPays)
        {
            InsertSalesHeader(subRefId, nextSalesInvoiceId, memberid, selectedDate, paymentMethodId, amountPaid, 
                totalAmount, userId, siteid, status, primaryPays, 0);
        }

        /// <summary>
        /// Like the product insert, this sets its parameters without a reset first and clears them
        /// after the call, so it expects to start from an empty parameter set.
        /// </summary>
        private void InsertSalesHeader(string subRefID, string nextSalesInvoiceId, int memberid, DateTime selectedDate, string paymentMethodId, decimal amountPaid, 
            decimal totalAmount, string userId, string siteid, int status, byte primaryPays, decimal subDiscount, int locationInd = 3,  int pcId = 11000, 
            bool addSalesToBasket = false, int? forMemberId = null, string information = "")
        {
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, nextSalesInvoiceId);
            SetInputParameter("@MemberID", SqlDbType.Int, memberid);
            SetInputParameter("@DueDate", SqlDbType.DateTime, selectedDate);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, 15, paymentMethodId);
            SetInputParameter("@AmountPaid", SqlDbType.Decimal, 9, amountPaid, 18, 2);
            SetInputParameter("@TotalAmount", SqlDbType.Decimal, 9, totalAmount, 18, 2);
            SetInputParameter("@LinkID", SqlDbType.NVarChar, 15, subRefID);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, userId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteid);
            SetInputParameter("@StatusID", SqlDbType.NVarChar, 15, status);
            SetInputParameter("@PrimaryPays", SqlDbType.Bit, primaryPays);
            SetInputParameter("@SubDiscountedAmount", SqlDbType.Decimal, 9, subDiscount, 18, 2);
            SetInputParameter("@LocationInd", SqlDbType.Int, locationInd);
            SetInputParameter("@PCID", SqlDbType.Int, pcId);
            SetInputParameter("@AddSalesToBasket", SqlDbType.Bit, addSalesToBasket);
            SetInputParameter("@ForMemberId", SqlDbType.Int, forMemberId);
            SetInputParameter("@Information", SqlDbType.NText, information);
            
            int invoiceId = 0; //Receives identity column value
            ExecuteStoredProc("GCUSP_ConnectInsertSalesInvoiceForSub", ref invoiceId);
            ResetParameters();
        }
        /// <summary>
        /// Gives each invoice its own receipt: the invoice's status is set with its full total, a
        /// new receipt id is taken from system configuration, a receipt for that total is inserted,
        /// and the whole total is allocated to it. Invoices of 10 and 25 give two receipts, of 10
        /// and 25. Any exception is logged, the transaction is rolled back and false is returned.
        /// </summary>
        public bool PaySubInvoices(List<SaleInvoiceDetails> invoicesToPay, SaleInvoice.StatusInd status, int memberId, int externalAuditId, string paymentMethodId, string userId, string siteId, string reference, int pcId, int? locationInd = null)
        {
            try
            {
                StartTransaction();

                var systemconfig = new Buisness.SystemConfiguration();
                foreach (SaleInvoiceDetails si in invoicesToPay)
                {
                    UpdateSalesInvoiceDetails(si.ID, status, externalAuditId, si.Total, paymentMethodId, locationInd);
                    ResetParameters();

                    // A fresh receipt id is taken on every pass, so the number of receipts equals
                    // the number of invoices.
                    int nextSalesReceiptId = Convert.ToInt32(systemconfig.GetNextItemValue("NextSalesReceiptID", siteId, true));
                    ResetParameters();

                    InsertSalesReceiptsForSubs(nextSalesReceiptId, memberId, si.Total, userId, siteId, paymentMethodId, 
                        externalAuditId, reference, pcId);
                    ResetParameters();

                    InsertSalesRecAllocationsForSubs(nextSalesReceiptId, si.ID, userId, si.Total, pcId);
                    ResetParameters();
                }

                // Commit runs only after every invoice has been updated, receipted and allocated.
                CommitSqlTransaction();
                
            }
            catch (Exception ex)
            {
                Errors.AppException.LogError("Error in PaySubInvoices", ex);
                RollbackSqlTransaction();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one receipt for the sum of all invoice totals and allocates each invoice's full
        /// total to it; invoices of 10 and 25 give one receipt of 35 with allocations of 10 and 25.
        /// Returns the receipt id, or 0 after a failure and rollback.
        /// </summary>
        public int PayInvoicesWithSingleReceipt(List<SaleInvoiceDetails> invoicesToPay, SaleInvoice.StatusInd status, int memberId, int externalAuditId, string paymentMethodId, 
            string userId, string siteId, string reference, int pcid, out decimal totalPaid)
        {
            int salesReceiptId = 0;
            totalPaid = 0;
            // Held as a nullable int so it can be handed to the UpdateSalesInvoiceDetails overload
            // that also takes the reference.
            int? memberIdParam = memberId;
            try
            {
                StartTransaction();

                var systemconfig = new Buisness.SystemConfiguration();
                salesReceiptId = Convert.ToInt32(systemconfig.GetNextItemValue("NextSalesReceiptID", siteId, true));
                // An empty invoice list sums to zero, so a zero-value receipt is still inserted
                // with no allocations.
                decimal amountPaid = invoicesToPay.Sum(e => e.Total);
                ResetParameters();
                InsertSalesReceiptsForSubs(salesReceiptId, memberId, amountPaid, userId, siteId, paymentMethodId,
                    externalAuditId, reference, pcid);

                foreach (var si in invoicesToPay)
                {
                    // Reset first because the receipt insert above leaves its parameters in place.
                    ResetParameters();
                    UpdateSalesInvoiceDetails(si.ID, status, externalAuditId, si.Total, paymentMethodId, si.Reference, memberIdParam);
                    ResetParameters();
                    InsertSalesRecAllocationsForSubs(salesReceiptId, si.ID, userId, si.Total, pcid);
                    ResetParameters();
                }
                // Set just before commit, so it holds the full sum once every step has succeeded.
                totalPaid = amountPaid;
                CommitSqlTransaction();
            }
            catch (Exception ex)
            {
                Errors.AppException.LogError("Error in PayInvoicesWithSingleReceipt", ex);
                RollbackSqlTransaction();
                salesReceiptId = 0;
            }
            return salesReceiptId;
        }

        /// <summary>
        /// This is the completely new method for Linked Account Payment in the Adjust Allocation
        /// </summary>
        public int TransferAndPayInvoicesWithExistingReceipt(List<SaleInvoiceDetails> invoicesToPay, SaleInvoice.StatusInd saleStatus, 
            int memberId, int externalAuditId, string paymentMethodId, string userId, string siteId, string reference, int pcid, 
            MeldaRen.Core.HelperClasses.Enums.AccountTypeEnum accountType, SaleInvoice.SalesReceiptStatus salesReceiptStatus, out decimal totalPaid)
        {
            // Spreads the invoices' combined total over receipts already held on the member's
            // account, after moving the invoices to that account. Returns the id of the last
            // receipt fetched, or -1 after a failure, when totalPaid is also reset to 0.
            int salesReceiptId = 0;
            totalPaid = 0;

            try
            {
                // remainingAmount falls as receipts are used and ends the loop below once it is no
                // longer above zero.
                decimal amountPaid = invoicesToPay.Sum(e => e.Total);
                decimal remainingAmount = amountPaid;

                // Built on this object, so the member helper works over the same shared
                // connection.
                var memberManager = new Members(this);
                List<int> listInvoiceIds = invoicesToPay.Select(e => e.ID).ToList();
                bool isSplitted = true;
                // HasDiscountSalesInvoice may clear isSplitted through the ref argument, which
                // decides whether the split below runs.
                bool hasDiscount = HasDiscountSalesInvoice(invoicesToPay, amountPaid, ref isSplitted);
                int locationInd = 3;
                var saleDetails = new SaleDetails();

                // The split is asked to cover the whole sum as one payment at location 3; any
                // invoice ids it returns are added to the transfer list once each, skipping ids
                // already present.
                if (isSplitted)
                {
                    //automatic split and gather all split sales invoice ids, if there's a discount in the sales invoice
                    //perform a split (but the split date is different
                    List<SplittedPaymentAmount> splittedInvoiceIds = saleDetails.SplitInvoices(invoicesToPay.Select(i => i.ID).ToList(),
                        memberId,
                        new List<PaymentAmount>() { new PaymentAmount() { Amount = amountPaid, LocationInd = locationInd, PaymentMethod = paymentMethodId, PaymentReference = null } });
                    foreach (var pair in splittedInvoiceIds)
                    {
                        foreach (int invoiceId in pair.SalesInvoiceId)
                        {
                            if (!listInvoiceIds.Contains(invoiceId))
                            {
                                listInvoiceIds.Add(invoiceId);
                            }
                        }
                    }
                    
                }

                // Wrappers are made only for the invoices passed in, each owing its full total to
                // begin with; ids added by the split are transferred but get no allocation below.
                var wrapperInvoices = invoicesToPay.Select(c => new SalesInvoiceDetailsExtended(c) { RemainingTotalToPay = c.Total }).ToList();

                
                // The transaction begins only after the split and the wrappers are built, so the
                // transfer and every receipt update and allocation below fall inside it.
                StartTransaction();

                // Moves the listed invoices, including any from the split, to the account of the
                // given type.
                int totalTransfered = memberManager.TransferSales(memberId, listInvoiceIds, accountType);//Move from Account A -> B

                decimal receiptAmount;

                // Worked example: invoices of 30 and 50 (sum 80) with receipts of 60 then 40.
                // Receipt 60: the first invoice takes 30 and is paid, the second takes 30 and owes
                // 20, remaining becomes 20. Receipt 40: the second takes 20 and is paid, remaining
                // becomes -20 and the loop stops; totalPaid is 80.
                while (remainingAmount > 0)
                {
                    // Each pass takes the next receipt from the member's account of this type; the
                    // status argument passed in by the caller is overwritten here, so its incoming
                    // value is never read.
                    salesReceiptId = GetNextSalesReceiptIdForMemberFromAccount(memberId, accountType, out salesReceiptStatus, out receiptAmount);
                    // A zero amount means no further receipt can be used; the loop ends even if
                    // invoices are still owed, and salesReceiptId keeps the id from this last
                    // call.
                    if(receiptAmount == 0)
                    {
                        break;
                    }

                    // A receipt larger than what is still owed is only part used, so it is marked
                    // part allocated; otherwise it is used in full.
                    if (remainingAmount < receiptAmount)
                    {
                        salesReceiptStatus = SaleInvoice.SalesReceiptStatus.PartAllocated;
                    }
                    else
                    {
                        salesReceiptStatus = SaleInvoice.SalesReceiptStatus.Allocated;
                    }

                    UpdateSalesReceiptStatus(salesReceiptId, salesReceiptStatus, userId, pcid);
                    // What is still free on the current receipt, reduced as each invoice takes its
                    // share.
                    decimal tempRemainingAmount = receiptAmount;

                    foreach (var si in wrapperInvoices)
                    {
                            SaleInvoiceDetails sii = si.SalesInvoiceDetails;
                            // Starts at the amount still owed across all invoices and is then
                            // capped by the receipt's free amount and by this invoice's balance.
                            decimal tempSaleAmountAllocated = remainingAmount;

                            // Invoices already paid by an earlier receipt are skipped entirely.
                            if (!si.IsPaidCompletely)
                            {
                                // Once the receipt is used up the free amount stays at or below
                                // zero, so every later invoice waits for the next receipt.
                                if (tempRemainingAmount > 0)
                                {
                                    if (tempRemainingAmount < remainingAmount)
                                    {
                                        tempSaleAmountAllocated = tempRemainingAmount;
                                    }

                                    
                                    // An invoice owing no more than this share is paid off and its
                                    // balance set to zero, for example 30 owed against a share of
                                    // 60 allocates 30.
                                    if(tempSaleAmountAllocated >= si.RemainingTotalToPay)
                                    {
                                        tempSaleAmountAllocated = si.RemainingTotalToPay;
                                        if (tempSaleAmountAllocated == si.RemainingTotalToPay)
                                        {
                                            si.IsPaidCompletely = true;
                                        }
                                        si.RemainingTotalToPay = 0;
                                    }
                                    else
                                    {
                                        // The amount allocated is taken off what the invoice
                                        // still owed before this receipt, so an invoice that is
                                        // part paid across several receipts keeps its balance.
                                        si.RemainingTotalToPay = (si.RemainingTotalToPay - tempSaleAmountAllocated);
                                    }

                                    // The invoice takes the paid status once this receipt has
                                    // covered what it still owed; else it is part paid. The last
                                    // argument passes 0 rather than the member id.
                                    UpdateSalesInvoiceDetails(sii.ID, si.IsPaidCompletely ? saleStatus : SaleInvoice.StatusInd.Part_Paid,
                                        externalAuditId, sii.Total, sii.PaymentMethodId, sii.Reference, 0);

                                    // A zero share, such as for an invoice whose total is zero,
                                    // updates the invoice status but writes no allocation row.
                                    if (tempSaleAmountAllocated > 0)
                                    {
                                        InsertSalesRecAllocationsForSubs(salesReceiptId, sii.ID, userId, tempSaleAmountAllocated, pcid);
                                    }
                                }

                                // Takes this invoice's share off the receipt's free amount before
                                // the next invoice.
                                tempRemainingAmount -= tempSaleAmountAllocated;
                            }
                    }

                    // The whole receipt amount is taken off, even when the invoices used less, so
                    // the result can drop below zero and end the loop.
                    remainingAmount = remainingAmount - receiptAmount;
                }


                
                // A negative remainder counts as zero, so totalPaid is the sum less whatever the
                // receipts could not cover; with a 60 receipt only against 80 owed it is 60.
                totalPaid = amountPaid - Math.Max(remainingAmount, 0);
            }
            catch
            {
                // On any exception the transaction is rolled back, the connection is closed and -1
                // with a zero total tells the caller that nothing was paid.
                RollbackSqlTransaction();
                CloseConnection();
                totalPaid = 0;
                return -1;
            }
            // Commit and close run only on success. totalPaid reports the part of the invoice
            // total that the receipts covered.
            CommitSqlTransaction();
            // The connection is closed on success too, so later calls on this object depend on the
            // base class opening it again.
            CloseConnection();
            return salesReceiptId;

        }
        #endregion
    }
}
