/*
 * Wraps cashless account work: balance lookup and account creation, paying invoices from that
 * account, listing priced cashless products, and inserting cashless invoices. Balance and creation
 * go through one lazily built ICashlessAccount data object. That object is either assigned by the
 * caller, built from stored connection details, or built with the default connection when no
 * server name was given. The basket overload of PayForSales reads the member's web payments and
 * pays the nonzero ones through SaleDetails.PayInvoices with the cashless account type. It then
 * gives zero-total invoices a zero allocation and removes each invoice from the basket. The
 * breakdown, product and invoice methods build default data objects of their own.
 */
using MeldaRen.Core.Data;
using System;
using MeldaRen.Core.HelperClasses;
using System.Collections.Generic;
using MeldaRen.Core.HelperClasses.Enums;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Data.DataEntities;

namespace MeldaRen.Core.Buisness
{
    public class CashlessAccount
    {
        /// <summary>
        /// Public so a caller can assign a data object before use; once set, GetCashlessAccountData
        /// returns it and the stored connection details are ignored.
        /// </summary>
        public ICashlessAccount CashlessAccountData;

        public CashlessAccount()
        {
            
        }

        /// <summary>
        /// Kept only to build the data object when it is first needed; all stay unset when the
        /// parameterless constructor is used.
        /// </summary>
        string _dbName;
        string _serverName;
        string _userId;
        string _password;
        bool _useTrustedSecurity;
        string _applicationName;

