using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Buisness.EntryPoint;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using System.Data;
using Correspondences = MeldaRen.Core.Data.Correspondences;
using Restrictions = MeldaRen.Core.Data.Restrictions;
using Members = MeldaRen.Core.Data.Members;
using Products = MeldaRen.Core.Data.Products;

namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Reads a member's invoice history, totals, recent priced purchases, class bookings, basket
    /// and refundable receipt items. Any data object set on the internal fields replaces the one
    /// built from the connection settings.
    /// </summary>
    public class SalesHistoryHelper : IBaseDataObject, ISalesHistoryHelper
    {
        #region Local data connection memebers
        // Data manipulation members
        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;
        internal ISalesInvoiceData SalesInvoiceData = null;
        internal ISaleInvoicesData SaleInvoicesData = null;
        internal ICorrespondencesData CorrespondencesData = null;
        internal IRestrictionsData RestrictionsData = null;
        internal IMembersData MembersData = null;
        internal ISubscriptionData SubscriptionData = null;
        internal IEntryPointsData EntryPointsData = null;
        internal IEntryPoints _businessEntryPoints = null;
        internal IProductData ProductData = null;
        #endregion
        #region Constructors
        /// <summary>
        /// With this constructor _serverName stays null, so every Get*Data method uses the data
        /// classes' parameterless constructors.
        /// </summary>
        public SalesHistoryHelper()
        {

        }
        /// <summary>
        /// Overload constructor to instantiate a new instance of the SalesInvoiceHelper class
        /// </summary>
        /// <param name="dbName">Database name</param>
        /// <param name="serverName">Database server name</param>
        /// <param name="userId">UserId for database connection</param>
        /// <param name="password">Password for database connection</param>
        /// <param name="useTrustedSecurity">Indicator to specify if trusted secutity to be used to connect to database</param>
        public SalesHistoryHelper(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }
        #endregion
        #region IBaseDataObject implementation
        /// <summary>
        /// Returns the name of the database
        /// </summary>
        public string DbName
        {
            get { return _dbName; }
        }

        /// <summary>
        /// Returns the name of the database server
        /// </summary>
        public string ServerName
        {
            get { return _serverName; }
        }
        #endregion
        #region Public operation(s)
        /// <summary>
        /// Returns all sales history for a given member with an optional account type indication
        /// and from and to date(s)
        /// </summary>
        /// <param name="memberId">Mandatory member id</param>
        /// <param name="accountTypeInd">Optional specifying the account type to use, if null will default to 0</param>
        /// <param name="dateFrom">Optional start date</param>
        /// <param name="dateTo">Optional end date</param>
        /// <param name="includeLinks">Optional indicator to include information for bookings and events</param>
        /// <returns>List of SalesInvoiceForHistory objects or null if not sales where found</returns>
        public List<SalesInvoiceForHistory> GetSalesHistory(int memberId, SaleInvoice.AccountType? accountTypeInd, DateTime? dateFrom, DateTime? dateTo, bool includeLinks)
        {
            // Needs to validate on AccounType being Normal (=0) or Cashless (=1) as this is currently the only implemented option.
            if (includeLinks)
            {
                throw new NotImplementedException("Include links functionality not yet implemented.");
            }
            // A null account type becomes Normal, and only Normal and Cashless get past the next
            // check.
            if (!accountTypeInd.HasValue)
            {
                accountTypeInd = SaleInvoice.AccountType.Normal;
            }
            if (accountTypeInd != SaleInvoice.AccountType.Normal && accountTypeInd != SaleInvoice.AccountType.Cashless)
            {
                throw new NotImplementedException("Only Standard account and Cashless account are currently implemented.");
            }
            // Zero is accepted as a member id; only negative values are rejected.
            if (memberId < 0)
            {
                throw new ArgumentException("Member Id must be greater than or equal to zero");
            }

            List<SalesInvoiceForHistory> SalesInvoiceForHistories = null;

            // Get ISalesInvoiceData object
            ISalesInvoiceData SalesInvoiceData = GetSalesInvoiceData();

            // Get the sales history for member
            DataTable dataTable = SalesInvoiceData.GetSalesInvoiceHistory(memberId, accountTypeInd, dateFrom, dateTo, includeLinks);

            // Convert DataTable to DTO objects
            SalesInvoiceForHistories = ConvertToDTO(dataTable, memberId);

            return SalesInvoiceForHistories;
        }

        public List<SalesInvoiceForHistory> GetFreezeFeeInvoices(int memberId, DateTime dateFrom, DateTime dateTo)
        {
            if (memberId < 0)
            {
                throw new ArgumentException("Member Id must be greater than or equal to zero");
            }

            List<SalesInvoiceForHistory> SalesInvoiceForHistories = null;

            // Get ISalesInvoiceData object
            ISalesInvoiceData SalesInvoiceData = GetSalesInvoiceData();

            // Get the freeze fee invoices for member
            DataTable dataTable = SalesInvoiceData.GetFreezeFeeInvoices(memberId, dateFrom, dateTo);

            // Convert DataTable to DTO objects
            if (dataTable != null)
            {
                SalesInvoiceForHistories = new List<SalesInvoiceForHistory>();
                foreach (DataRow row in dataTable.Rows)
                {
                    // Reference fills both Description and SalesReference. Null text columns
                    // become empty strings, but a null in any numeric or date column throws.
                    SalesInvoiceForHistories.Add(new SalesInvoiceForHistory
                    {
                        MemberId = Convert.ToInt32(row["MemberId"]),
                        ForMemberId = Convert.ToInt32(row["ForMemberId"]),
                        Amount = Convert.ToDecimal(row["Total"]),
                        Description = Convert.ToString(row["Reference"]),
                        SalesInvoiceId = Convert.ToInt32(row["SalesInvoiceId"]),
                        StatusInd = Convert.ToInt32(row["StatusInd"]),
                        DueDate = Convert.ToDateTime(row["DueDate"]),
                        SiteId = Convert.ToString(row["SiteId"]),
                        UserId = Convert.ToString(row["UserId"]),
                        PaymentMethodId = Convert.ToString(row["PaymentMethodId"]),
                        LinkId = Convert.ToString(row["LinkId"]),
                        SalesReference = Convert.ToString(row["Reference"]),
                        PayedByMember = Convert.ToString(row["DisplayName"])
                    });
                }
            }

            return SalesInvoiceForHistories;
        }

        /// <summary>
        /// Returns the sales summary which includes total(s) and recent total(s).
        /// An optional flag can be passed to include additional information for bookings and events (I.E. events and classes).
        /// </summary>
        /// <param name="memberId">Mandatory member id for which to calculate the sales summary for</param>
        /// <param name="accountTypeInd">Optional specifying the account type to use, if null will default to 0</param>
        /// <param name="dateFrom">Optional start date</param>
        /// <param name="dateTo">Optional end date</param>
        /// <param name="includeLinks">Indicator, if true will include additional information for bookings and events.</param> 
        /// <returns>SalesInvoiceSummary object containing requested information.</returns>
        public SalesInvoiceSummary GetSalesSummary(int memberId, SaleInvoice.AccountType? accountTypeInd, DateTime? dateFrom, DateTime? dateTo, bool includeLinks)
        {
            // Needs to validate on AccounType being Normal (= 0) or Cashless (= 1) as this is currently the only implemented option.
            if (includeLinks)
            {
                throw new NotImplementedException("Include links functionality not yet implemented.");
            }

            // A null account type becomes Normal, and only Normal and Cashless get past the next
            // check.
            if (!accountTypeInd.HasValue)
            {
                accountTypeInd = SaleInvoice.AccountType.Normal;
            }
            if (accountTypeInd != SaleInvoice.AccountType.Normal && accountTypeInd != SaleInvoice.AccountType.Cashless)
            {
                throw new NotImplementedException("Only Standard account and Cashless account are currently implemented.");
            }
            if (memberId < 0)
            {
                throw new ArgumentException("Member Id must be greater than or equal to zero");
            }

            SalesInvoiceSummary SalesInvoiceSummary = null;

            // Get ISalesInvoiceData object
            ISalesInvoiceData SalesInvoiceData = GetSalesInvoiceData();

            // Get the sales history summary for member
            DataTable dataTable = SalesInvoiceData.GetSalesInvoiceSummary(memberId, accountTypeInd, dateFrom, dateTo, includeLinks);

            // Convert DataTable to DTO objects
            SalesInvoiceSummary = ConvertToSummary(memberId, dataTable, dateFrom, dateTo);

            return SalesInvoiceSummary;

        }

        /// <summary>
        /// Returns a list of the recent sales a member has made of with the ItmCode field behaviour set for displayability with any
        /// chargeable price associated. Passes through dbName and serverName of current helper object.
        /// </summary>
        /// <param name="memberId">The ID of the member to get the product sales for</param>
        /// <param name="entryPointId">If not '' then would check the entry point and return restrictions in result set
        /// and not set the price level id if the entry point denys the current memberId</param>
        /// <param name="siteID">the site the sales took place</param>
        /// <param name="rowCount">The number of rows to return from the query</param>
        /// <param name="facingType">How the caller is facing</param>
        /// <param name="infringeOnUnpaidSalesInBasket">Weather or not to check the current basket for any debtors productss</param>
        /// <returns>A list of Recent accessed|sold products</returns>
        public List<RecentProductSales> GetRecentSales(int memberId, String entryPointId, String siteID, int rowCount, ApplicationFacingType facingType, bool infringeOnUnpaidSalesInBasket)
        {
            if (memberId < 0)
            {
                throw new ArgumentException("Member Id must be greater than or equal to zero");
            }
            // At least one row must be requested.
            if (rowCount < 1)
            {
                throw new ArgumentException("Rouw count must be greater than to zero");
            }

            String priceLevelId = string.Empty;
            bool ChargeInfringment = false;
            bool entryDeny = false;

            IEntryPointsData entryPointData = GetEntryPointsData();
            IRestrictionsData entryPointRestrictionsData = GetRestrictionsData();
            ISaleInvoicesData saleInvoicesData = GetSaleInvoicesData();
            ICorrespondencesData correspondencesData = GetCorrespondencesData();
            IMembersData memberData = GetMembersData();
            ISubscriptionData subscriptionData = GetSubscriptionData();
            IProductData productData = GetProductData();


            IEntryPoints entryPointBussinesEntity = GetBusinessEntryPoints(entryPointId, entryPointData, entryPointRestrictionsData, saleInvoicesData, memberData, correspondencesData, subscriptionData);

            MeldaRen.Core.Buisness.Member memeber = new MeldaRen.Core.Buisness.Member(memberData, subscriptionData, memberId);
            // Truncate to the whole minute so the entry check and the price lookup see one
            // timestamp with no seconds. For example, 14:37:52.9 becomes 14:37:00. The same value
            // is passed as both times and again to the pricing call.
            DateTime entryQueryDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);

            // A false return is handled like DenyEntry further down, whatever EntryStatus reports.
            bool EntryPointProcessed = entryPointBussinesEntity.CheckEntryPoint(memeber, entryQueryDateTime, entryQueryDateTime, true, false,facingType, infringeOnUnpaidSalesInBasket );

            // Get the sales history for member
            List<RecentProductSales> products = GetRecentProductsWithoutPrice(memberId, rowCount);

            //get the members id for the provided price level
            int requestedMemeberID = memberId;


            //process the entry point restrictions for the member in question in the contact of this instantiation
            switch (entryPointBussinesEntity.EntryStatus)
            {
                case (EntrypointResponse.DenyEntry):
                {
                    entryDeny = true;
                    break;
                }
                case (EntrypointResponse.ChargeInfringment):
                {
                    ChargeInfringment = true;
                    priceLevelId = memeber.InfringementPriceLevelID;
                    break;
                }
                case (EntrypointResponse.AllowEntry):
                {
                    priceLevelId = memeber.PriceLevelId;
                    break;
                }
            }

            // On denial the products come back with DenyEntry set and no price fields filled in,
            // so callers must check EntrypointResponse before reading prices.
            if (entryDeny || !EntryPointProcessed)
            {
                products.ForEach(e => e.EntrypointResponse = EntrypointResponse.DenyEntry);
            }
            else
            {
                // Lets Get the products with the fresh prices
                var productCodes = products.Select(e => e.ProductId).ToList();

                // The infringement flag changes how ProductsWithPriceDetails prices each product,
                // so it must match the level chosen in the switch above.
                var productsWithPrice = new ProductsWithPriceDetails(ChargeInfringment, productData);

                var productsToProcess = productsWithPrice.GetMultipleProductsPriceDetail(requestedMemeberID, productCodes, priceLevelId, entryQueryDateTime, siteID,facingType);


                //the recent sales carry no prices, so match each one to its priced product by product id
                //and copy the price details across.
                foreach (var recentProduct in products)
                {
                    // Only the priced side is trimmed, so priced ids padded with trailing spaces
                    // still match recent-sale ids. If ids repeat, the first priced match wins.
                    var productToUse = productsToProcess.FirstOrDefault(e => e.ProductID.TrimEnd() == recentProduct.ProductId);

                    if (productToUse != null)
                    {
                        recentProduct.EntrypointResponse = entryPointBussinesEntity.EntryStatus;
                        recentProduct.TotalPrice = productToUse.Price;
                        recentProduct.ChargedPriceLevelId = productToUse.CalculatedPriceLevel;
                        recentProduct.IsPurchasedAllowed = productToUse.IsPurchaseAllowed;
                        recentProduct.IsVariablePrice = productToUse.IsPriceVariable;
                        recentProduct.ProductTypeInd = productToUse.TypeInd;
                    }
                    else
                    {
                        recentProduct.EntrypointResponse = entryPointBussinesEntity.EntryStatus;
                        recentProduct.TotalPrice = decimal.Zero;
                        recentProduct.ChargedPriceLevelId = priceLevelId;
                        recentProduct.IsPurchasedAllowed = false;
                        recentProduct.IsVariablePrice = false;
                        recentProduct.ProductTypeInd = 0;
                    }
                }
            }

            return products;
        }



        /// <summary>
        /// Returns a list of the recent sales a member has made of with the ItmCode field behaviour set for displayability with any
        /// chargeable price associated. Passes through dbName and serverName of current helper object.
        /// </summary>
        /// <param name="memberId">The ID of the member to get the product sales for</param>
        /// <param name="entryPointId">If not '' then would check the entry point and return restrictions in result set
        /// and not set the price level id if the entry point denys the current memberId</param>
        /// <param name="siteID">the site the sales took place</param>
        /// <param name="rowCount">The number of rows to return from the query</param>
        /// <param name="facingType">How the caller is facing</param>
        /// <param name="infringeOnUnpaidSalesInBasket">Weather or not to check the current basket for any debtors productss</param>
        /// <returns>A list of Recent accessed|sold products</returns>
        public List<RecentProductSales> GetRecentCashlessSales(int memberId, String entryPointId, String siteID, int rowCount, ApplicationFacingType facingType, bool infringeOnUnpaidSalesInBasket)
        {
            if (memberId < 0)
            {
                throw new ArgumentException("Member Id must be greater than or equal to zero");
            }
            if (rowCount < 1)
            {
                throw new ArgumentException("Rouw count must be greater than to zero");
            }


            String priceLevelId = string.Empty;
            bool ChargeInfringment = false;
            bool entryDeny = false;

            IEntryPointsData entryPointData = GetEntryPointsData();
            IRestrictionsData entryPointRestrictionsData = GetRestrictionsData();
            ISaleInvoicesData saleInvoicesData = GetSaleInvoicesData();
            ICorrespondencesData correspondencesData = GetCorrespondencesData();
            IMembersData memberData = GetMembersData();
            ISubscriptionData subscriptionData = GetSubscriptionData();
            IProductData productData = GetProductData();


            IEntryPoints entryPointBussinesEntity = GetBusinessEntryPoints(entryPointId, entryPointData, entryPointRestrictionsData, saleInvoicesData, memberData, correspondencesData, subscriptionData);

            MeldaRen.Core.Buisness.Member memeber = new MeldaRen.Core.Buisness.Member(memberData, subscriptionData, memberId);
            // Truncate to the whole minute so the entry check and the price lookup see one
            // timestamp. For example, 14:37:52.9 becomes 14:37:00.
            DateTime entryQueryDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, 0);


            bool EntryPointProcessed = entryPointBussinesEntity.CheckEntryPoint(memeber, entryQueryDateTime, entryQueryDateTime, true, false, facingType, infringeOnUnpaidSalesInBasket);

            // Get the sales history for member
            List<RecentProductSales> products = GetRecentCashlessProductsWithoutPrice(memberId, rowCount);

            //get the members id for the provided price level
            int requestedMemeberID = memberId;


            //process the entry point restrictions for the member in question in the contact of this instantiation
            switch (entryPointBussinesEntity.EntryStatus)
            {
                case (EntrypointResponse.DenyEntry):
                    {
                        entryDeny = true;
                        break;
                    }
                case (EntrypointResponse.ChargeInfringment):
                    {
                        ChargeInfringment = true;
                        priceLevelId = memeber.InfringementPriceLevelID;
                        break;
                    }
                case (EntrypointResponse.AllowEntry):
                    {
                        priceLevelId = memeber.PriceLevelId;
                        break;
                    }
            }

            // On denial the products come back with DenyEntry set and no price fields filled in,
            // so callers must check EntrypointResponse before reading prices.
            if (entryDeny || !EntryPointProcessed)
            {
                products.ForEach(e => e.EntrypointResponse = EntrypointResponse.DenyEntry);
            }
            else
            {
                // Lets Get the products with the fresh prices
                var productCodes = products.Select(e => e.ProductId).ToList();

                var productsWithPrice = new ProductsWithPriceDetails(ChargeInfringment, productData);

                var productsToProcess = productsWithPrice.GetMultipleProductsPriceDetail(requestedMemeberID, productCodes, priceLevelId, entryQueryDateTime, siteID,facingType);


                //the recent sales carry no prices, so match each one to its priced product by product id
                //and copy the price details across.
                foreach (var recentProduct in products)
                {
                    // Only the priced side is trimmed, so priced ids padded with trailing spaces
                    // still match recent-sale ids. If ids repeat, the first priced match wins.
                    var productToUse = productsToProcess.FirstOrDefault(e => e.ProductID.TrimEnd() == recentProduct.ProductId);

                    if (productToUse != null)
                    {
                        recentProduct.EntrypointResponse = entryPointBussinesEntity.EntryStatus;
                        recentProduct.TotalPrice = productToUse.Price;
                        recentProduct.ChargedPriceLevelId = productToUse.CalculatedPriceLevel;
                        recentProduct.IsPurchasedAllowed = productToUse.IsPurchaseAllowed;
                        recentProduct.IsVariablePrice = productToUse.IsPriceVariable;
                        recentProduct.ProductTypeInd = productToUse.TypeInd;
                    }
                    else
                    {
                        recentProduct.EntrypointResponse = entryPointBussinesEntity.EntryStatus;
                        recentProduct.TotalPrice = decimal.Zero;
                        recentProduct.ChargedPriceLevelId = priceLevelId;
                        recentProduct.IsPurchasedAllowed = false;
                        recentProduct.IsVariablePrice = false;
                        recentProduct.ProductTypeInd = 0;
                    }
                }
            }

            return products;
        }

        /// <summary>
        /// Returns a list of the recent sales a member has made of with the ItmCode field behaviour set for displayability with any NO price. Passes through dbName and serverName of current helper object.
        /// </summary>
        /// <param name="memberId">Mandatory member id for which to return the recent sales for.</param>
        /// <param name="rowCount">Mandatory number of rows of data to be returned by the query</param>
        /// <returns>A list of Recent accessed|sold products</returns>
        public List<RecentProductSales> GetRecentProductsWithoutPrice(int memberId, int rowCount)
        {
            // Get ISalesInvoiceData object
            ISalesInvoiceData SalesInvoiceData = GetSalesInvoiceData();

            // Get the recent product transactions
            List<RecentProductSales> recentProducts = SalesInvoiceData.GetRecentSales(memberId, rowCount);

            return recentProducts;
        }

        public List<RecentProductSales> GetRecentCashlessProductsWithoutPrice(int memberId, int rowCount)
        {
            // Get ISalesInvoiceData object
            ISalesInvoiceData SalesInvoiceData = GetSalesInvoiceData();

            // Get the recent product transactions
            List<RecentProductSales> recentProducts = SalesInvoiceData.GetRecentCashlessSales(memberId, rowCount);

            return recentProducts;
        }

        /// <summary>
        /// Get recent Bookings per member
        /// </summary>
        /// <param name="memberId">Member Id to retrieve the recent bookings</param>
        /// <param name="rowCount">The number of rows to be returned</param>
        /// <returns></returns>
        public List<RecentActivityBookings> GetRecentClassBookings(int memberId, int rowCount, string siteId, string entryPointId, ApplicationFacingType facing, bool infringeOnUnpaidSalesInBasket)
        {
            string priceLevelId = null;
            // With a null site or entry point, no entry check runs and a null price level goes to
            // the query.
            if ((siteId != null) && (entryPointId != null))
            {
                IEntryPointsData entryPointData = GetEntryPointsData();
                IRestrictionsData entryPointRestrictionsData = GetRestrictionsData();
                ISaleInvoicesData saleInvoicesData = GetSaleInvoicesData();
                ICorrespondencesData correspondencesData = GetCorrespondencesData();
                IMembersData memberData = GetMembersData();
                ISubscriptionData subscriptionData = GetSubscriptionData();
                IProductData productData = GetProductData();
                IEntryPoints entryPointBussinesEntity =
                    GetBusinessEntryPoints(entryPointId, entryPointData,
                                           entryPointRestrictionsData,
                                           saleInvoicesData, memberData, correspondencesData, subscriptionData);
                Buisness.Member memeber = new Buisness.Member(memberData, subscriptionData, memberId);

                bool EntryPointProcessed = entryPointBussinesEntity.CheckEntryPoint(memeber, System.DateTime.Now,
                                                                                    System.DateTime.Now, true, false,facing, infringeOnUnpaidSalesInBasket);

                // DenyEntry does not block anything here; it only picks the price level. The
                // infringement level replaces the member's normal level only for
                // ChargeInfringment.
                priceLevelId = memeber.PriceLevelId;

                if (entryPointBussinesEntity.EntryStatus == EntrypointResponse.ChargeInfringment)
                    priceLevelId = memeber.InfringementPriceLevelID;
            }


            // Get ISalesInvoiceData object
            ISalesInvoiceData SalesInvoiceData = GetSalesInvoiceData();

            // Get the recent bookings
            List<RecentActivityBookings> recentBookings = SalesInvoiceData.GetRecentClassBookings(memberId, rowCount, priceLevelId);

            return recentBookings;
        }

        public List<RecentActivityBookings> GetRecentClassBookings(GetRecentClassBookingsResponse recentClassBookingsResponse)
        {
            // sets the specified entry point as well as a price level from the current entry point to the query object
            recentClassBookingsResponse.PriceLevelId = null;

            if ((recentClassBookingsResponse.SiteId != null) && (recentClassBookingsResponse.EntryPointId != null))
            {
                IEntryPointsData entryPointData = GetEntryPointsData();
                IRestrictionsData entryPointRestrictionsData = GetRestrictionsData();
                ISaleInvoicesData saleInvoicesData = GetSaleInvoicesData();
                ICorrespondencesData correspondencesData = GetCorrespondencesData();
                IMembersData memberData = GetMembersData();
                ISubscriptionData subscriptionData = GetSubscriptionData();
                IProductData productData = GetProductData();
                IEntryPoints entryPointBussinesEntity =
                    GetBusinessEntryPoints(recentClassBookingsResponse.EntryPointId, entryPointData,
                                           entryPointRestrictionsData,
                                           saleInvoicesData, memberData, correspondencesData, subscriptionData);
                Buisness.Member memeber = new Buisness.Member(memberData, subscriptionData, recentClassBookingsResponse.MemberId);

                bool EntryPointProcessed = entryPointBussinesEntity.CheckEntryPoint(memeber, System.DateTime.Now,
                                                                                    System.DateTime.Now, true, false,
                                                                                    recentClassBookingsResponse.FacingType,
                                                                                    recentClassBookingsResponse.InfringeOnUnpaidSalesInBasket);

                recentClassBookingsResponse.PriceLevelId = memeber.PriceLevelId;

                // DenyEntry does not block anything here. Only ChargeInfringment swaps in the
                // infringement price level.
                if (entryPointBussinesEntity.EntryStatus == EntrypointResponse.ChargeInfringment)
                {
                    recentClassBookingsResponse.PriceLevelId = memeber.InfringementPriceLevelID;
                }
            }


            // Get ISalesInvoiceData object
            ISalesInvoiceData SalesInvoiceData = GetSalesInvoiceData();

            // Get the recent bookings
            List<RecentActivityBookings> recentBookings = SalesInvoiceData.GetRecentClassBookings(recentClassBookingsResponse);

            return recentBookings;
        }

        /// <summary>
        /// Get member basket items
        /// </summary>
        /// <param name="memberId">Member Id to retrieve basket items for</param>
        /// <param name="pcId">Pc Id </param>
        /// <param name="partyBookingIndicator">Query to execute - with or without and filter for Party Booking Admin Records</param>
        /// <returns></returns>
        public List<MemberBasketItems> GetMemberBasket(int memberId, int pcId, int partyBookingIndicator = 0)
        {
            if (memberId < 0)
            {
                throw new ArgumentException("Member Id must be greater than or equal to zero");
            }

            // Get ISalesInvoiceData object
            ISalesInvoiceData SalesInvoiceData = GetSalesInvoiceData();

            // Any nonzero indicator selects the query that includes party booking records, not
            // only 1.
            if (partyBookingIndicator == 0)
            {
                // Get the basket items
                return SalesInvoiceData.GetMemberBasket(memberId, pcId);
            }

            // Get the basket items WITH Party Booking
            return SalesInvoiceData.GetMemberBasketWithPartyBooking(memberId, pcId);
        }

        public SaleRefund GetItemsBySalesReceiptId(int salesReceiptId, int salesInvoiceId, string salesInvoiceIds = "", int subReference = 0)
        {
            // Only the receipt id is validated; the invoice ids and subReference are passed
            // through as given.
            if (salesReceiptId < 0)
            {
                throw new ArgumentException("Sales Receipt Id must be greater than or equal to zero");
            }

            // Get ISalesInvoiceData object
            ISalesInvoiceData SalesInvoiceData = GetSalesInvoiceData();

            // Get the sales receipt
            DataSet dataTable = SalesInvoiceData.GetItemsBySalesReceiptId(salesReceiptId, salesInvoiceId, salesInvoiceIds, subReference);

            // Get SaleInvoices object
            Buisness.SaleInvoices saleInvoices = new Buisness.SaleInvoices();

            return saleInvoices.GetItemsBySalesReceiptId(dataTable);
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Converts a DataTable to a SalesInvoiceSummary DTO object
        /// </summary>
        /// <param name="memberId">member Id</param>
        /// <param name="dataTable">DataTable containing memberId, RecentAmountOwed, RecentAmountPaid, TotalAmountOwed and TotalAmountPaid data</param>
        /// <param name="dateFrom">Start Date</param>
        /// <param name="dateTo">End Date</param>
        /// <returns></returns>
        internal SalesInvoiceSummary ConvertToSummary(int memberId, DataTable dataTable, DateTime? dateFrom, DateTime? dateTo)
        {
            // A null table gives null. A table with no rows gives a summary with every amount set
            // to zero.
            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    // Only the first row is read. Null amount columns count as zero, and a
                    // non-null MemberId in the row replaces the requested id.
                    DataRow row = dataTable.Rows[0];
                    int mId = memberId;
                    decimal totalAmountOwned = 0, totalAmountPaid = 0, recentAmountOwned = 0, recentAmountPaid = 0;
                    if (!(row.IsNull("MemberId")))
                    {
                        mId = Convert.ToInt32(row["MemberId"]);
                    }
                    if (!(row.IsNull("TotalAmountOwed")))
                    {
                        totalAmountOwned = Convert.ToDecimal(row["TotalAmountOwed"]);
                    }
                    if (!(row.IsNull("TotalAmountPaid")))
                    {
                        totalAmountPaid = Convert.ToDecimal(row["TotalAmountPaid"]);
                    }
                    if (!(row.IsNull("RecentAmountOwed")))
                    {
                        recentAmountOwned = Convert.ToDecimal(row["RecentAmountOwed"]);
                    }
                    if (!(row.IsNull("RecentAmountPaid")))
                    {
                        recentAmountPaid = Convert.ToDecimal(row["RecentAmountPaid"]);
                    }

                    return new SalesInvoiceSummary
                    {
                        MemberId = mId,
                        RecentDateFrom = dateFrom,
                        RecentDateTo = dateTo,
                        RecentAmountOwed = recentAmountOwned,
                        RecentAmountPaid = recentAmountPaid,
                        TotalAmountOwed = totalAmountOwned,
                        TotalAmountPaid = totalAmountPaid

                    };
                }
                else
                {
                    return new SalesInvoiceSummary
                    {
                        MemberId = memberId,
                        RecentDateFrom = dateFrom,
                        RecentDateTo = dateTo,
                        RecentAmountOwed = 0,
                        RecentAmountPaid = 0,
                        TotalAmountOwed = 0,
                        TotalAmountPaid = 0
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Converts a DataTable object to a List<SalesInvoiceForHistory> DTO object
        /// </summary>
        /// <param name="dataTable">DataTable containing relevant data</param>
        /// <returns>List of SalesInvoiceForHistory</returns>
        internal List<SalesInvoiceForHistory> ConvertToDTO(DataTable dataTable, int requestMemberID)
        {
            // A null table gives null, and a table with no rows gives an empty list.
            if (dataTable != null)
            {
                List<SalesInvoiceForHistory> SalesInvoiceForHistories = new List<SalesInvoiceForHistory>();
                foreach (DataRow row in dataTable.Rows)
                {
                    // Null values in MemberId, ForMemberId, Total, TypeInd, SalesInvoiceId,
                    // StatusInd or DueDate make Convert throw, so these columns are required.
                    int memberId = Convert.ToInt32(row["MemberId"]);
                    // When the row belongs to the requested member, displayName is used as the
                    // member the invoice was raised for. Otherwise it is used as the paying
                    // member, and the other name field stays empty.
                    var memberName = requestMemberID == memberId ? Convert.ToString(row["displayName"]) : "";
                    var payingMemberName = requestMemberID == memberId ? "" : Convert.ToString(row["displayName"]);
                    var subscriptionTypeDescription = string.Empty;
                    int forMemberId = Convert.ToInt32(row["ForMemberId"]);
                    decimal total = Convert.ToDecimal(row["Total"]);
                    SaleInvoice.TypeInd typeInd = (SaleInvoice.TypeInd)Convert.ToInt32(row["TypeInd"]);
                    int salesInvoiceId = Convert.ToInt32(row["SalesInvoiceId"]);
                    // A null ItemDescription falls back to a description based on the invoice
                    // type. For POS and Manual_Connect rows this is a product lookup per row.
                    String productDesc = row["ItemDescription"] == DBNull.Value ? GetProductDescription(typeInd, salesInvoiceId) : Convert.ToString(row["ItemDescription"]);
                    String linkId = Convert.ToString(row["LinkId"]);
                    string reference = Convert.ToString(row["Reference"]);
                    string siteId = Convert.ToString(row["SiteId"]);
                    string siteDescriptio = Convert.ToString(row["SiteDescription"]);
                    string userId = Convert.ToString(row["UserId"]);
                    string userName = Convert.ToString(row["UserName"]);
                    DateTime dueDate = Convert.ToDateTime(row["DueDate"]);
                    String paymentMethodId = Convert.ToString(row["PaymentMethodId"]);
                    bool IsCashlessTopup = false;

	                // This column may be absent from the result, so it is checked for before
	                // reading; a missing or null value means false.
	                if (row.Table.Columns.Contains("IsCashlessTopup") && !row.IsNull("IsCashlessTopup") && row["IsCashlessTopup"] != DBNull.Value)
		                IsCashlessTopup = Convert.ToBoolean(row["IsCashlessTopup"]);

                    // TransactionHasLoyalty must exist in the result, or the indexer throws; only
                    // a null value counts as false.
                    bool hasLoyalty = row["TransactionHasLoyalty"] != DBNull.Value && Convert.ToBoolean(row["TransactionHasLoyalty"]);

                    String paymentMethodDescription = null;
                    if (!(row.IsNull("PaymentMethodDescription")))
                    {
                        paymentMethodDescription = Convert.ToString(row["PaymentMethodDescription"]);
                    }
                    string subscriptionTypeId = null;
                    if (!(row.IsNull("SubTypeId")))
                    {
                        subscriptionTypeId = Convert.ToString(row["SubTypeId"]);
                    }
                    if (!(row.IsNull("SubscriptionTypeDescription")))
                    {
                        
                        subscriptionTypeDescription = Convert.ToString(row["SubscriptionTypeDescription"]);
                    }

                    string newProductDesc = null;
                    string saleDescription = productDesc;

                    SaleInvoice.StatusInd statusInd = (SaleInvoice.StatusInd)Convert.ToInt32(row["StatusInd"]);
                    // The reference is saved before the switch because POS and Manual_Connect rows
                    // blank it for the description. SalesReference always keeps the original
                    // value.
                    String salesReference = reference;
                    switch (typeInd)
                    {
                        case SaleInvoice.TypeInd.Bookings:

                            newProductDesc = "- " + GetBookingRef(linkId);
                            break;
                        case SaleInvoice.TypeInd.Subscriptions:
                            saleDescription = "Sub";
                            // A subscription with no type description shows "cancelled and
                            // deleted" only when it is Credited or a Credit_Note. Otherwise the
                            // empty description is used.
                            newProductDesc = "- " + ((String.IsNullOrEmpty(subscriptionTypeDescription) && (statusInd == SaleInvoice.StatusInd.Credited || statusInd == SaleInvoice.StatusInd.Credit_Note)) ? "cancelled and deleted" : subscriptionTypeDescription);
                            break;
                        case SaleInvoice.TypeInd.Manual_Connect:
                        case SaleInvoice.TypeInd.POS:
                            reference = string.Empty;
                            break;
                    }

                    // The description is reference, sale description and product part joined by
                    // spaces, then trimmed. For example, "INV1", "Sub" and "- Gold" give "INV1 Sub
                    // - Gold". A null product part adds only a space, which Trim removes.
                    String newDesc = reference;
                    
                    if (!string.IsNullOrEmpty(saleDescription))
                    {
                        newDesc += " " + saleDescription;
                    }
                    
                    newDesc += " " + newProductDesc;
                    newDesc = newDesc.Trim();

                    String newStatusDesc = GetStatusDescription(statusInd);

                    int receiptId = 0;

                    // ReceiptId and ReceiptRef may be absent or null; they default to 0 and an
                    // empty string.
                    if (row.Table.Columns.Contains("ReceiptId") && !row.IsNull("ReceiptId"))
                    {
	                    receiptId = (row["ReceiptId"].IsNotNull()) ? Convert.ToInt32(row["ReceiptId"]) : 0;
                    }

                    String receiptRef = string.Empty;

                    if (row.Table.Columns.Contains("ReceiptRef") && !row.IsNull("ReceiptRef"))
                    {
                        receiptRef = (row["ReceiptRef"].IsNotNull()) ? Convert.ToString(row["ReceiptRef"]) : string.Empty;
                    }

                    SalesInvoiceForHistories.Add(
                        new SalesInvoiceForHistory
                        {
                            MemberId = memberId,
                            ForMemberId = forMemberId,
                            Amount = total,
                            Description = newDesc,
                            SalesInvoiceId = salesInvoiceId,
                            StatusInd = (byte)statusInd,
                            StatusDescription = newStatusDesc,
                            SaleTypeDescription = GetDescription(typeInd),
                            DueDate = dueDate,
                            SiteDescription = siteDescriptio,
                            SiteId = siteId,
                            UserId = userId,
                            UserName = userName,
                            PaymentMethodId = paymentMethodId,
                            PaymentMethodDescription = paymentMethodDescription,
                            LinkId = linkId,
                            ReceiptId = receiptId,
                            ReceiptRef = receiptRef,
                            PayedByMember = payingMemberName,
                            RaisedForMember =  memberName,
                            IsCashlessTopup = IsCashlessTopup,
                            SalesReference = salesReference,
                            TransactionHasLoyalty = hasLoyalty
                        });
                }
                return SalesInvoiceForHistories;
            }
            return null;

        }

        private string GetBookingRef(string linkId)
        {            
            // The link id is the booking reference
            return linkId;
        }
        /// <summary>
        /// Returns the description of a SaleInvoice.TypeInd
        /// </summary>
        /// <param name="typeInd">Mandatory SaleInvoice.TypeInd</param>
        /// <returns>String description</returns>
        internal String GetDescription(SaleInvoice.TypeInd typeInd)
        {
            IProductData productData = GetProductData();
            // Types not listed below are reported as "Other"; Manual_Connect is grouped with POS.
            switch (typeInd)
            {
                case SaleInvoice.TypeInd.Bookings:
                    return "Booking";

                case SaleInvoice.TypeInd.Pocket:
                    return "MRM.pocket";

                case SaleInvoice.TypeInd.Subscriptions:
                    return "Subscription";
                case SaleInvoice.TypeInd.Manual_Connect:
                case SaleInvoice.TypeInd.POS:
                    return "POS";
                default:
                    return "Other";
            }
        }

        /// <summary>
        /// Returns the description of a SaleInvoice.TypeInd for a product
        /// </summary>
        /// <param name="typeInd">Mandatory SaleInvoice.TypeInd</param>
        /// <param name="salesInvoiceId">Mandatory sales invoice id</param>
        /// <returns>String description</returns>
        internal String GetProductDescription(SaleInvoice.TypeInd typeInd, int salesInvoiceId)
        {
            IProductData productData = GetProductData();
            // Bookings get an empty product description, so their text comes from the booking
            // reference added in ConvertToDTO.
            switch (typeInd)
            {
                case SaleInvoice.TypeInd.Bookings:
                    return "";

                case SaleInvoice.TypeInd.Pocket:
                    return "MRM.pocket";

                case SaleInvoice.TypeInd.Subscriptions:
                    return "Subscription";
                case SaleInvoice.TypeInd.Manual_Connect:
                case SaleInvoice.TypeInd.POS:
                    return productData.GetProductsDescriptionBySalesInvoiceId(salesInvoiceId);
                default:
                    return "Other";
            }
        }

        /// <summary>
        /// Status values not listed below are reported as "Not known" rather than throwing.
        /// </summary>
        internal String GetStatusDescription(SaleInvoice.StatusInd statusInd)
        {
            switch (statusInd)
            {
                case SaleInvoice.StatusInd.Unpaid:
                    return "Unpaid";
                case SaleInvoice.StatusInd.Part_Paid:
                    return "Part Paid";
                case SaleInvoice.StatusInd.Paid:
                    return "Paid";
                case SaleInvoice.StatusInd.Void:
                    return "Void";
                case SaleInvoice.StatusInd.Part_Credited:
                    return "Part Credited";
                case SaleInvoice.StatusInd.Paid_PartCredited:
                    return "Paid / Part Credited";
                case SaleInvoice.StatusInd.Credited:
                    return "Credited";
                case SaleInvoice.StatusInd.Credit_Note:
                    return "Credit Note";
                case SaleInvoice.StatusInd.Pending:
                    return "Pending";
                default:
                    return "Not known";
            }
        }
        #endregion

        #region Private processing methods

        /// <summary>
        /// Returns the CorrespondencesData object to use
        /// </summary>
        /// <returns>ICorrespondencesData object</returns>
        internal ICorrespondencesData GetCorrespondencesData()
        {
            // A data object assigned to the field always takes precedence. Otherwise a new
            // instance is built on every call and is never stored.
            if (CorrespondencesData == null)
            {
                // A null server name selects the parameterless constructor. This is the case when
                // the helper was built with its default constructor.
                if (_serverName == null)
                {
                    return new Correspondences();
                }
                else
                {
                    return new Correspondences(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return CorrespondencesData;
            }
        }

        /// <summary>
        /// Returns the ISaleInvoicesData object to use
        /// </summary>
        /// <returns>ISaleInvoicesData object</returns>
        internal ISaleInvoicesData GetSaleInvoicesData()
        {
            // A data object assigned to the field always takes precedence. Otherwise a new
            // instance is built on every call and is never stored.
            if (SaleInvoicesData == null)
            {
                if (_serverName == null)
                {
                    return new Data.SaleInvoices();
                }
                else
                {
                    return new Data.SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return SaleInvoicesData;
            }
        }

        /// <summary>
        /// Returns the RestrictionsData object to use
        /// </summary>
        /// <returns>IRestrictionsData object</returns>
        internal IRestrictionsData GetRestrictionsData()
        {
            if (RestrictionsData == null)
            {
                if (_serverName == null)
                {
                    return new Restrictions();
                }
                else
                {
                    return new Restrictions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return RestrictionsData;
            }
        }

        /// <summary>
        /// Returns the EntryPointsData object to use
        /// </summary>
        /// <returns>IEntryPointsData object</returns>
        internal IEntryPointsData GetEntryPointsData()
        {
            if (EntryPointsData == null)
            {
                if (_serverName == null)
                {
                    return new Data.EntryPoints();
                }
                else
                {
                    return new Data.EntryPoints(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return EntryPointsData;
            }
        }

        internal IEntryPoints GetBusinessEntryPoints(string entryPointID, IEntryPointsData entryPointsData, IRestrictionsData restrictionsData, ISaleInvoicesData salesInvoicesData, IMembersData membersData, ICorrespondencesData correspondencesData, ISubscriptionData subscriptionsData)
        {
            // Once _businessEntryPoints is set, it is returned as is, and the entryPointID and
            // data objects passed in are ignored.
            if (_businessEntryPoints != null)
                return _businessEntryPoints;

            // With no server name the entry points object is built without connection details,
            // matching the parameterless data constructors.
            if (_serverName == null)
            {
                return new Buisness.EntryPoint.EntryPoints(entryPointID, entryPointsData, restrictionsData, salesInvoicesData, membersData, correspondencesData, subscriptionsData);
            }

            return new Buisness.EntryPoint.EntryPoints(entryPointID, entryPointsData, restrictionsData, salesInvoicesData, membersData, correspondencesData, subscriptionsData, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
        }
        internal ISubscriptionData GetSubscriptionData()
        {
            if (SubscriptionData == null)
            {
                if (_serverName == null)
                {
                    return new Subscriptions();
                }
                else
                {
                    return new Subscriptions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return SubscriptionData;
            }
        }

        /// <summary>
        /// Returns the MembersData object to use
        /// </summary>
        /// <returns>IMembersData object</returns>
        internal IMembersData GetMembersData()
        {
            if (MembersData == null)
            {
                if (_serverName == null)
                {
                    return new Members();
                }
                else
                {
                    return new Members(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return MembersData;
            }
        }

        /// <summary>
        /// Returns the ProductData object to use
        /// </summary>
        /// <returns>IProductData object</returns>
        internal IProductData GetProductData()
        {
            if (ProductData == null)
            {
                if (_serverName == null)
                {
                    return new Products();
                }
                else
                {
                    return new Products(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return ProductData;
            }
        }

        /// <summary>
        /// Convenience method for returning the ISalesInvoiceData object to use
        /// </summary>
        /// <returns>ISalesInvoiceData object</returns>
        internal ISalesInvoiceData GetSalesInvoiceData()
        {
            // This builds the same Data.SaleInvoices type as GetSaleInvoicesData, but it is
            // controlled by the separate SalesInvoiceData field.
            if (SalesInvoiceData == null)
            {
                if (_serverName == null)
                {
                    return new Data.SaleInvoices();
                }
                else
                {
                    return new Data.SaleInvoices(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            else
            {
                return SalesInvoiceData;
            }
        }
        #endregion
    }
}
