/*
 * Pays, splits and creates sales invoices. Most methods validate their input and then hand loaded
 * Buisness.SaleInvoice objects to a receipt SaleInvoice, while the insert methods run stored
 * procedures through the parameter helpers inherited from BaseDataObject. PayInvoice, PayInvoices
 * and PayInvoicesWithSplitPayments check member, site, payment method and invoice IDs before
 * paying. SplitInvoices and AdjustInvoiceAfterMovePaidBoooking rewrite invoice totals and product
 * lines so they match payment portions. Data-access objects are built lazily, either with the
 * six-argument constructor's connection settings or parameterless, and receipts take their
 * location and type from state that only the byte? constructor sets up.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.HelperClasses.Enums;
using MeldaRen.Core.MemberReference;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.QueryObjects;
using PaymentMethodDetails = MeldaRen.Core.Data.PaymentMethodDetails;
using MemberBasket = MeldaRen.Core.Data.MemberBasket;
using Members = MeldaRen.Core.Data.Members;
using SaleInvoices = MeldaRen.Core.Data.SaleInvoices;
using SystemConfigurations = MeldaRen.Core.Data.SystemConfigurations;
using WebPayments = MeldaRen.Core.Data.WebPayments;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Summary description for SaleDetails.
    /// </summary>
    public class SaleDetails : BaseDataObject, ISaleDetails
    {
        #region Private Constants
        /// <summary>
        /// Last fallback payment method for new product-sale invoices, used when the supplied
        /// method, the WebPaymentMethod setting and the DefaultPaymentMethod setting all come out
        /// empty or "0".
        /// </summary>
        private const string DEFAULT_PAYMENT_METHOD = "CASH";
        #endregion

        #region Private Data Attributes
        /// <summary>
        /// Connection settings, set only by the six-argument constructor. The lazy getters test
        /// _serverName and, when it is null or empty, build their data objects with parameterless
        /// constructors instead of these values.
        /// </summary>
        private readonly string _dbName;
        private readonly string _serverName;
        private readonly string _userId;
        private readonly string _password;
        private readonly bool _useTrustedSecurity;
        private readonly string _applicationName;
        /// <summary>
        /// Data-access objects created on first use by the matching getter and reused for the life
        /// of this instance, so every later call in the same instance works on the same object.
        /// </summary>
        private IMembersData _dataMember = null;
        private IPaymentMethodsData _dataPaymentMethods = null;
        private ISalesInvoiceData _dataSalesInvoice = null;
        /// <summary>
        /// Separate from _dataSalesInvoice although both hold SaleInvoices instances; the
        /// GetSaleInvoicesDataObject overload that takes an existing object can also replace it.
        /// </summary>
        private ISaleInvoicesData _dataSaleInvoices = null;
        private IMemberBasket _dataMemberBasket = null;

        /// <summary>
        /// Location passed to every receipt SaleInvoice built here; only the byte? constructor sets
        /// it, so it stays null for instances made by the other constructors.
        /// </summary>
        private byte? _locationInd = null;
        /// <summary>
        /// Type indicators of the invoices being paid; GetTypeIndForSalesReceipt picks the
        /// smallest. The list exists only after the byte? constructor, otherwise adding and
        /// clearing do nothing and receipts get type 0.
        /// </summary>
        private List<byte> _saleInvoiceTypeInds = null;
        #endregion

        #region Properties
        /// <summary>
        /// Read only by Pay: when false, memberID 0 is rejected; when true, memberID 0 skips the
        /// member lookup and the payment goes ahead.
        /// </summary>
        public bool AllowNonMember { get; set; } = false;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor - overloaded
        /// </summary>
        public SaleDetails() { }

        /// <summary>
        /// Public constructor - overloaded
        /// </summary>
        /// <param name="dbName">Database to connect</param>
        /// <param name="serverName">SQL Server to connect</param>
        /// <param name="userId">Log on ID for SQL Server</param>
        /// <param name="password">Password for Loco ID</param>
        /// <param name="useTrustedSecurity">Normally False</param>
        /// <param name="applicationName">Name of the application</param>
        public SaleDetails(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName) : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            // Copies kept so the lazy getters can build their own data objects against the same
            // database, server and credentials that were given to the base class.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="locationInd"> Location Indicator</param>
        public SaleDetails(byte? locationInd)
        {
            // A null location leaves _locationInd null; the value is handed unchanged to each
            // receipt SaleInvoice.
            if (locationInd.HasValue)
                _locationInd = locationInd.Value;
            // Creating the list here is what turns on receipt type selection; instances from other
            // constructors keep it null.
            _saleInvoiceTypeInds = new List<byte>();
        }

        /// <summary>
        /// Public constructor - overloaded
        /// </summary>
        /// <param name="shareConnectionWithObject">Object to share the connection with</param>
        public SaleDetails(BaseDataObject shareConnectionWithObject) : base(shareConnectionWithObject) { }
        #endregion

        #region Public Methods

        /// <summary>
        /// Passes a null payment method, so the receipt method is chosen from the site
        /// configuration according to the invoice total.
        /// </summary>
        public bool PayInvoice(int salesInvoiceID, int memberID, int onlineAuthID, string paymentSiteID, string userId)
        {
            return PayInvoice(salesInvoiceID, memberID, onlineAuthID, paymentSiteID, null, userId);
        }

        /// <summary>
        /// Returns false without paying when the ID is not positive, the invoice does not load, or
        /// it is already Paid; otherwise it returns the result of the receipt's PayInvoices call
        /// for this one invoice.
        /// </summary>
        public bool PayInvoice(int salesInvoiceID, int memberID, int onlineAuthID, string paymentSiteID, string paymentMethodID, string userId)
        {
            //Refuse if id is not provided
            if (!(salesInvoiceID > 0)) return false;

            Buisness.SaleInvoice invoice = new Buisness.SaleInvoice(salesInvoiceID);

            //Refuse if invoice with specified is is not found
            if (!(invoice.DataState == DataState.Loaded)) return false;

            //Refuse if the invoice is already marked as Paid
            if (Constants.SaleInvoice.StatusInd.Paid == invoice.StatusInd)
                return false;

            //Prepare Receipt
            var config = new Buisness.SystemConfigurations(paymentSiteID);
            // An explicit method wins. Otherwise an invoice with a positive total uses the site's
            // WebPaymentMethod setting and any other total uses DefaultPaymentMethod; e.g. total
            // 12.50 with no method gives config["WebPaymentMethod"], total 0 gives
            // config["DefaultPaymentMethod"].
            var receiptPaymentMethodId = paymentMethodID ?? (invoice.Total > 0 ? config["WebPaymentMethod"] : config["DefaultPaymentMethod"]);

            // Clearing first makes the receipt type depend on this invoice alone: when the list
            // exists, the single added type is also the smallest, so the receipt gets the
            // invoice's own type.
            ClearSaleInvoiceTypeInds();
            AddSaleInvoiceTypeInds(invoice.TypeInd);
            // The receipt object does the actual payment; it takes this instance's location and
            // the chosen type, not the invoice's own location.
            Buisness.SaleInvoice receipt = new Buisness.SaleInvoice(_locationInd, GetTypeIndForSalesReceipt());

            //Finalize the Payment
            bool payInv = receipt.PayInvoices(new List<Buisness.SaleInvoice>() { invoice }, memberID, receiptPaymentMethodId, paymentSiteID, userId, onlineAuthID);

            // The same false is returned for the early refusals above and for a failed payment, so
            // callers see one outcome for all of them.
            return payInv;
        }

        /// <summary>
        /// Standard-account form of PayInvoices; returns the ID that Pay produces and passes its
        /// totalPaid through.
        /// </summary>
        public int PayInvoices(List<int> salesInvoiceIDs, int memberID, int onlineAuthID, string paymentSiteID, string paymentMethodID, string userId, string reference, int pcid , out decimal totalPaid)
        {
            return Pay(salesInvoiceIDs, memberID, onlineAuthID, paymentSiteID, paymentMethodID, userId, reference, pcid, out totalPaid, AccountTypeEnum.Standard);
        }

        /// <summary>
        /// Pays the specified invoice of specified member with speciifed account type
        /// </summary>
        /// <param name="salesInvoiceIDs">Invoice IDs</param>
        /// <param name="memberID">Invoice Paying Member's Id</param>
        /// <param name="onlineAuthID">Authorization ID - optional, passs 0 when not used</param>
        /// <param name="paymentSiteID">Site Id</param>
        /// <param name="paymentMethodID">Payment Method</param>
        /// <param name="userId">User Id</param>
        /// <param name="pcid">Physical counter Id</param>
        /// <param name="totalPaid">Total amount paid</param>
        public int PayInvoices(List<int> salesInvoiceIDs, int memberID, int onlineAuthID, string paymentSiteID, string paymentMethodID, string userId, string reference, int pcid, out decimal totalPaid, AccountTypeEnum accountType)
        {
            // AccountTypeEnum.Cashless takes the member billing account path in Pay,
            // AccountTypeEnum.Invoicing throws NotImplementedException there, and any other type
            // pays through a single receipt.
            return Pay(salesInvoiceIDs, memberID, onlineAuthID, paymentSiteID, paymentMethodID, userId, reference, pcid, out totalPaid, accountType);
        }

        /// <summary>
        /// Lazily creates the basket data object, parameterless when no server name was given and
        /// with the stored settings otherwise; SplitInvoices uses it to decide whether a new split
        /// invoice goes into the basket.
        /// </summary>
        private IMemberBasket GetMemberBasketData()
        {
            if (_dataMemberBasket == null)
            {
                if (String.IsNullOrEmpty(_serverName))
                    _dataMemberBasket = new MemberBasket();
                else
                    _dataMemberBasket = new MemberBasket(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }

            return _dataMemberBasket;
        }

        #region private methods
        /// <summary>
        /// Same lazy pattern for member lookups; SplitInvoices, PayInvoicesWithSplitPayments and
        /// Pay all retrieve member details through this one object.
        /// </summary>
        private IMembersData GetMemberDataObject()
        {
            if (_dataMember == null)
            {
                if (String.IsNullOrEmpty(_serverName))
                {
                    _dataMember = new Members();
                }
                else
                {
                    _dataMember = new Members(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                        _applicationName);
                }
            }
            return _dataMember;
        }

        /// <summary>
        /// Lazy payment method data object, used by SplitInvoices to validate payment method IDs;
        /// the other payment paths build their own PaymentMethodDetails instead.
        /// </summary>
        private IPaymentMethodsData GetPaymentMethodsDataObject()
        {
            if (_dataPaymentMethods == null)
            {
                if (String.IsNullOrEmpty(_serverName))
                {
                    _dataPaymentMethods = new PaymentMethodDetails();
                }
                else
                {
                    _dataPaymentMethods = new PaymentMethodDetails(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                        _applicationName);
                }
            }
            return _dataPaymentMethods;
        }

        /// <summary>
        /// Lazy ISalesInvoiceData that SplitInvoices uses for ID validation and UpdateSalesInvoice;
        /// it is a different instance from the one cached in _dataSaleInvoices.
        /// </summary>
        private ISalesInvoiceData GetSalesInvoiceDataObject()
        {
            if (_dataSalesInvoice == null)
            {
                if (String.IsNullOrEmpty(_serverName))
                {
                    _dataSalesInvoice = new SaleInvoices();
                }
                else
                {
                    _dataSalesInvoice = new SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                        _applicationName);
                }
            }
            return _dataSalesInvoice;
        }

        /// <summary>
        /// Create SaleInvoice Object with existing ISaleInvoicesData
        /// </summary>
        private ISaleInvoicesData GetSaleInvoicesDataObject(ISaleInvoicesData saleInvoicesData)
        {
            // A supplied object replaces the cached one, so the parameterless overload returns it
            // from then on too; with null, the cached or a newly built object is used.
            if (saleInvoicesData != null)
                _dataSaleInvoices = saleInvoicesData;

            if (_dataSaleInvoices == null)
            {
                if (String.IsNullOrEmpty(_serverName))
                {
                    _dataSaleInvoices = new SaleInvoices();
                }
                else
                {
                    _dataSaleInvoices = new SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                        _applicationName);
                }
            }
            return _dataSaleInvoices;
        }

        /// <summary>
        /// Returns the cached ISaleInvoicesData and builds it once on first use; SplitInvoices
        /// loads invoices and product lines through it.
        /// </summary>
        private ISaleInvoicesData GetSaleInvoicesDataObject()
        {
            if (_dataSaleInvoices == null)
            {
                if (String.IsNullOrEmpty(_serverName))
                {
                    _dataSaleInvoices = new SaleInvoices();
                }
                else
                {
                    _dataSaleInvoices = new SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity,
                        _applicationName);
                }
            }
            return _dataSaleInvoices;
        }

        #endregion

        #region Split Invoice
        /// <summary>
        /// Splits without copying web payments onto the invoices created by the split.
        /// </summary>
        public List<Transport.ResultObjects.SplittedPaymentAmount> SplitInvoices(List<int> salesInvoiceId, int memberId, List<PaymentAmount> paymentAmounts)
        {
            return SplitInvoices(salesInvoiceId, memberId, paymentAmounts, false);
        }

        /// <summary>
        /// Walks the invoices in order against the payment amounts and returns one
        /// SplittedPaymentAmount per payment amount, each listing the invoice IDs it covers. When a
        /// payment runs out inside an invoice, that invoice's total is cut to the rest of the
        /// payment, a new invoice takes the remaining total and product lines, and the loop goes on
        /// with the new invoice and the next payment. Example: payments 5 and 5.50 against one
        /// 10.50 invoice give two entries, the first naming the original invoice and the second the
        /// new one.
        /// </summary>
        public List<Transport.ResultObjects.SplittedPaymentAmount> SplitInvoices(List<int> salesInvoiceId, int memberId, List<PaymentAmount> paymentAmounts, bool updateWebPayments)
        {
            // Member -999 is refused with the archived-member message before any lookup.
            if (memberId == -999)
            {
                throw new ArgumentException("Archived Member(s) are not supported for this operation.");
            }
            IMembersData memberData = GetMemberDataObject();
            MemberDetails memberDetails = memberData.Retrieve(memberId);
            // memberId 0 passes even though Retrieve finds no member; any other ID must resolve to
            // an existing member.
            if (memberDetails.MemberId == 0 && memberId != 0) throw new ArgumentException("Member with specified ID does not exist");
            IPaymentMethodsData paymentMethodsData = GetPaymentMethodsDataObject();
            // Only non-empty payment methods are validated. A payment amount without a method is
            // not checked here, and its empty method is later written onto an invoice it splits.
            List<string> p = paymentAmounts.Where(e => !string.IsNullOrEmpty(e.PaymentMethod)).Select(e => e.PaymentMethod).ToList();
            DataTable inValidPaymentIds = paymentMethodsData.ValidatePaymentMethodsIds(p.ToArray());
            // A returned table with rows stops the split with an exception before any invoice is
            // touched.
            if (inValidPaymentIds != null && inValidPaymentIds.Rows.Count > 0)
            {
                throw new ArgumentException("Payment Methods specified are not valid");
            }
            ISalesInvoiceData data = GetSalesInvoiceDataObject();
            DataTable dt = data.ValidateSalesInvoiceIds(salesInvoiceId.ToArray());
            // Any row returned for the invoice IDs aborts the split before anything is written.
            if (dt != null && dt.Rows.Count > 0)
            {
                throw new ArgumentException(string.Format("SalesInvoice Id(s) are not valid"), "salesInvoiceID");
            }
            List<Transport.ResultObjects.SplittedPaymentAmount> result = new List<Transport.ResultObjects.SplittedPaymentAmount>();
            int paymentAmountCounter = 0;
            // At least one payment amount is needed, because the first is read by index. Its
            // amount is rounded to two places so it compares exactly with the rounded invoice
            // totals.
            PaymentAmount paymentAmount = paymentAmounts[paymentAmountCounter];
            Transport.ResultObjects.SplittedPaymentAmount splittedPaymentAmount = new Transport.ResultObjects.SplittedPaymentAmount
            {
                Amount = paymentAmount.Amount,
                PaymentMethodId = paymentAmount.PaymentMethod,
                SalesInvoiceId = new List<int>()
            };
            decimal paymentRemainingAmount = Math.Round(paymentAmount.Amount, 2);
            // IDs of the invoices created by splitting, kept for the optional web payment copy at
            // the end.
            List<int> addedIdList = new List<int>();
            foreach (int id in salesInvoiceId)
            {
                // Each invoice is loaded through the shared ISaleInvoicesData, and its total is
                // rounded to two places for the comparisons below.
                Buisness.SaleInvoice saleInvoice = new Buisness.SaleInvoice(id, GetSaleInvoicesDataObject());

                decimal totalInvoiceAmount = Math.Round(saleInvoice.Total, 2);

                // saleInvoice becomes null once the current invoice is fully assigned; after a
                // partial split it is replaced by the new remainder invoice, so one original ID
                // can go round this loop several times.
                while (saleInvoice != null)
                {
                    // With the payment used up, the invoice is only listed under the current split
                    // and not changed. The same happens after the last payment amount: any later
                    // invoices are appended to the final split, which is already in the result.
                    if (paymentRemainingAmount == 0)
                    {
                        // This sales invoice will be needed in the next iteration 
                        splittedPaymentAmount.SalesInvoiceId.Add(saleInvoice.ID);
                        saleInvoice = null;
                    }
                    else if (paymentRemainingAmount >= totalInvoiceAmount)
                    {
                        // The whole invoice fits; e.g. 20 left and an invoice of 12.40 leaves 7.60
                        // for the next invoice.
                        paymentRemainingAmount = paymentRemainingAmount - totalInvoiceAmount;
                        splittedPaymentAmount.SalesInvoiceId.Add(saleInvoice.ID);
                        saleInvoice = null;
                    }
                    else
                    {
                        // The same cached object used for loading, here used to read and rewrite
                        // product lines.
                        ISaleInvoicesData saleInvoiceData = GetSaleInvoicesDataObject();

                        // partialAmount starts at the full rounded total and becomes the new
                        // invoice's total once the paid part is taken off, e.g. 10.50 − 5 = 5.50.
                        decimal partialAmount = totalInvoiceAmount;

                        //staff can payoff with part of the amount, for example $5 or more of a $10.50 total invoice
                        decimal itemAmountToBePaidInThisIteration = paymentRemainingAmount; //eg. amount of 5

                        // The original method and location are kept so that the new invoice
                        // inherits them and the failure path below can restore them.
                        string paymentMethodId = saleInvoice.PaymentMethodId;
                        int locationInd = saleInvoice.LocationInd;

                        // Current Invoice
                        data.UpdateSalesInvoice(saleInvoice.ID, Constants.SaleInvoice.StatusInd.Unpaid, saleInvoice.ExternalAudit, 0,
                            paymentAmount.PaymentMethod, saleInvoice.Reference, saleInvoice.ProFormaInd,
                            paymentRemainingAmount, paymentAmount.LocationInd);
                        // The update above runs first, so the current invoice is unpaid with
                        // amount paid 0, the portion's method and location, and a total equal to
                        // what was left of the payment. The rest of the total goes to the new
                        // invoice, and the payment counts as used up.
                        partialAmount = partialAmount - paymentRemainingAmount;
                        paymentRemainingAmount = 0;

                        // The shortened invoice belongs to the current payment portion.
                        splittedPaymentAmount.SalesInvoiceId.Add(saleInvoice.ID);

                        //Create New Invoice 
                        var newInvoiceFirst = false;
                        // The new invoice is added to the basket only when the basket check for
                        // this member and the original invoice returns true.
                        if (GetMemberBasketData().ValidateMemberBasketSalesInvoiceID(memberId, saleInvoice.ID) == true)
                        {
                            newInvoiceFirst = true;
                        }

                        SystemConfiguration idData = new SystemConfiguration();

                        //get next sales invoice ID
                        int newSalesInvoiceID = Convert.ToInt32(idData.GetNextItemValue("NextSalesInvoiceID", saleInvoice.SiteId,
                            true));                        
                        
                        // cache the newly created sales invoice
                        addedIdList.Add(newSalesInvoiceID);
                        
                        // Call method that inserts sales invoice                        
                        if (!InsertSalesInvoice(newSalesInvoiceID, saleInvoice.MemberId, saleInvoice.ForMemberId, paymentMethodId, partialAmount, saleInvoice.Reference, (byte)saleInvoice.TypeInd, saleInvoice.LinkId, saleInvoice.UserId, saleInvoice.PCID, saleInvoice.SiteId, 0, saleInvoice.DueDate, saleInvoice.RaisedSiteId, saleInvoice.SaleLinkId, locationInd, saleInvoice.AccountTypeInd, newInvoiceFirst))
                        {
                            // When the insert fails, the current invoice gets back its own method,
                            // location and full unrounded total before the exception. No product
                            // lines have been changed at this point.
                            data.UpdateSalesInvoice(saleInvoice.ID, Constants.SaleInvoice.StatusInd.Unpaid, saleInvoice.ExternalAudit, 0,
                                paymentMethodId, saleInvoice.Reference, saleInvoice.ProFormaInd,
                                saleInvoice.Total, locationInd);
                            throw new Exception("failed");
                        }
                        
                        //create the sale invoice item objects
                        List<SalesInvoiceProduct> invoiceItems = saleInvoiceData.GetSalesInvoiceProductsBySalesInvoiceID(saleInvoice.ID);
                        // Lines are handled in ProductCounter order, so the payment portion covers
                        // the earliest lines first.
                        invoiceItems = invoiceItems.OrderBy(e => e.ProductCounter).ToList();
                        // Numbers the lines inserted into the new invoice from 1 upward.
                        int productCounter = 0;
                        foreach (SalesInvoiceProduct item in invoiceItems)
                        {
                            // A line's value is its rounded amount times its rounded quantity,
                            // e.g. 4.00 × 3 = 12.00.
                            decimal itemIAmount = Math.Round(item.Amount, 2) * Math.Round(item.Quantity);
                            // Lines that fit into what is left to pay in this pass stay unchanged
                            // on the current invoice and are not copied.
                            if (itemIAmount <= itemAmountToBePaidInThisIteration)
                            {
                                itemAmountToBePaidInThisIteration = itemAmountToBePaidInThisIteration - itemIAmount;
                                // invoice is less than what we need so nothing to do here
                                continue;
                            }
                            // Once the payment is used up, itemAmountToBePaidInThisIteration is 0,
                            // so every later line with a positive value also reaches this point:
                            // it is set to 0 on the current invoice and copied at full value to
                            // the new one.
                            if (Math.Round(item.Quantity) == 1)
                            {
                                #region New Invoice
                                // Single-quantity line, e.g. 10.50 with 5 left: the current
                                // invoice's line becomes 5, and the new invoice gets a 5.50 line
                                // and an extra zero-amount line with quantity -1.
                                decimal history = Math.Round(item.Amount, 2);

                                //Deactivate the item
                                item.Amount = itemAmountToBePaidInThisIteration;
                                saleInvoiceData.UpdateSalesInvoiceProduct(item);

                                // Create a part with part paid amount
                                item.SalesInvoiceID = newSalesInvoiceID;
                                // The same item object is reused. It was saved on the current
                                // invoice before SalesInvoiceID was switched, and now carries the
                                // unpaid rest to the new invoice.
                                item.Amount = history - itemAmountToBePaidInThisIteration;
                                item.ProductCounter = ++productCounter;
                                saleInvoiceData.InsertSalesInvoiceProduct(item);

                                // A second copy with amount 0 and quantity -1 is inserted under
                                // the next counter.
                                item.Amount = 0;
                                item.Quantity = -1;
                                item.ProductCounter = ++productCounter;
                                saleInvoiceData.InsertSalesInvoiceProduct(item);
                                // Nothing of this payment is left for the lines that follow.
                                itemAmountToBePaidInThisIteration = 0;
                                #endregion
                            }
                            else
                            {
                                #region New Invoice
                                // Multi-quantity line, e.g. amount 4 and quantity 3 with 5 left:
                                // the current line becomes 5 × 1, and the new invoice gets 7 × 1
                                // (12 − 5) plus a zero-amount line of quantity 1 (3 − 2).
                                decimal itemAmount = Math.Round(item.Amount, 2);
                                decimal itemQuantity = Math.Round(item.Quantity);

                                // The paid portion is recorded as one unit on the current invoice.
                                item.Amount = itemAmountToBePaidInThisIteration;
                                item.Quantity = 1;
                                saleInvoiceData.UpdateSalesInvoiceProduct(item);

                                item.SalesInvoiceID = newSalesInvoiceID;
                                // The remaining value of the whole line, not of one unit, goes
                                // onto a single new line.
                                decimal listedRemainingAmount = ((itemQuantity * itemAmount) - itemAmountToBePaidInThisIteration);
                                item.Amount = listedRemainingAmount;
                                item.Quantity = 1;
                                item.ProductCounter = ++productCounter;
                                saleInvoiceData.InsertSalesInvoiceProduct(item);

                                item.Amount = 0;
                                // Zero-amount line with quantity Q − 2; for a quantity of 2 this
                                // line has quantity 0.
                                item.Quantity = (itemQuantity - 2);
                                item.ProductCounter = ++productCounter;
                                saleInvoiceData.InsertSalesInvoiceProduct(item);

                                itemAmountToBePaidInThisIteration = 0;
                                #endregion
                            }
                        }
                        // The new remainder invoice is reloaded, so the loop continues with its
                        // stored total against the next payment amount.
                        saleInvoice = new Buisness.SaleInvoice(newSalesInvoiceID, GetSaleInvoicesDataObject());
                        totalInvoiceAmount = Math.Round(saleInvoice.Total, 2);
                    }
                    // Closes the current portion once its amount is used up. Contains compares the
                    // object itself, so each portion is added only once and the counter only
                    // advances then.
                    if (paymentRemainingAmount == 0)
                    {
                        if (!result.Contains(splittedPaymentAmount))
                        {
                            paymentAmountCounter++;
                            result.Add(splittedPaymentAmount);
                        }
                        // The next portion starts with its amount as given; only the first
                        // portion's amount was rounded. When no portion is left, the remaining
                        // amount stays 0.
                        if (paymentAmountCounter < paymentAmounts.Count)
                        {
                            paymentAmount = paymentAmounts[paymentAmountCounter];
                            paymentRemainingAmount = paymentAmount.Amount;

                            splittedPaymentAmount = new Transport.ResultObjects.SplittedPaymentAmount
                            {
                                Amount = paymentAmount.Amount,
                                PaymentMethodId = paymentAmount.PaymentMethod,
                                SalesInvoiceId = new List<int>()
                            };
                        }
                    }
                }
            }

            // Each invoice created by the split gets a copy of the web payment of the first listed
            // invoice ID.
            if (updateWebPayments)
            {
                WebPayments wp = new WebPayments();
                foreach (int addedId in addedIdList)
                {
                    wp.DuplicateWebPayment(salesInvoiceId[0], addedId);
                }
            }

            return result;
        }
        #endregion

        #region Adjust Invoice after move Paid Booking
        /// <summary>
        /// Moves the paid parts of the old invoice's split family onto the new invoice and reduces
        /// the new invoice's product lines by what those parts already paid. Throws when either ID
        /// is not positive. Returns true early when the related list exists but holds no invoice
        /// with status 2, which the request class documents as Paid; an empty list counts as none.
        /// </summary>
        public bool AdjustInvoiceAfterMovePaidBoooking(int invoiceId, int newInvoiceId, bool addItemInBasket)
        {
            bool result = false;
            if (invoiceId <= 0 || !(newInvoiceId > 0))
            {
                throw new ArgumentException("Invioce id not supported for this operation.");
            }
            // All data access here goes through this SaleInvoices object, built with this instance
            // passed in.
            SaleInvoices sales = new SaleInvoices(this);
            SalesInvoice newSalesInvoice = sales.GetSalesInvoiceByID(newInvoiceId);
            // Related invoices are those whose SaleLinkID equals the old invoice ID.
            List<SalesInvoice> allRelatedSalesInvoice = sales.GetSalesInvoicesBySaleLinkID(invoiceId);
            if (allRelatedSalesInvoice != null)
            {
                var paidSalesInvoice = allRelatedSalesInvoice.Where(e => e.StatusInd == 2).ToList();
                // The new invoice becomes the head of its own link family before the related
                // invoices are pointed at it.
                newSalesInvoice.SaleLinkID = newSalesInvoice.ID;
                sales.UpdateSalesInvoice(newSalesInvoice);
                if (paidSalesInvoice.Count == 0) return true;
            }
            if (newSalesInvoice != null)
            {
                ISaleInvoicesData salesInvoicesData;
                decimal amountBalance;
                amountBalance = 0;
                // Passing sales also makes it the cached ISaleInvoicesData for this instance from
                // now on.
                salesInvoicesData = GetSaleInvoicesDataObject(sales);
                List<SalesInvoiceProduct> allItemInOldInvoice = salesInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(invoiceId);
                List<SalesInvoiceProduct> allItemInNewInvoice = salesInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(newInvoiceId);
                // Both line lists are sorted by ProductCounter, so when a product appears more
                // than once, the line with the lowest counter is the one matched.
                allItemInOldInvoice = allItemInOldInvoice.OrderBy(e => e.ProductCounter).ToList();
                allItemInNewInvoice = allItemInNewInvoice.OrderBy(e => e.ProductCounter).ToList();
                // The old invoice's lines are zeroed only in memory. They act as per-product
                // totals of what the paid parts covered and are never saved.
                foreach (SalesInvoiceProduct oldItemInOldInvoice in allItemInOldInvoice)
                {
                    oldItemInOldInvoice.Amount = 0;
                }
                // Every related invoice is relinked to the new invoice and takes its LinkID,
                // whatever its status.
                foreach (var item in allRelatedSalesInvoice)
                {
                    item.SaleLinkID = newInvoiceId;
                    item.LinkID = newSalesInvoice.LinkID;
                    // A paid part with a zero total has its product lines zeroed in the database.
                    if (item.StatusInd == 2 && item.Total == 0)
                    {
                        List<SalesInvoiceProduct> oldItemOfInvoice = salesInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(item.ID);
                        foreach (var oldItem in oldItemOfInvoice)
                        {
                            oldItem.Amount = 0m;
                            salesInvoicesData.UpdateSalesInvoiceProduct(oldItem);
                        }
                    }

                    sales.UpdateSalesInvoice(item);
                    // A paid part with a positive total adds each of its line amounts to the
                    // old-invoice line with the same ProductID; its lines for products not on the
                    // old invoice are ignored.
                    if (item.StatusInd == 2 && item.Total > 0)
                    {
                        List<SalesInvoiceProduct> oldItemOfInvoice = salesInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(item.ID);
                        foreach (var oldItem in oldItemOfInvoice)
                        {
                            foreach (SalesInvoiceProduct oldItemInOldInvoice in allItemInOldInvoice)
                            {
                                if (oldItemInOldInvoice.ProductID == oldItem.ProductID)
                                {
                                    oldItemInOldInvoice.Amount = (oldItemInOldInvoice.Amount + oldItem.Amount);
                                    break;
                                }
                            }
                        }
                    }
                }
                // Each accumulated amount is subtracted from the first new-invoice line with the
                // same product, and the balance sums only the lines matched this way. Example: a
                // new line of 25 for product P and a paid part that covered 8 of P give a line of
                // 17 and a balance of 17.
                foreach (var oldItemInOldInvoice in allItemInOldInvoice)
                {
                    foreach (var newItem in allItemInNewInvoice)
                    {
                        if (oldItemInOldInvoice.ProductID == newItem.ProductID)
                        {
                            newItem.Amount = (newItem.Amount - oldItemInOldInvoice.Amount);
                            amountBalance += newItem.Amount;
                            salesInvoicesData.UpdateSalesInvoiceProduct(newItem);
                            break;
                        }
                    }
                }
                var memberBasket = new MemberBasket(this);
                var basket = sales.GetMemberBasket(newSalesInvoice.MemberID, 0);
                // The old invoice's entry is removed when it is found in the basket of the new
                // invoice's member.
                var removeNewInvoice = basket.Find(a => a.SalesInvoiceId == invoiceId);
                if (removeNewInvoice != null)
                {
                    memberBasket.Delete(newSalesInvoice.MemberID, removeNewInvoice.SalesInvoiceId);
                }
                // The new invoice leaves the basket when the caller does not want it there or when
                // nothing remains to pay.
                if (!addItemInBasket || amountBalance == 0)
                {
                    memberBasket.Delete(newSalesInvoice.MemberID, newInvoiceId);
                }
                // A zero balance means the paid parts cover the new invoice, so all of its lines
                // are zeroed.
                if (amountBalance == 0)
                {
                    var paidAllItemInNewInvoice = salesInvoicesData.GetSalesInvoiceProductsBySalesInvoiceID(newInvoiceId);
                    foreach (var item in paidAllItemInNewInvoice)
                    {
                        item.Amount = 0m;
                        salesInvoicesData.UpdateSalesInvoiceProduct(item);
                    }
                }
                // With a zero balance the status becomes 2, otherwise 0, and the total is set to
                // the balance; e.g. a balance of 17 leaves the invoice at status 0 with total 17.
                newSalesInvoice.StatusInd = amountBalance == 0 ? 2 : 0;
                newSalesInvoice.Total = amountBalance;
                sales.UpdateSalesInvoice(newSalesInvoice);
                result = true;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Pays invoices with several payment amounts, issuing one receipt per pairing of invoice
        /// and payment and returning one PaymentAmount result per receipt. When a payment ends
        /// inside an invoice, that invoice is cut to the payment, the rest moves to a new invoice
        /// linked to it, and the next payment goes on with that new invoice. totalPaid ends up as
        /// the sum of the invoice totals, not the last receipt's amount.
        /// </summary>
        public List<Transport.ResultObjects.PaymentAmount> PayInvoicesWithSplitPayments(List<int> salesInvoiceIDs, int memberID, int onlineAuthID, string paymentSiteID, string paymentMethodID, string userId, string reference, int pcid, out decimal totalPaid, List<PaymentAmount> paymentAmounts)
        {
            var result = new List<Transport.ResultObjects.PaymentAmount>();
            List<Buisness.SaleInvoice> saleInvoices = new List<Buisness.SaleInvoice>();

            // -999 is refused first; after that memberID 0 passes without a member, and any other
            // ID must exist.
            if (memberID == -999)
            {
                throw new ArgumentException("Archived Member(s) are not supported for this operation.");
            }
            IMembersData memberData = GetMemberDataObject();
            MemberDetails memberDetails = memberData.Retrieve(memberID);
            if (memberDetails.MemberId == 0 && memberID != 0) throw new ArgumentException("Member with specified ID does not exist");

            //Validate Payment Amount Method(s) IDs
            PaymentMethodDetails paymentMethodDetails = new PaymentMethodDetails();            
            // When given, the separate paymentMethodID joins the IDs validated here and the EFT
            // checks further down.
            var pids = paymentAmounts.Where(e => (!string.IsNullOrEmpty(e.PaymentMethod))).Select(e => e.PaymentMethod).ToList();
            if (!string.IsNullOrEmpty(paymentMethodID))
            {
                pids.Add(paymentMethodID);
            }
            // A returned table with rows means at least one ID was rejected, and the call stops
            // before any invoice is loaded.
            DataTable dt = paymentMethodDetails.ValidatePaymentMethodsIds(pids.ToArray());
            if (dt != null && dt.Rows.Count > 0)
            {
                throw new ArgumentException(string.Format("Payment Method Id : {0} does not exist", paymentMethodID),
                    "paymentMethodID");
            }

            // Validate PaymentMethodID : Either all or no Payment Amount should have Payment Method
            int totalPaymentAmount = paymentAmounts.Count();
            // Either every payment amount has a method or none does; e.g. three amounts with two
            // methods are rejected. With none, each receipt uses paymentMethodID.
            int totalPaymentAmountWithPaymentMethod = paymentAmounts.Where(e => (!string.IsNullOrEmpty(e.PaymentMethod))).Count();
            if (totalPaymentAmountWithPaymentMethod != totalPaymentAmount && totalPaymentAmountWithPaymentMethod != 0)
            {
                throw new ArgumentException("Either all or no Payment Amounts should have Payment Method ID");
            }

            //Validate Site Id
            if (string.IsNullOrEmpty(paymentSiteID))
            {
                throw new ArgumentException("Site ID is mandatory, but not specified", "paymentSiteID");
            }

            // The overall reference and each payment reference are limited to 25 characters; both
            // end up on invoices and receipts.
            if (!string.IsNullOrEmpty(reference) && reference.Length > 25)
            {
                throw new ArgumentException("Reference cannot be greater than 25 characters", "Reference");
            }

            if (paymentAmounts.Any(e => (!string.IsNullOrEmpty(e.PaymentReference) && e.PaymentReference.Length > 25)))
            {
                throw new ArgumentException("Reference cannot be greater than 25 characters", "Reference");
            }

            // The site must exist; this lookup comes after the plain argument checks.
            Data.Sites sites = new Data.Sites();
            dt = sites.GetSiteById(paymentSiteID);
            if (dt == null || dt.Rows.Count == 0)
            {
                throw new ArgumentException(string.Format("Site Id : {0} does not exist", paymentSiteID), "siteID");
            }

            //calculate total Amount of invoice passed
            decimal totalInvoicingAmount = 0;

            // A null or empty invoice list is refused before any lookup.
            if (salesInvoiceIDs == null || salesInvoiceIDs.Count == 0)
            {
                throw new ArgumentException("SalesInvoices are required, but not specified");
            }

            ISalesInvoiceData salesInvoiceData = new SaleInvoices();
            dt = salesInvoiceData.ValidateSalesInvoiceIds(salesInvoiceIDs.ToArray());
            if (dt != null && dt.Rows.Count > 0)
            {
                // Rows returned by the validation name the unknown IDs, which are joined into the
                // message, e.g. "12, 15".
                var invalidSalesInvoiceIds = dt.Select().Select(e => e["ID"].ToString()).ToArray();
                var invalidSalesInvoiceIdsAsString = string.Join(", ", invalidSalesInvoiceIds);
                throw new ArgumentException(string.Format("SalesInvoice Id(s) : {0} does not exist", invalidSalesInvoiceIdsAsString), "salesInvoiceIDs");
            }

            // The type list is reset so the receipt type reflects only these invoices.
            ClearSaleInvoiceTypeInds();
            foreach (int sid in salesInvoiceIDs)
            {
                Buisness.SaleInvoice si = new Buisness.SaleInvoice(sid);
                // An invoice without its own reference takes the overall reference, in memory
                // only.
                if (string.IsNullOrEmpty(si.Reference)) si.Reference = reference;
                saleInvoices.Add(si);
                AddSaleInvoiceTypeInds(si.TypeInd);
                totalInvoicingAmount = totalInvoicingAmount + si.Total;
            }

            // Every invoice must be Unpaid, whatever its total.
            var invalidInvoices = saleInvoices.Where(e => e.StatusInd != Constants.SaleInvoice.StatusInd.Unpaid).Select(e => e.ID.ToString()).ToList();
            if (invalidInvoices != null && invalidInvoices.Count > 0)
            {
                throw new ArgumentException(string.Format("SalesInvoice Id(s) : {0} are not valid", string.Join(",", invalidInvoices.ToArray())), "salesInvoiceIDs");
            }
            // Invoices of another member are allowed only when that member is linked to memberID;
            // each distinct other member is checked, and the first unlinked one stops the call.
            invalidInvoices = saleInvoices.Where(e => e.MemberId != memberID).Select(e => e.ID.ToString()).ToList();
            if (invalidInvoices != null && invalidInvoices.Count > 0)
            {
                List<int> linkedMemberIds = saleInvoices.Where(e => e.MemberId != memberID).Select(e => e.MemberId).Distinct().ToList();
                Members linkedMember = new Members();
                foreach (int linkedMemberId in linkedMemberIds)
                {
                    if (!linkedMember.AreMembersLinked(memberID, linkedMemberId))
                        throw new ArgumentException(string.Format("SalesInvoice Id(s) : {0} does not link to specified member ", string.Join(",", invalidInvoices.ToArray())), "salesInvoiceIDs");
                }
            }

            // Validate Payment Amounts
            if (paymentAmounts.Any(e => (e.Amount < 0.0m)))
            {
                throw new ArgumentException("The payment amount cannot be negative");
            }

            // The payment amounts must add up exactly to the unrounded invoice totals; e.g.
            // invoices of 10 and 20.50 need amounts totalling 30.50.
            decimal totalPaymentAmounts = paymentAmounts.Sum(e => e.Amount);
            if (totalPaymentAmounts != totalInvoicingAmount)
            {
                throw new ArgumentException("Amount(s) specified does not match with that of Sales Invoice(s)");                
            }

            // Validate Payment Method Ids
            Buisness.PaymentMethodDetails pmdetails = new Buisness.PaymentMethodDetails();

            foreach (var paymentId in pids)
            {
                // For a payment method tied to an EFT system, the member needs a stored reference
                // for that system; otherwise the call fails before any payment.
                EFTSystemInd  tInd = pmdetails.GetEFTSystemInd(paymentId);
                if(tInd != EFTSystemInd.None)
                {
                    MemberReference.MemberReference memberReferenceData = new MemberReference.MemberReference();
                    string accountReference = memberReferenceData.GetMemberReference(memberID, tInd);
                    if(string.IsNullOrEmpty(accountReference)) 
                    {
                        throw new ArgumentException(string.Format("MemberId : {0}, does not have corresponding bank account with payment Id {1}", memberID, paymentId));
                    }
                }
            }

            int paymentAmountCounter = 0;
            // Allocation starts with the first payment amount, whose full amount is available to
            // the first invoice.
            PaymentAmount paymentAmount = paymentAmounts[paymentAmountCounter];

            SaleInvoices saleInvoicesData = new SaleInvoices();
            decimal paymentRemainingAmount = paymentAmount.Amount;

            foreach (Buisness.SaleInvoice si in saleInvoices)
            {
                int salesInvoiceId = si.ID;
                // Unlike SplitInvoices, totals are compared unrounded here.
                decimal totalInvoiceAmount = si.Total;
                Buisness.SaleInvoice salesInvoice = si;

                // An invoice with total 0 never enters the loop and gets no receipt.
                while (totalInvoiceAmount != 0.0m)
                {                    
                    // The payment is smaller than what is left of the invoice: the invoice is cut
                    // to the payment and paid by one receipt, and its remainder moves to a new
                    // invoice. E.g. an invoice of 30 with payments 10 then 20 becomes 10 and is
                    // paid; a new invoice of 20 is created, and the next payment pays it in the
                    // equality branch.
                    if (totalInvoiceAmount > paymentRemainingAmount)
                    {
                        salesInvoice.Reference = string.IsNullOrEmpty(paymentAmount.PaymentReference) ? reference : paymentAmount.PaymentReference;
                        salesInvoice.Total = paymentRemainingAmount;
                        totalInvoiceAmount = totalInvoiceAmount - paymentRemainingAmount;
                        paymentRemainingAmount = 0.0m;
                        // The shortened total is saved before the remainder invoice exists.
                        saleInvoicesData.UpdateSalesInvoice(salesInvoice.ID, salesInvoice.StatusInd, salesInvoice.ExternalAudit, salesInvoice.AmountPaid, salesInvoice.PaymentMethodId, salesInvoice.Reference, (int)salesInvoice.ProFormaInd, salesInvoice.Total, 0);
                        SystemConfiguration idData = new SystemConfiguration();
                        int newSalesInvoiceID = Convert.ToInt32(idData.GetNextItemValue("NextSalesInvoiceID", paymentSiteID, true));
                        // The remainder invoice is charged to memberID as both payer and member.
                        // It keeps the original's method, type, status and dates, links back to
                        // the original by its ID, stays out of the basket and uses location 3.
                        if (!InsertSalesInvoice(newSalesInvoiceID, memberID, memberID, salesInvoice.PaymentMethodId, totalInvoiceAmount, salesInvoice.Reference, (byte)salesInvoice.TypeInd, salesInvoice.LinkId, salesInvoice.UserId, salesInvoice.PCID, salesInvoice.SiteId, (byte)salesInvoice.StatusInd, salesInvoice.DueDate, salesInvoice.RaisedSiteId, salesInvoiceId, false, 3))
                        {
                            // On failure the original total is restored in memory and saved before
                            // the exception.
                            salesInvoice.Total = salesInvoice.Total + totalInvoiceAmount;
                            saleInvoicesData.UpdateSalesInvoice(salesInvoice.ID, salesInvoice.StatusInd, salesInvoice.ExternalAudit, salesInvoice.AmountPaid, salesInvoice.PaymentMethodId, salesInvoice.Reference, (int)salesInvoice.ProFormaInd, salesInvoice.Total, 0);
                            throw new Exception("failed");
                        }
                        Buisness.SaleInvoice receipt = new Buisness.SaleInvoice(_locationInd, GetTypeIndForSalesReceipt());
                        // The payment portion's method wins, and paymentMethodID is used when it
                        // has none; the totalPaid of this receipt goes into the result entry.
                        var receiptId = receipt.PayInvoicesWithSingleReceipt(new List<Buisness.SaleInvoice>() { salesInvoice }, memberID, string.IsNullOrEmpty(paymentAmount.PaymentMethod) ? paymentMethodID : paymentAmount.PaymentMethod, paymentSiteID, userId, onlineAuthID, salesInvoice.Reference, pcid, out totalPaid);
                        var r = new Transport.ResultObjects.PaymentAmount{ Amount = totalPaid, SalesReceiptId = receiptId, SalesInvoiceIds = new List<int> { salesInvoice.ID } };
                        result.Add(r);
                        // The remainder invoice is loaded, and the counter moves to the next
                        // payment amount without a bounds check.
                        salesInvoice = new Buisness.SaleInvoice(newSalesInvoiceID);
                        paymentAmount = paymentAmounts[++paymentAmountCounter];
                        paymentRemainingAmount = paymentAmount.Amount;
                        continue;
                    }

                    // Exact match: this portion pays the whole invoice. The counter moves on only
                    // when another payment amount exists; otherwise the remaining amount is set to
                    // 0.
                    if (totalInvoiceAmount == paymentRemainingAmount)
                    {
                        totalInvoiceAmount = 0.0m;
                        salesInvoice.Reference = string.IsNullOrEmpty(paymentAmount.PaymentReference) ? reference : paymentAmount.PaymentReference;
                        Buisness.SaleInvoice receipt = new Buisness.SaleInvoice(_locationInd, GetTypeIndForSalesReceipt());
                        var receiptId = receipt.PayInvoicesWithSingleReceipt(new List<Buisness.SaleInvoice>() { salesInvoice }, memberID, string.IsNullOrEmpty(paymentAmount.PaymentMethod) ? paymentMethodID : paymentAmount.PaymentMethod, paymentSiteID, userId, onlineAuthID, salesInvoice.Reference, pcid, out totalPaid);
                        var r = new Transport.ResultObjects.PaymentAmount { Amount = totalPaid, SalesReceiptId = receiptId, SalesInvoiceIds = new List<int> { salesInvoice.ID } };
                        result.Add(r);
                        if (paymentAmountCounter + 1 < paymentAmounts.Count)
                        {
                            paymentAmount = paymentAmounts[++paymentAmountCounter];
                            paymentRemainingAmount = paymentAmount.Amount;
                        }
                        else
                        {
                            paymentRemainingAmount = 0.0m;
                        }
                        continue;
                    }

                    // The payment is larger than the invoice: the invoice is paid and the rest of
                    // the same payment carries to the next invoice, e.g. 50 on an invoice of 30
                    // leaves 20.
                    if (totalInvoiceAmount < paymentRemainingAmount)
                    {
                        paymentRemainingAmount = paymentRemainingAmount - totalInvoiceAmount;
                        totalInvoiceAmount = 0.0m;
                        salesInvoice.Reference = string.IsNullOrEmpty(paymentAmount.PaymentReference) ? reference : paymentAmount.PaymentReference;
                        Buisness.SaleInvoice receipt = new Buisness.SaleInvoice(_locationInd, GetTypeIndForSalesReceipt());
                        var receiptId = receipt.PayInvoicesWithSingleReceipt(new List<Buisness.SaleInvoice>() { salesInvoice }, memberID, string.IsNullOrEmpty(paymentAmount.PaymentMethod) ? paymentMethodID : paymentAmount.PaymentMethod, paymentSiteID, userId, onlineAuthID, salesInvoice.Reference, pcid, out totalPaid);
                        var r = new Transport.ResultObjects.PaymentAmount { Amount = totalPaid, SalesReceiptId = receiptId, SalesInvoiceIds = new List<int> { salesInvoice.ID } };
                        result.Add(r);
                        continue;
                    }
                }
            }
            // Overwrites the per-receipt totalPaid values with the sum of the original invoice
            // totals.
            totalPaid = totalInvoicingAmount;
            return result;
        }

        /// <summary>
        /// Shared by both PayInvoices overloads. It validates member, optional payment method,
        /// site, reference and invoices, then pays either from a cashless billing account or
        /// through one receipt. Returns the ID from the payment call, or -1 on the cashless path
        /// when the balance is negative.
        /// </summary>
        private int Pay(List<int> salesInvoiceIDs, int memberID, int onlineAuthID, string paymentSiteID, string paymentMethodID, string userId, string reference, int pcid, out decimal totalPaid, AccountTypeEnum accountType)
        {
            var saleInvoices = new List<Buisness.SaleInvoice>();
            DataTable dt;

            //Validate member
            if (memberID == 0)
            {
                // memberID 0 is a non-member sale, accepted only when AllowNonMember is set; no
                // member lookup is made for it.
                if (!AllowNonMember)
                {
                    throw new ArgumentException("Non Member(s) are not supported for this operation.");
                }
            }
            else
            {
                if (memberID == -999)
                {
                    throw new ArgumentException("Archived Member(s) are not supported for this operation.");
                }
                IMembersData memberData = GetMemberDataObject();
                MemberDetails memberDetails = memberData.Retrieve(memberID);
                // Any non-zero ID other than -999 must resolve to an existing member.
                if(memberDetails.MemberId == 0) throw new ArgumentException("Member with specified ID does not exist");
            }

            //Validate Payment Method
            if (!string.IsNullOrEmpty(paymentMethodID))
            {
                // The payment method is optional here and is only checked when supplied.
                PaymentMethodDetails paymentMethodDetails = new PaymentMethodDetails();
                dt = paymentMethodDetails.ValidatePaymentMethodsIds(new string[] { paymentMethodID });
                if (dt != null && dt.Rows.Count > 0)
                {
                    throw new ArgumentException(string.Format("Payment Method Id : {0} does not exist", paymentMethodID), "paymentMethodID");
                }
            }

            //Validate Site Id
            if (string.IsNullOrEmpty(paymentSiteID))
            {
                throw new ArgumentException("Site ID is mandatory, but not specified", "paymentSiteID");
            }

            // The reference must be empty or at most 25 characters.
            if (!string.IsNullOrEmpty(reference) && reference.Length > 25)
            {
                throw new ArgumentException("Reference cannot be greater than 25 characters", "Reference");
            }

            // Validate SiteId
            Data.Sites sites = new Data.Sites();
            dt = sites.GetSiteById(paymentSiteID);
            if (dt == null || dt.Rows.Count == 0)
            {
                throw new ArgumentException(string.Format("Site Id : {0} does not exist", paymentSiteID), "siteID");
            }

            //calculate total Amount of invoice passed
            decimal totalInvoicingAmount = 0;
            
            if (salesInvoiceIDs == null || salesInvoiceIDs.Count == 0)
            {
                throw new ArgumentException("SalesInvoices are required, but not specified");
            }

            // Unknown invoice IDs come back as rows and are listed in the exception message.
            SaleInvoices saleInvoiceData = new SaleInvoices();
            DataTable invalidInvoices = saleInvoiceData.ValidateSalesInvoiceIds(salesInvoiceIDs.ToArray());
            if (invalidInvoices != null && invalidInvoices.Rows.Count > 0)
            {
                var invalidSalesInvoiceIds = invalidInvoices.Select().Select(e => e["ID"].ToString()).ToArray();
                var invalidSalesInvoiceIdsAsString = string.Join(", ", invalidSalesInvoiceIds);
                throw new ArgumentException(string.Format("SalesInvoice Id(s) : {0} does not exist", invalidSalesInvoiceIdsAsString), "salesInvoiceIDs");
            }

            // The type list is reset before collecting the types of exactly these invoices for the
            // receipt.
            ClearSaleInvoiceTypeInds();
            foreach (int sid in salesInvoiceIDs)
            {
                Buisness.SaleInvoice si = new Buisness.SaleInvoice(sid);
                // An invoice without its own reference takes the supplied one, in memory only.
                if (string.IsNullOrEmpty(si.Reference)) si.Reference = reference;

                
                saleInvoices.Add(si);

                AddSaleInvoiceTypeInds(si.TypeInd);

                // Running total of the invoices, used for the balance checks and for totalPaid on
                // the cashless path.
                totalInvoicingAmount = totalInvoicingAmount + si.Total;
            }
            
            // Only invoices that are not Unpaid and still have a positive total are refused, so a
            // zero-total invoice passes whatever its status.
            var invalidSaleInvoices = saleInvoices.Where(e => e.StatusInd != Constants.SaleInvoice.StatusInd.Unpaid && e.Total > 0).Select(e => e.ID.ToString()).ToList();
            if (invalidSaleInvoices != null && invalidSaleInvoices.Count > 0)
            {
                throw new ArgumentException(string.Format("SalesInvoice Id(s) : {0} are not valid", string.Join(",", invalidSaleInvoices.ToArray())), "salesInvoiceIDs");
            }

            // Invoices of other members are allowed when each of those members is linked to
            // memberID.
            invalidSaleInvoices = saleInvoices.Where(e => e.MemberId != memberID).Select(e => e.ID.ToString()).ToList();
            if (invalidSaleInvoices != null && invalidSaleInvoices.Count > 0)
            {
                List<int> linkedMemberIds = saleInvoices.Where(e => e.MemberId != memberID).Select(e => e.MemberId).Distinct().ToList();
                Members linkedMember = new Members();
                foreach (int linkedMemberId in linkedMemberIds)
                {
                    if(!linkedMember.AreMembersLinked(memberID, linkedMemberId))
                        throw new ArgumentException(string.Format("SalesInvoice Id(s) : {0} does not link to specified member ", string.Join(",", invalidSaleInvoices.ToArray())), "salesInvoiceIDs");
                }                
            }

            // id stays 0 for non-cashless accounts, which return the receipt call's result
            // instead.
            int id = 0;
            // Cashless path: every invoice takes the supplied payment method, then the member's
            // cashless billing account for this site decides whether the total can be paid.
            if (accountType == AccountTypeEnum.Cashless)
            {
                if (saleInvoices != null && saleInvoices.Count > 0)
                saleInvoices.ForEach(invoice => { invoice.PaymentMethodId = paymentMethodID; });

                MemberBillingAccountHelper memberBillingAccountHelper = new MemberBillingAccountHelper();

                MemberAccount accInfo = memberBillingAccountHelper.GetMemberBillingAccount(memberID, paymentSiteID, AccountTypeEnum.Cashless);

                // Starts at -1, so a negative balance, which matches none of the branches below,
                // returns -1 with totalPaid 0.
                id = -1;
                // A zero balance is refused outright, whatever the total.
                if (accInfo.Balance == 0)
                {
                    throw new Exception(string.Format("Member's remaining balance ({0:C2}) not sufficient for paying off unpaid amount {1:C2}", accInfo.Balance, totalInvoicingAmount));
                }
                else
                {
                    if (accInfo.Balance > 0)
                    {
                        // With no credit limit the account must not be linked to another account,
                        // and its balance must cover the total; e.g. a balance of 50 and a total
                        // of 60 fail.
                        if (accInfo.Limit == 0)
                        {
                            // Credit limit zero => standard cashless account
                            if (accInfo.LinkedTo > 0)
                                throw new NotImplementedException("Sub-account Holder not supported for this operation");

                            if (totalInvoicingAmount > accInfo.Balance)
                                throw new Exception(string.Format("Member's remaining balance ({0:C2}) not sufficient for paying off unpaid amount {1:C2}", accInfo.Balance, totalInvoicingAmount));
                        }
                        else
                        {
                            // Credit limit > 0 => transfer to invoice
                            if (accInfo.UnAllocatedAmount == 0)
                            {
                                // With a credit limit and nothing unallocated, the balance must
                                // cover the total.
                                if (totalInvoicingAmount > accInfo.Balance)
                                    throw new Exception(string.Format("Member's remaining credit limit ({0:C2}) not sufficient for paying off unpaid amount {1:C2}", accInfo.Balance, totalInvoicingAmount));
                            }
                            else
                            {
                                // Otherwise the unallocated amount must cover the total; e.g. 30
                                // unallocated and a total of 40 fail even with a larger balance.
                                if (totalInvoicingAmount > accInfo.UnAllocatedAmount)
                                    throw new Exception(string.Format("Member's remaining balance ({0:C2}) not sufficient for paying off unpaid amount {1:C2}", accInfo.UnAllocatedAmount, totalInvoicingAmount));
                            }
                        }

                        // The receipt status is PartAllocated only when the total is below the
                        // unallocated amount, e.g. a total of 20 with 30 unallocated; in every
                        // other case it stays Allocated.
                        Constants.SaleInvoice.SalesReceiptStatus receiptStatus = Constants.SaleInvoice.SalesReceiptStatus.Allocated;
                        if (totalInvoicingAmount == accInfo.UnAllocatedAmount)
                            receiptStatus = Constants.SaleInvoice.SalesReceiptStatus.Allocated;
                        else if (totalInvoicingAmount < accInfo.UnAllocatedAmount)
                            receiptStatus = Constants.SaleInvoice.SalesReceiptStatus.PartAllocated;

                        Buisness.SaleInvoice receipt = new Buisness.SaleInvoice(_locationInd, GetTypeIndForSalesReceipt());
                        // Pays the invoices from the account through an existing receipt; the
                        // totalPaid it returns is replaced below.
                        id = receipt.TransferAndPayInvoicesWithExistingReceipt(saleInvoices, memberID, paymentMethodID, paymentSiteID, userId, onlineAuthID, reference, pcid, AccountTypeEnum.Cashless, receiptStatus, out totalPaid);

                        var config = new SharedGlobalConfig();
                        // When loyalty is enabled, points are calculated for each paid invoice ID
                        // after the payment.
                        if (config.IsLoyaltyEnabled())
                        {
                            LoyaltyPointHelper loyaltyHelper = new LoyaltyPointHelper();
                            if (salesInvoiceIDs != null && salesInvoiceIDs.Count > 0)
                            {
                                foreach (int siId in salesInvoiceIDs)
                                {
                                    loyaltyHelper.CalculateLoyaltyPoints(siId, memberID, paymentSiteID, true, true);
                                }
                            }
                        }                        
                    }
                }

                // A positive receipt ID reports the full invoice total as paid; anything else
                // reports 0.
                if (id > 0)
                {
                    totalPaid = totalInvoicingAmount;
                    return id;
                }
                else
                {
                    totalPaid = 0;
                    return id;
                }
            }

            // The Invoicing account type is not handled; any other non-cashless type pays all the
            // invoices with one receipt.
            if (accountType == AccountTypeEnum.Invoicing) throw new NotImplementedException("Invoicing Module operation is not supported");
            Buisness.SaleInvoice receipt2 = new Buisness.SaleInvoice(_locationInd, GetTypeIndForSalesReceipt());
            // The receipt call supplies both the returned ID and totalPaid.
            return receipt2.PayInvoicesWithSingleReceipt(saleInvoices, memberID, paymentMethodID, paymentSiteID, userId, onlineAuthID, reference, pcid, out totalPaid);
        }

        /// <summary>
        /// Stores the type as a byte and does nothing when the list was never created.
        /// </summary>
        private void AddSaleInvoiceTypeInds(Constants.SaleInvoice.TypeInd typeInd)
        {
            if (_saleInvoiceTypeInds != null)
                _saleInvoiceTypeInds.Add((byte) typeInd);
        }

        /// <summary>
        /// Called before each batch so that types from an earlier payment do not affect the next
        /// receipt.
        /// </summary>
        private void ClearSaleInvoiceTypeInds()
        {
            if (_saleInvoiceTypeInds != null)
                _saleInvoiceTypeInds.Clear();            
        }

        /// <summary>
        /// The smallest collected type, e.g. types 3, 1 and 2 give 1; an empty or missing list
        /// gives 0.
        /// </summary>
        private byte GetTypeIndForSalesReceipt()
        {
            return ((_saleInvoiceTypeInds != null) && (_saleInvoiceTypeInds.Count > 0)) ? _saleInvoiceTypeInds.OrderBy(o => o).First() : (byte)0;
        }

        #region Insert external affiliated Sales Invoice
        /// <summary>
        /// The member also pays; uses the configured payment method, no third-party name, location
        /// 3, account type 0 and no basket entry.
        /// </summary>
        public int InsertSalesInvoiceAndSalesInvoiceProducts(SaleDetails.SoldProduct[] soldProducts, int memberId, int pcId, string saleRaisedSiteId, string saleDueSiteId, decimal totalPrice, string reference, DateTime saleTime, string userId, decimal? oldPrice)
        {
            return InsertSalesInvoiceAndSalesInvoiceProducts(soldProducts, memberId, pcId, saleRaisedSiteId, saleDueSiteId, totalPrice, reference, saleTime, userId, null, null, 3, 0, false, oldPrice);
        }

        /// <summary>
        /// Same defaults, but the invoice is charged to payingMemberId while memberId stays the
        /// member it is for.
        /// </summary>
        public int InsertSalesInvoiceAndSalesInvoiceProducts(SaleDetails.SoldProduct[] soldProducts, int payingMemberId, int memberId, int pcId, string saleRaisedSiteId, string saleDueSiteId, decimal totalPrice, string reference, DateTime saleTime, string userId, decimal? oldPrice)
        {
            return InsertSalesInvoiceAndSalesInvoiceProducts(soldProducts, memberId, pcId, saleRaisedSiteId, saleDueSiteId, totalPrice, reference, saleTime, userId, null, null, 3, 0, false, oldPrice, null, payingMemberId); 
        }

        /// <summary>
        /// Creates one invoice with its product lines, ticket links, an optional third-party name,
        /// an event log entry and loyalty points inside a transaction, and returns the new invoice
        /// ID. Each failing step rolls back and throws.
        /// </summary>
        public int InsertSalesInvoiceAndSalesInvoiceProducts(SaleDetails.SoldProduct[] soldProducts, int memberId, int pcId, string saleRaisedSiteId, string saleDueSiteId, decimal totalPrice, string reference, DateTime saleTime, string userId, string paymentMethodID, string thirdPartySystemName, int locationInd = 3, int accountTypeInd = 0, bool addToBasket = false, decimal? oldPrice = null, int? saleLinkId = null, int? payingMemberId = null)
        {
            // The transaction starts before any ID or row is written and is committed only at the
            // end.
            StartTransaction();
            SystemConfigurations systemConfigurations = new SystemConfigurations();
            string configValue;
            string displayString = string.Empty;
            
            // The payment method is chosen in order: supplied ID, WebPaymentMethod for the due
            // site, DefaultPaymentMethod, then CASH, with empty or "0" counting as missing at each
            // step.
            if (!string.IsNullOrEmpty(paymentMethodID))
            {
                configValue = paymentMethodID;
            }
            else
            {
                configValue = systemConfigurations.GetConfigurationValue("WebPaymentMethod", saleDueSiteId);
            }
            if (configValue == "0" || string.IsNullOrEmpty(configValue))
            {
                configValue = systemConfigurations.GetConfigurationValue("DefaultPaymentMethod", saleDueSiteId);
            }
            if (configValue == "0" || string.IsNullOrEmpty(configValue))
            {
                configValue = DEFAULT_PAYMENT_METHOD;
            }

            Constants.SaleInvoice.StatusInd statusInd = Constants.SaleInvoice.StatusInd.Unpaid;
            SystemConfiguration idData = new SystemConfiguration();
            // The invoice ID comes from the NextSalesInvoiceID counter of the due site.
            int newSalesInvoiceID = Convert.ToInt32(idData.GetNextItemValue("NextSalesInvoiceID", saleDueSiteId, true));
            // A zero-price sale is stored as Paid and always takes DefaultPaymentMethod, even over
            // a supplied method; the CASH fallback does not apply to this value.
            if (totalPrice == 0m)
            {
                statusInd = Constants.SaleInvoice.StatusInd.Paid;
                configValue = systemConfigurations.GetConfigurationValue("DefaultPaymentMethod", saleDueSiteId);
            }

            // The invoice uses type 2 and LinkID "0". Its SaleLinkID is the given positive
            // saleLinkId or else its own ID, and the sale time is stored as the due date.
            if (!InsertSalesInvoice(newSalesInvoiceID, payingMemberId != null ? payingMemberId.Value : memberId, memberId, configValue, totalPrice, reference, (byte)2, "0", userId, pcId, saleDueSiteId, (byte)statusInd, saleTime, saleRaisedSiteId, (saleLinkId != null && (saleLinkId > 0)) ? saleLinkId.Value : newSalesInvoiceID, locationInd, accountTypeInd, addToBasket))
            {
                RollbackSqlTransaction();
                throw new Exception("failed");
            }

            // Product lines are numbered 1, 2, 3 and so on in array order.
            int counter = 0;            
            foreach (SaleDetails.SoldProduct product in soldProducts)
            {
                // Builds the event text; e.g. quantities 2 and 1 of P1 and P2 give "2 P1; 1 P2; ".
                displayString += product.Quantity + " " + product.Id + "; ";
                counter++;

                // Each line is stored for one person, so its quantity is the sold quantity.
                if (!InsertInvoiceProducts(newSalesInvoiceID, product.Price, product.CalculatedPriceLevel, counter, product.Id, product.TaxCodeId, product.TaxRate, product.TimeBandId, product.Quantity, 1))
                {
                    RollbackSqlTransaction();
                    throw new Exception("failed");
                }
                string ticketId = string.Empty;
                // A product with a ticket also gets a product members row, with a fresh reference
                // from the due site's NextProductReferenceId counter.
                if (GetTicketIDForProduct(product.Id, out ticketId))
                {
                    int productReference = Convert.ToInt32(idData.GetNextItemValue("NextProductReferenceId", saleDueSiteId, true));
                    if (!InsertProductMembers(product.CalculatedPriceLevel, product.Id, productReference, newSalesInvoiceID, saleTime, saleRaisedSiteId, product.TimeBandId))
                    {
                        RollbackSqlTransaction();
                        throw new Exception("failed");
                    }
                }
            }

            // The third-party name is recorded only when given; on failure its error message
            // becomes the exception text.
            if (!string.IsNullOrEmpty(thirdPartySystemName))
            {
                string errorMessage;
                if (!RecordThirdPartySystemNameForInvoice(newSalesInvoiceID, thirdPartySystemName, out errorMessage))
                {
                    RollbackSqlTransaction();
                    throw new Exception(errorMessage);
                }
            }

            // The invoice ID goes in front, e.g. "1045 2 P1; 1 P2; ".
            displayString = string.Format("{0} {1}", newSalesInvoiceID, displayString);
            string oldPriceString = string.Empty, newPriceString = string.Empty;
            // Old and new prices are logged only when an old price was supplied and differs from
            // the total, both formatted with two decimals, e.g. 12.5 becomes "12.50".
            if (oldPrice != null && oldPrice.Value != totalPrice)
            {
                oldPriceString = oldPrice.Value.ToString("0.00");
            }
            if (oldPrice != null && oldPrice.Value != totalPrice)
            {
                newPriceString = totalPrice.ToString("0.00");
            }

            // Event 6 for the Product Sale table; a failed write rolls the whole sale back.
            if (!WriteToEventLog(memberId, 6, displayString, saleRaisedSiteId, pcId, userId, "Product Sale", string.Empty, oldPriceString, newPriceString))
            {
                RollbackSqlTransaction();
                throw new Exception("Error writing to event log");
            }

            // Storing Loyalty Points
            var config = new SharedGlobalConfig();
            // Loyalty points are calculated before the commit, with a helper built with this
            // instance passed in.
            if (config.IsLoyaltyEnabled())
            {
                LoyaltyPointHelper loyaltyHelper = new LoyaltyPointHelper(this);
                loyaltyHelper.CalculateLoyaltyPoints(newSalesInvoiceID, memberId, saleRaisedSiteId, true, false);
            }

            // Commits only after every step above has succeeded.
            this.CommitSqlTransaction();

            return newSalesInvoiceID;
        }
        #endregion        

        #endregion

        #region Support Objects
        /// <summary>
        /// Object encapsulating InsertSalesInvoice Operation
        /// </summary>
        public class InsertSalesInvoiceRequest
        {
            /// <summary>
            /// ID of the invoice row to create; the callers here take it from the
            /// NextSalesInvoiceID counter beforehand.
            /// </summary>
            public int NextSalesInvoiceID { get; set; }
            /// <summary>
            /// ID of Member associated with this Invoice
            /// </summary>
            public int PayingMemberID { get; set; }
            /// <summary>
            /// ID of Member linked with this Invoice
            /// </summary>
            public int MemberID { get; set; }
            /// <summary>
            /// Payment Method to be used for this Invoice
            /// </summary>
            public string PaymentMethod { get; set; }
            /// <summary>
            /// Total Amount of the Invoice
            /// </summary>
            public decimal Price { get; set; }
            /// <summary>
            /// Sent as an empty string when null.
            /// </summary>
            public string Reference { get; set; }
            /// <summary>
            /// Indicator for Type
            /// </summary>
            public byte TypeInd { get; set; }
            /// <summary>
            /// Stored as the invoice's LinkID; product sales created here pass "0".
            /// </summary>
            public string LinkID { get; set; }
            /// <summary>
            /// User Id of the staff processed this invoice
            /// </summary>
            public string UserID { get; set; }
            /// <summary>
            /// ID of the Cash Register which processed this invoice
            /// </summary>
            public int PcID { get; set; }
            /// <summary>
            /// ID of the Site where this invoice registered
            /// </summary>
            public string SaleDueSiteID { get; set; }
            /// <summary>
            /// Unpaid/Paid/Part Paid
            /// 0 - Unpaid
            /// 2 - Paid
            /// </summary>
            public int SaleStatus { get; set; }
            /// <summary>
            /// Only the date part is sent, formatted as yyyy-MM-dd.
            /// </summary>
            public DateTime DueDate { get; set; }
            /// <summary>
            /// ID of the site from which this Invoice raised
            /// </summary>
            public string SaleRaisedSiteID { get; set; }
            /// <summary>
            /// SaleLinkID of the new invoice; the callers here pass the invoice's own ID, the
            /// original invoice's SaleLinkId, or the original invoice's ID.
            /// </summary>
            public int SaleLinkId { get; set; }
            /// <summary>
            /// Location Indicator
            /// </summary>
            public int LocationInd { get; set; }
            public int AccountTypeInd { get; set; }
            /// <summary>
            /// Indicator if Sales Item to be added in Basket
            /// </summary>
            public bool AddToBasket { get; set; } = false;

            public InsertSalesInvoiceRequest()
            {
                
            }
        }

        /// <summary>
        /// Input for InsertSalesInvoiceAndSalesInvoiceProducts: each instance becomes one product
        /// line, and its Id also drives the ticket lookup and the event log text.
        /// </summary>
        public class SoldProduct
        {
            public string Id { get; set; }
            public decimal Price { get; set; }
            /// <summary>
            /// Used as the price level on both the product line and any product members row.
            /// </summary>
            public string CalculatedPriceLevel { get; set; }
            public string TaxCodeId { get; set; }
            public decimal TaxRate { get; set; }
            /// <summary>
            /// Time band for the line and for any product members row.
            /// </summary>
            public string TimeBandId { get; set; }
            /// <summary>
            /// Multiplied by one person, so it is stored unchanged as the line quantity.
            /// </summary>
            public int Quantity { get; set; }

            public SoldProduct()
            {                
            }
        }
        #endregion

        #region Deprecated Methods
        /// <summary>
        /// Uses the one site ID as both due site and raised site.
        /// </summary>
        [Obsolete("This method is deprecated. Use InsertSalesInvoice(request) instead.")]
        public bool InsertSalesInvoice(int nextSalesInvoiceID, int payingMemberID, int memberID, string paymentMethod, decimal price, string reference, byte typeInd, string linkID, string userID, int pcID, string siteID, int saleStatus, DateTime dueDate, bool addToBasket = false)
        {
            return InsertSalesInvoice(nextSalesInvoiceID, payingMemberID, memberID, paymentMethod, price, reference, typeInd, linkID, userID, pcID, siteID, saleStatus, dueDate, siteID, addToBasket);
        }

        /// <summary>
        /// Links the invoice to itself by passing its own ID as SaleLinkID.
        /// </summary>
        [Obsolete("This method is deprecated. Use InsertSalesInvoice(request) instead.")]
        public bool InsertSalesInvoice(int nextSalesInvoiceID, int payingMemberID, int memberID, string paymentMethod, decimal price, string reference, byte typeInd, string linkID, string userID, int pcID, string saleDueSiteID, int saleStatus, DateTime dueDate, string saleRaisedSiteID, bool addToBasket = false)
        {
            return InsertSalesInvoice(nextSalesInvoiceID, payingMemberID, memberID, paymentMethod, price, reference, typeInd, linkID, userID, pcID, saleDueSiteID, saleStatus, dueDate, saleRaisedSiteID, nextSalesInvoiceID, addToBasket);
        }

        /// <summary>
        /// Account type 0; the location defaults to 3.
        /// </summary>
        [Obsolete("This method is deprecated. Use InsertSalesInvoice(request) instead.")]
        public bool InsertSalesInvoice(int nextSalesInvoiceID, int payingMemberID, int memberID, string paymentMethod, decimal price, string reference, byte typeInd, string linkID, string userID, int pcID, string saleDueSiteID, int saleStatus, DateTime dueDate, string saleRaisedSiteID, int saleLinkId, bool addToBasket = false, int locationInd = 3)
        {
            return InsertSalesInvoice(nextSalesInvoiceID, payingMemberID, memberID, paymentMethod, price, reference, typeInd, linkID, userID, pcID, saleDueSiteID, saleStatus, dueDate, saleRaisedSiteID, saleLinkId, locationInd, 0, addToBasket);
        }

        /// <summary>
        /// Packs every argument into a request, so all overloads reach the stored procedure through
        /// the request form.
        /// </summary>
        [Obsolete("This method is deprecated. Use InsertSalesInvoice(request) instead.")]
        public bool InsertSalesInvoice(int nextSalesInvoiceID, int payingMemberID, int memberID, string paymentMethod, decimal price, string reference, byte typeInd, string linkID, string userID, int pcID, string saleDueSiteID, int saleStatus, DateTime dueDate, string saleRaisedSiteID, int saleLinkId, int locationInd, int accountTypeInd, bool addToBasket = false)
        {
            var request = new InsertSalesInvoiceRequest
            {
                NextSalesInvoiceID = nextSalesInvoiceID,
                PayingMemberID = payingMemberID,
                MemberID = memberID,
                PaymentMethod = paymentMethod,
                Price = price,
                Reference = reference,
                TypeInd = typeInd,
                LinkID = linkID,
                UserID = userID,
                PcID = pcID,
                SaleDueSiteID = saleDueSiteID,
                SaleStatus = saleStatus,
                DueDate = dueDate,
                SaleRaisedSiteID = saleRaisedSiteID,
                SaleLinkId = saleLinkId,
                LocationInd = locationInd,
                AccountTypeInd = accountTypeInd,
                AddToBasket = addToBasket
            };

            return InsertSalesInvoice(request);
        }
        #endregion

        #region Insert Sales Invoice
        /// <summary>
        /// Inserts one invoice row through GCUSP_InsertSalesInvoice. Status 2 makes the invoice
        /// non-pro-forma with a null StatusDate; any other status makes it pro-forma with the fixed
        /// 1899-12-30 StatusDate. Returns false after logging when the procedure throws.
        /// </summary>
        public bool InsertSalesInvoice(InsertSalesInvoiceRequest request)
        {
            // Clears parameters left from an earlier call, because every insert in this class sets
            // its parameters on the same object.
            ResetParameters();
            int isProForma = 1;

            if (request.SaleStatus == 2)
                isProForma = 0;

            SetInputParameter("@AccountTypeInd", SqlDbType.TinyInt, request.AccountTypeInd);
            // Every amount column except @Total is sent as 0.
            SetInputParameter("@AmountCredited", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@AmountDiscounted", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@AmountPaid", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@AmountRefunded", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@ArchivingMemberId", SqlDbType.Int, DBNull.Value);
            SetInputParameter("@CollatedInvoiceID", SqlDbType.Int, 0);
            SetInputParameter("@CorporateDiscountAmount", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@DishonourBookingID", SqlDbType.Int, 0);
            SetInputParameter("@DueDate", SqlDbType.DateTime, request.DueDate.ToString("yyyy-MM-dd"));
            SetInputParameter("@ExternalAudit", SqlDbType.Int, 0);
            // MemberID goes to @ForMemberID and PayingMemberID goes to @MemberID.
            SetInputParameter("@ForMemberID", SqlDbType.Int, request.MemberID);
            SetInputParameter("@ID", SqlDbType.Int, request.NextSalesInvoiceID);
            SetInputParameter("@Information", SqlDbType.NText, string.Empty);
            // The printed date is always the fixed 1899-12-30 value.
            SetInputParameter("@InvoicePrintedDate", SqlDbType.DateTime, new DateTime(1899, 12, 30).ToString("yyyy-MM-dd"));
            SetInputParameter("@LinkID", SqlDbType.NVarChar, request.LinkID);
            SetInputParameter("@LocationInd", SqlDbType.TinyInt, request.LocationInd);
            SetInputParameter("@LoyaltyPoints", SqlDbType.Int, 0);
            SetInputParameter("@MemberID", SqlDbType.Int, request.PayingMemberID);
            SetInputParameter("@PaymentMethodID", SqlDbType.NVarChar, request.PaymentMethod);
            SetInputParameter("@PCID", SqlDbType.Int, request.PcID);
            SetInputParameter("@ProFormaInd", SqlDbType.TinyInt, isProForma);
            SetInputParameter("@RaisedDate", SqlDbType.DateTime,DBNull.Value);
            SetInputParameter("@RaisedSiteID", SqlDbType.NVarChar, request.SaleRaisedSiteID);
            SetInputParameter("@Reference", SqlDbType.NVarChar, request.Reference ?? string.Empty);
            SetInputParameter("@SaleLinkID", SqlDbType.Int, request.SaleLinkId);
            SetInputParameter("@SaleModified", SqlDbType.TinyInt, 0);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, request.SaleDueSiteID);
            if (request.SaleStatus == 2)
                SetInputParameter("@StatusDate", SqlDbType.DateTime, DBNull.Value);
            else
                SetInputParameter("@StatusDate", SqlDbType.DateTime, new DateTime(1899, 12, 30).ToString("yyyy-MM-dd"));
            SetInputParameter("@StatusInd", SqlDbType.TinyInt, request.SaleStatus);
            SetInputParameter("@SubscriptionDiscountAmount", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@Total", SqlDbType.Decimal, 9, request.Price, 18, 2);
            SetInputParameter("@TypeInd", SqlDbType.TinyInt, request.TypeInd);
            SetInputParameter("@UserID", SqlDbType.NVarChar, request.UserID);
            SetInputParameter("@AddToBasket", SqlDbType.Bit, request.AddToBasket);

            try
            {
                // Exceptions are logged and turned into false, so callers must check the result;
                // the split and sale methods here throw when they get false.
                ExecuteNonQuery("GCUSP_InsertSalesInvoice");
            }
            catch (Exception e)
            {
                Log(e, "Error in InsertSalesInvoice");
                return false;
            }
            return true;
        }

        private void Log(Exception ex, string message)
        {
            Errors.AppException.LogError(message, ex);
        }

        /// <summary>
        /// Inserts one product line whose stored quantity is quantity × noOfPersons, e.g. 3 × 1 =
        /// 3. Returns false after logging when the procedure throws.
        /// </summary>
        public bool InsertInvoiceProducts(int nextSalesInvoiceID, decimal price, string pricelevelID, int productCounter, string productID, string taxCodeID, decimal taxRate, string timebandID, int quantity, int noOfPersons)
        {
            ResetParameters();
            SetInputParameter("@Amount", SqlDbType.Decimal, 9, price, 18, 2);
            SetInputParameter("@AmountDiscounted", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@CorporateDiscountAmount", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@CreditNoteID", SqlDbType.Int, 0);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, pricelevelID);
            SetInputParameter("@ProductCounter", SqlDbType.Int, productCounter);
            SetInputParameter("@ProductID", SqlDbType.NVarChar, productID);
            SetInputParameter("@Quantity", SqlDbType.Decimal, 9, quantity * noOfPersons, 18, 2);
            SetInputParameter("@RefundID", SqlDbType.Int, 0);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, nextSalesInvoiceID);
            SetInputParameter("@SubscriptionDiscountAmount", SqlDbType.Decimal, 9, 0, 18, 2);
            SetInputParameter("@TaxCodeID", SqlDbType.NVarChar, taxCodeID);
            SetInputParameter("@TaxRate", SqlDbType.Decimal, 9, taxRate, 18, 2);
            SetInputParameter("@TimeBandID", SqlDbType.NVarChar, timebandID);

            try
            {
                ExecuteNonQuery("GCUSP_InsertSalesInvoiceProduct");
            }
            catch (Exception ex)
            {
                Errors.AppException.LogError("Error in InsertInvoiceProducts", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the first row of GCUSP_GetProductTicket has a non-empty Ticket; no rows or a
        /// DBNull ticket give false with an empty ticketID.
        /// </summary>
        private bool GetTicketIDForProduct(string productID, out string ticketID)
        {
            ResetParameters();
            SetInputParameter("@ProductId", SqlDbType.NVarChar, productID);
            DataTable dataTable = ExecuteDataTable("GCUSP_GetProductTicket", CommandType.StoredProcedure);
            ticketID = string.Empty;
            bool returnValue = false;
            if (dataTable.Rows != null && dataTable.Rows.Count > 0)
            {
                ticketID = dataTable.Rows[0]["Ticket"] == DBNull.Value ? string.Empty : dataTable.Rows[0]["Ticket"].ToString();
            }
            returnValue = !string.IsNullOrEmpty(ticketID);
            return returnValue;
        }

        /// <summary>
        /// Inserts a product members row for a ticketed product, always marked unused, and returns
        /// false after logging when the procedure throws.
        /// </summary>
        internal bool InsertProductMembers(string priceLevelId, string productId, int productReference, int salesInvoiceId, DateTime saleRaisedDate, string siteId, string timeBandId)
        {
            ResetParameters();
            SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, priceLevelId);
            SetInputParameter("@ProductId", SqlDbType.NVarChar, productId);
            SetInputParameter("@ProductReference", SqlDbType.Int, productReference);
            SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@SaleRaisedDate", SqlDbType.DateTime, saleRaisedDate);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, siteId);
            SetInputParameter("@TimeBandId", SqlDbType.NVarChar, timeBandId);
            SetInputParameter("@UsedInd", SqlDbType.Bit, false);
            try
            {
                ExecuteNonQuery("GCUSP_InsertProductMembers");
            }
            catch (Exception ex)
            {
                Errors.AppException.LogError("Error in InsertProductMembers", ex);
                return false;
            }
            return true;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Writes through an EventLog built with this instance passed in and returns its result
        /// unchanged.
        /// </summary>
        private bool WriteToEventLog(int memberId, int eventId, string description, string siteId, int pcId, string userId, string tableName, string fieldName, string fieldFrom, string fieldTo)
        {
            EventLog eventLog = new EventLog(this);
            return eventLog.WriteEventLog(siteId, eventId, userId, pcId, memberId, 0, description, tableName, fieldName, fieldFrom, fieldTo);
        }

        /// <summary>
        /// Records the third-party system name, sent as an NVarChar of length 50, against the
        /// invoice. An exception is logged, its message is returned through errorMessage, and the
        /// method returns false.
        /// </summary>
        private bool RecordThirdPartySystemNameForInvoice(int salesInvoiceId, string thirdPartySystemName, out string errorMessage)
        {
            errorMessage = null;

            ResetParameters();

            SetInputParameter("@SystemName", SqlDbType.NVarChar, 50, thirdPartySystemName);
            SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);

            int errorCode = 0;

            try
            {
                ExecuteStoredProcWithErrorDetails("GCUSP_InsertThirdPartySystemSalesInvoice", ref errorCode);
            }
            catch (Exception ex)
            {
                Log(ex, "Error in RecordThirdPartySystemNameForInvoice");
                errorMessage = ex.Message;
                return false;
            }

            return true;
        }
        #endregion
    }
}