        public CashlessAccount(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Builds the data object once and stores it in CashlessAccountData so later calls reuse
        /// it; a null server name selects the parameterless data constructor.
        /// </summary>
        private ICashlessAccount GetCashlessAccountData()
        {
            if (CashlessAccountData == null)
            {
                if (_serverName == null)
                {
                    CashlessAccountData = new Data.CashlessAccount();
                }
                else
                {
                    CashlessAccountData = new Data.CashlessAccount(
                        _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }

            return CashlessAccountData;
        }

        public decimal? GetAccountBalance(int memberId)
        {
            // A zero or negative member id returns null without reaching the data layer.
            if (memberId <= 0)
				return null;

            ICashlessAccount cashlessAccountData = GetCashlessAccountData();
            decimal? accountBalance = cashlessAccountData.GetAccountBalance(memberId);

			return accountBalance;
		}

        /// <summary>Create a new cashless account for given member.</summary>
        public void CreateCashlessAccount(int memberId, int linkedToMember, decimal creditLimit, decimal minimumBalance, string paymentMethodId)
        {
            // A zero or negative member id is ignored: nothing is created and no error is raised.
            if(memberId > 0)
            {
                // This path uses the stored connection details, or the default connection when no
                // server name was given, unless a data object was assigned.
                var cashlessAccountData = GetCashlessAccountData();         
                cashlessAccountData.CreateCashlessAccount(memberId, linkedToMember, creditLimit, minimumBalance, paymentMethodId);
            }
        }
        
        /// <summary>
        /// Same as the overload below, but discards the sales receipt id.
        /// </summary>
        public bool PayForSales(int memberId, string sessionId, string paymentSiteId, string paymentMethodId, 
                string userId, string reference, int pcid, byte locationInd, out string errorMessage)
        {
            int saleReceiptId;
            return PayForSales(memberId, sessionId, paymentSiteId, paymentMethodId, userId, reference, pcid, locationInd, out errorMessage, out saleReceiptId);

        }

        /// <summary>
        /// Returns false when the paid amount differs from the basket total, when no receipt is
        /// created, or when any step throws. Only in the throwing case is errorMessage set.
        /// </summary>
        public bool PayForSales(int memberId, string sessionId, string paymentSiteId, string paymentMethodId, 
                string userId, string reference, int pcid, byte locationInd, out string errorMessage, out int salesReceiptId)
        {
	        errorMessage = null;
            salesReceiptId = 0;
            decimal retToPay;
            // Running total of nonzero basket costs, later compared with the amount PayInvoices
            // reports.
            decimal amountToPay=0;
            List<int> salesInvoiceIds = new List<int>();

            WebPayments webPayments = new WebPayments();
            WebPayments payments = webPayments.GetMemberPayments(memberId, sessionId, false, true);

            // Compute the cost of all the outstanding sales entries in the basket
            foreach (WebPayment payment in payments)
            {
                // Example: costs 10.00, 0.00 and 5.50 add the first and third invoice ids and give
                // amountToPay 15.50; the zero-cost entry is still handled in the second loop.
                if (payment.Cost != 0.0m)
                {
                    salesInvoiceIds.Add(payment.SalesInvoiceID);
                    amountToPay += payment.Cost;
                }
            }

            SaleDetails sd = new SaleDetails(locationInd);
            try
            {
                // Apply cashless account towards this sales receipt
                salesReceiptId = sd.PayInvoices(
                    salesInvoiceIds, memberId
                    , 0
                    , paymentSiteId
                    , paymentMethodId, userId, reference, pcid, out retToPay, AccountTypeEnum.Cashless);
                // PayInvoices has already run when this check fails, and errorMessage stays null
                // in that case; e.g. amountToPay 15.50 with retToPay 15.50 and receipt 42 goes on.
                if ( retToPay != amountToPay || salesReceiptId < 1)
                    return false;

                // Now make sure all cancellation invoices and net zero cost (excl add pmts and card fees) invoices
                // are also marked as paid

                Data.SaleInvoices saleInvoices = new Data.SaleInvoices();
                MemberBasket memBasket = new MemberBasket();

                // Gathers every basket invoice id, including zero-cost ones left out of the
                // payment above.
                List<int> saleInvoicesIds = new List<int>();

                foreach (WebPayment webPayment in payments)
                    saleInvoicesIds.Add(webPayment.SalesInvoiceID);

                if ( saleInvoicesIds != null && saleInvoicesIds.Count > 0)
                {
                    foreach (int saleInvoiceId in saleInvoicesIds)
                    {
                        // Each invoice is reloaded, and only one whose DataState is Loaded and
                        // whose Total is exactly zero gets an allocation.
                        SaleInvoiceDetails saleInvoiceTransport = saleInvoices.Retrieve(saleInvoiceId);

                        if ( saleInvoiceTransport.DataState == DataState.Loaded &&
                            saleInvoiceTransport.Total == 0.0m)
                        {
                            // Zero cost, this is either a cancellation or a net zero cost inv
                            // Mark it as paid with a zero payment
                            SalesReceiptsAllocations salesReceipt =
                                new SalesReceiptsAllocations()
                                {
                                    AmountAllocated = 0.0m,
                                    DateAllocated = System.DateTime.Now,
                                    PCID = pcid,
                                    SalesInvoiceID = saleInvoiceId,
                                    SalesReceiptID = salesReceiptId,
                                    UserID = userId
                                };
                            // Ties the zero-total invoice to the receipt just created, using the
                            // same salesReceiptId.
                            saleInvoices.InsertSalesReceiptAllocation(salesReceipt);
                        }

                        // Delete the corresponding member basket entry 
                        memBasket.Delete(memberId, saleInvoiceId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers payment, allocation and basket deletion alike; work done before the
                // exception is not undone here.
                errorMessage = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Pays a caller-supplied invoice list with no basket lookup, amount check, zero-cost
        /// allocation or basket cleanup; only a receipt id below 1 or an exception gives false.
        /// </summary>
        public bool PayForSales(int memberId, List<int> salesInvoiceIds, string paymentSiteId, string paymentMethodId, string userId, string reference, int pcid, byte locationInd, out string errorMessage, out int salesReceiptId)
        {
            errorMessage = null;
            salesReceiptId = 0;
            decimal retToPay;
            SaleDetails sd = new SaleDetails(locationInd);

            try
            {
                salesReceiptId = sd.PayInvoices(
                    salesInvoiceIds, memberId, 0, paymentSiteId, paymentMethodId, userId,
                    reference, pcid, out retToPay, AccountTypeEnum.Cashless);

                if (salesReceiptId < 1)
                    return false;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            return true;
        }

        /// <summary>This method will list the account details and balance at the point of a member request (Member Facing ). </summary>
        /// <param name="memberId">Mandatory: MemberID</param>
        /// <param name="fromDate">Mandatory: Date</param>
        /// <returns></returns>
        /// <remarks>
        /// <para>Date Created: August 1, 2007</para>
        /// <para>Tables: CashlessAccountRecords, CashlessTransaction, SalesReceiptsAllocations, SalesInvoices, CashlessAccount, Sites, VProductDescriptions, RefPersons</para>
        /// </remarks>
        public List<CashlessAccountRecord> GetCashlessAccountBreakdownDetails(int memberId, DateTime fromDate)
          {
            // Uses a default data object, not the stored connection details or
            // CashlessAccountData.
            Data.CashlessAccount cashlessAccount = new Data.CashlessAccount();
            return cashlessAccount.GetCashlessAccountBreakdown(memberId, fromDate);
          }

        public IList<Product.ProductWithPrice> GetCashlessProducts(Member member, string siteId)
        {
            Data.CashlessAccount cashlessAccount = new Data.CashlessAccount();

            // Product ids depend on the site and the member's price level; prices are then looked
            // up for that member at the current time as member-facing.
            List<string> productsIds = cashlessAccount.GetCashlessProductIds(siteId, member.PriceLevelId);

            var productsWithPrice = new ProductsWithPriceDetails(false);
            IList<Product.ProductWithPrice> cashlessProducts =
                productsWithPrice.GetMultipleProductsPriceDetail(member.MemberId, productsIds,
                                        member.PriceLevelId, DateTime.Now, siteId, Constants.ApplicationFacingType.MemberFacing);

            return cashlessProducts;
        }

        /// <summary>
        /// Prices the given product ids for the member, then hands the priced list to the overload
        /// below.
        /// </summary>
        public List<int> InsertCashlessInvoice(Member member, string siteId, List<string> cashlessProductIDs, string userId, int pcID, int locationInd, int quantity,
            string reference, string paymentMethodId)
        {
            var productsWithPrice = new ProductsWithPriceDetails(false);
            var products = productsWithPrice.GetMultipleProductsPriceDetail(member.MemberId, cashlessProductIDs,
                                    member.PriceLevelId, DateTime.Now, siteId, Constants.ApplicationFacingType.MemberFacing);

            return InsertCashlessInvoice(member, siteId, products, userId, pcID, locationInd, quantity, reference, paymentMethodId);
        }

        public List<int> InsertCashlessInvoice(Member member, string siteId, IList<Product.ProductWithPrice> cashlessProducts, string userId, int pcID, int locationInd, int quantity,
            string reference, string paymentMethodId)
        {
            var cashlessInvoiceIds = new List<int>();

            // A null or empty product list gives an empty id list.
            if (cashlessProducts != null && cashlessProducts.Count > 0)
            {
                for (int i = 0; i < cashlessProducts.Count; i++)
                {
                    // One invoice is inserted per product, each with the same quantity and
                    // reference, and the ids come back in product order.
                    var cashlessAccount = new Data.CashlessAccount();
                    var id = cashlessAccount.InsertCashlessInvoice(member, siteId, cashlessProducts[i], userId,
                        pcID, locationInd, quantity, reference, paymentMethodId);

                    cashlessInvoiceIds.Add(id);
                }
            }

            return cashlessInvoiceIds;
        }
    }
}
