/*
 * Runs the stored procedures behind a member's basket and the class-booking slot lists. Basket
 * methods add, delete, transfer and validate invoice entries, and adjust quantities, discounts and
 * amounts. The two slot methods query class slots, trim them by member-specific price levels or
 * forward booking limits, then price and set the status of each remaining slot. Every database
 * call uses the parameter collection held on the instance, so each call first resets it, then sets
 * parameters, then executes. Connection settings kept in private fields are passed to every
 * collaborator the class creates; a null server name makes those collaborators use their
 * parameterless constructors. UpdateProductQuantity and the two discount methods run inside a
 * transaction and return false after rolling back on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Data.BaseObjects;
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Transport;
using System.Data.SqlClient;
using MeldaRen.Core.Data.Map;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport.QueryObjects;
using SubscriptionType = MeldaRen.Core.Transport.ResultObjects.SubscriptionType;
using Product = MeldaRen.Core.Buisness.Product;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Member Basket Class
    /// </summary>
    public class MemberBasket : BaseDataObject, IMemberBasket
    {
        #region Constructor

        /// <summary>
        /// With this constructor every connection field stays null, so GetSubscriptionData,
        /// GetActivityDetailsData and the slot methods build their collaborators with parameterless
        /// constructors.
        /// </summary>
        public MemberBasket()
        {
        }

        /// <summary>
        /// The connection goes to the base class only; the private connection fields stay null here
        /// too, so the same null-based branches apply as for the parameterless constructor.
        /// </summary>
        public MemberBasket(BaseDataObject shareConnectionWithObject)
            : base(shareConnectionWithObject)
        {
        }

        /// <summary>
        /// Each setting is kept in a private field as well as passed to the base, because this
        /// class hands the same values to the Subscriptions, ActivityDetails, Member, SlotHelper
        /// and BookingSheetSlot instances it creates.
        /// </summary>
        public MemberBasket(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// These fields are set only by the six-argument constructor. Most branches test
        /// _serverName for null to choose between building collaborators with or without connection
        /// details.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;

        #endregion

        #region Public Variables

        /// <summary>
        /// Cache for GetSubscriptionData. Because the field is internal and writable, code in the
        /// same assembly can assign an object before the first call, and GetSubscriptionData then
        /// returns that object instead of building one.
        /// </summary>
        internal ISubscriptionData SubscriptionData = null;

        #endregion

        #region public methods

        /// <summary>
        /// This method is used to Get subscription data.
        /// </summary>
        /// <returns>ISubscriptionData</returns>
        public ISubscriptionData GetSubscriptionData()
        {
            // On the first call the cache is null, so a Subscriptions object is built (with
            // connection details only when _serverName is set) and stored; every later call
            // returns that same stored instance.
            return SubscriptionData ?? (SubscriptionData = _serverName == null ? new Subscriptions() : new Subscriptions(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
        }

        /// <summary>
        /// This method is used to get activity data populated activity by the activity id
        /// </summary>
        /// <param name="activityId">Activity id</param>
        /// <returns>Activity details</returns>
        public IActivityDetails GetActivityDetailsData(string activityId)
        {
            // Nothing is cached here: every call creates a new ActivityDetails.
            // GetClassBookAndPayQuick keeps its own list so each activity is loaded once, while
            // GetClassBookAndPay calls this for every slot.
            if (_serverName == null)
            {
                return new ActivityDetails(activityId);
            }
            else
            {
                return new ActivityDetails(activityId, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
        }

        /// <summary>
        /// This method retrieve the basket sales invoice id for a given member.
        /// </summary>
        /// <param name="memberId">Member ID</param>
        /// <returns>Sales invoice ids.</returns>
        public List<int> GetSalesIds(int memberId)
        {
            List<int> _invoiceIds = null;

            // Clears parameters left over from the previous command on this instance. Without it,
            // parameters from an earlier call would be sent along with @MemberId.
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            // Reads one row per basket invoice; the SalesInvoiceId column of each row is converted
            // to int and collected in row order.
            SqlDataReader _dr = ExecuteStoredProc("GCUSP_GetMemberBasketSalesInvoiceIds");

            // The list is created before reading, so a member with no basket rows gets an empty
            // list rather than null.
            _invoiceIds = new List<int>();

            while (_dr.Read())
            {
                _invoiceIds.Add(Convert.ToInt32(_dr["SalesInvoiceId"]));
            }

            // The reader is closed before returning so the instance can run its next command. An
            // exception while reading would leave this line unreached.
            _dr.Close();

            return _invoiceIds;
        }

        /// <summary>
        /// This method updates the basket with PCId
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="pcId"></param>        
        public void UpdateDiscountLinkIds(int memberId, int pcId)
        {

            // Sends the member and pcId to the procedure. Nothing is returned and the number of
            // affected rows is not inspected.
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@PCId", SqlDbType.Int, pcId);

            ExecuteNonQuery("GCUSP_UpdateDiscountLinkIdsForMemberBasket");
        }

        /// <summary>
        /// To delete from basket
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="salesInvoiceId"></param>        
        public bool Delete(int memberId, int salesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);

            // True is returned whenever ExecuteNonQuery returns. The procedure's effect, including
            // whether the invoice was in the basket at all, is not checked here.
            ExecuteNonQuery("GCUSP_DeleteFromBasket");

            return true;
        }

        /// <summary>
        /// This method is used to transfer member basket 
        /// </summary>
        /// <param name="payingMemberId">Paying Member Id</param>
        /// <param name="basketMemberId">Basket Member Id</param>
        /// <param name="pcId">PCId</param>  
        public bool TransferMemberBasket(int payingMemberId, int basketMemberId, int pcId)
        {
            // Both member IDs and the pcId go to the transfer procedure; like the other basket
            // writes, the method reports true once the call returns.
            ResetParameters();
            SetInputParameter("@PayingMemberID", SqlDbType.Int, payingMemberId);
            SetInputParameter("@BasketMemberID", SqlDbType.Int, basketMemberId);
            SetInputParameter("@PCID", SqlDbType.Int, pcId);
            ExecuteNonQuery("GCUSP_TransferMemberBasket");
            return true;
        }

        /// <summary>
        /// This method is used to transfer member basket  and create copy of sales
        /// </summary>
        /// <param name="payingMemberId">Paying Member Id</param>
        /// <param name="basketMemberId">Basket Member Id</param>
        /// <param name="pcId">PCId</param>  
        public bool TransferMemberBasketForSales(int payingMemberId, int basketMemberId, int pcId)
        {
            // Same parameters as TransferMemberBasket; the only difference in this method is the
            // procedure that is executed.
            ResetParameters();
            SetInputParameter("@PayingMemberID", SqlDbType.Int, payingMemberId);
            SetInputParameter("@BasketMemberID", SqlDbType.Int, basketMemberId);
            SetInputParameter("@PCID", SqlDbType.Int, pcId);
            ExecuteNonQuery("GCUSP_TransferMemberBasketForSales");
            return true;
        }


        /// <summary>
        /// This method is used to delete course from basket.
        /// </summary>
        /// <param name="bookingRef">Booking refference, Needed for course booking</param>
        /// <returns>Operation result</returns>
        public bool DeleteCourseFromBasket(int bookingRef)
        {
            ResetParameters();
            // The booking reference arrives as an int but is sent as NVarChar text, for example
            // 1234 is sent as "1234".
            SetInputParameter("@BookingRef", SqlDbType.NVarChar, bookingRef.ToString());
            ExecuteNonQuery("GCUSP_DeleteCourseFromBasket");
            return true;
        }

        /// <summary>
        /// This method is used to validate that a sales invoice is in the member's basket.
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="salesInvoiceId">Sales invoice Id</param>
        /// <returns>Validation result</returns>
        public bool ValidateMemberBasketSalesInvoiceID(int memberId, int salesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);

            // Only the presence of rows matters: any returned row means the invoice is in the
            // basket, and column values are ignored.
            DataTable dt = ExecuteDataTable("GCUSP_ValidateMemberBasketSalesInvoiceID", CommandType.StoredProcedure);

            // A null table or a table with zero rows leaves this false, which is the result for an
            // invoice that is not in that member's basket.
            bool isValidMemberBasketSalesInvoiceIDP = false;
            if (dt != null && dt.Rows.Count > 0)
                isValidMemberBasketSalesInvoiceIDP = true;

            return isValidMemberBasketSalesInvoiceIDP;
        }

        /// <summary>
        /// This method is used to delete product sale.
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="salesInvoiceId">SalesInvoiceId</param>
        /// <param name="siteId">site Id, User's site</param>
        /// <param name="userId">User id</param>
        /// <param name="pcid">PC Id</param>
        /// <param name="deleteSalesInvoices">Delete sales invoices</param>
        /// <returns>Operation result</returns>
        public bool DeleteProductSale(int memberId, int salesInvoiceId, string siteId, string userId, int pcid, bool deleteSalesInvoices)
        {
            // SiteID and UserId are strings sent as NVarChar; the deleteSalesInvoices flag goes as
            // a Bit so the procedure decides whether to remove the invoices as well.
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            SetInputParameter("@UserId", SqlDbType.NVarChar, userId);
            SetInputParameter("@PCID", SqlDbType.Int, pcid);
            SetInputParameter("@DeleteSalesInvoices", SqlDbType.Bit, deleteSalesInvoices);

            // This uses the base-class ExecuteNonQueryWithErrorDetails rather than
            // ExecuteNonQuery; the method returns true once that call returns.
            ExecuteNonQueryWithErrorDetails("GCUSP_DeleteProductSale");
            return true;
        }
        /// <summary>
        /// This method is used to delete subscription sale.
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="salesInvoiceId">SalesInvoiceId</param>
        /// <param name="siteId">site Id, User's site</param>
        /// <param name="userId">User id</param>
        /// <param name="pcid">PC Id</param>
        /// <param name="deleteSalesInvoices">Delete sales invoices</param>
        /// <returns>Operation result</returns>
        public bool DeleteSubscriptionSale(int memberId, int salesInvoiceId, string siteId, string userId, int pcid, bool deleteSalesInvoices)
        {
            // Same six parameters and the same execution path as DeleteProductSale; only the
            // procedure name differs.
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            SetInputParameter("@UserId", SqlDbType.NVarChar, userId);
            SetInputParameter("@PCID", SqlDbType.Int, pcid);
            SetInputParameter("@DeleteSalesInvoices", SqlDbType.Bit, deleteSalesInvoices);

            ExecuteNonQueryWithErrorDetails("GCUSP_DeleteSubscriptionSale");
            return true;
        }

        /// <summary>
        /// This method is used to Add Product sale in Basket
        /// </summary>
        /// <param name="memberId">MemberId</param>
        /// <param name="salesInvoiceId">SalesInvoiceId</param>
        /// <param name="pcId">PC Id</param>        
        public bool Add(int memberId, int salesInvoiceId, int pcId)
        {
            // Adds an existing sales invoice to the member's basket for the given pcId; true is
            // returned unconditionally after the call.
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@PCID", SqlDbType.Int, pcId);
            ExecuteNonQuery("GCUSP_AddIntoBasket");
            return true;
        }

        /// <summary>
        /// This method is for updating the quantity of a Product Sale.
        /// </summary>
        /// <param name="salesInvoiceId">sales invoice id of the product sale</param>
        /// <param name="updatedQuantity">updated quantity of the product sale</param>
        /// <returns></returns>
        public bool UpdateProductQuantity(int salesInvoiceId, int updatedQuantity)
        {
            // Stays true unless an insert or removal reports failure or an exception reaches the
            // catch block.
            bool result = true;
            // The transaction starts before any read, and the collaborators below are given this
            // object; the commit at the end covers the row changes, the quantity update and the
            // loyalty recalculation done through it.
            StartTransaction();
            try
            {
                //Get all the products for sales invoice.
                List<ProductMembers> invoiceProductMembers = this.GetProductMembersForSalesInvoiceId(salesInvoiceId);
                SharedGlobalConfig sharedGlobalConfig = new SharedGlobalConfig();
                LoyaltyPointHelper loyaltyPointHelper = new LoyaltyPointHelper(this);
                SaleInvoices salesInvoices = new SaleInvoices(this);
                SaleDetails saleDetails = new SaleDetails(this);
                // When the invoice has no product member rows, the row adjustment is skipped and
                // only the quantity procedure and the loyalty step run.
                if (invoiceProductMembers != null && invoiceProductMembers.Count > 0)
                {
                    SystemConfigurations systemConfiguration = new SystemConfigurations(this);
                    SaleRefunds saleRefunds = new SaleRefunds(this);
                    // First() throws when the invoice has no products; that exception is caught
                    // below, logged, the transaction rolled back and false returned.
                    var invoiceProduct = salesInvoices.GetInvoiceProducts(salesInvoiceId).First();

                    //current quantity of the product sales invoice                    
                    var currentSalesQuantity = invoiceProduct.Quantity;

                    //Insert/Delete new records in productmember table as per the update product quantity
                    if (updatedQuantity > currentSalesQuantity)
                    {
                        // Example: current quantity 3 and updated quantity 5 runs j = 3 and j = 4,
                        // inserting two rows. An equal quantity runs neither branch.
                        for (int j = currentSalesQuantity; j < updatedQuantity; j++)
                        {
                            //Insert product sale concerned
                            int salesInvoiceReferenceId = Convert.ToInt32(systemConfiguration.RetrieveNextValue("NextProductReferenceId", invoiceProductMembers[0].SiteId, true).Value);
                            var isInserted = saleDetails.InsertProductMembers(invoiceProduct.PriceLevelID, invoiceProduct.ProductID, salesInvoiceReferenceId, salesInvoiceId, invoiceProductMembers[0].SalesRaisedDate, invoiceProductMembers[0].SiteId, invoiceProductMembers[0].TimeBandId);
                            if (!isInserted)
                            {
                                // Setting result to false and throwing sends control to the catch
                                // block, which rolls back every row inserted in earlier iterations
                                // as well.
                                result = false;
                                throw new Exception("Failed - Insert into ProductMembers");
                            }
                        }
                    }
                    else if (updatedQuantity < currentSalesQuantity)
                    {
                        // Sorting by ProductReference descending means the rows with the highest
                        // references are removed first. Example: references 11, 12, 13 with
                        // quantity going from 3 to 1 removes 13 and then 12.
                        invoiceProductMembers = invoiceProductMembers.OrderByDescending(e => e.ProductReference).ToList();
                        // The loop indexes the sorted list from 0, so it needs at least as many
                        // rows as the quantity reduction; fewer rows raise an index exception,
                        // which the catch block handles.
                        for (int j = 0; j < currentSalesQuantity - updatedQuantity; j++)
                        {
                            //Delete product sale concerned with updated quantity
                            var isDeleted = saleRefunds.RemoveSalesInvoiceFromProductMembers(salesInvoiceId, invoiceProductMembers[j].ProductReference);
                            if (!isDeleted)
                            {
                                result = false;
                                throw new Exception("Failed - Insert into ProductMembers");
                            }
                        }
                    }
                }
                // The invoice quantity itself is updated after the rows are aligned, and also when
                // the quantity is unchanged or the invoice had no product member rows.
                ResetParameters();
                SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
                SetInputParameter("@UpdatedQuantity", SqlDbType.Int, updatedQuantity);
                ExecuteNonQuery("GCUSP_UpdateProductQuantity");

                // Loyalty points are recalculated only when the shared configuration enables
                // loyalty; the invoice is read again inside the transaction, after the quantity
                // update, to get its member and raised site.
                if (sharedGlobalConfig.IsLoyaltyEnabled())
                {
                    SalesInvoice salesInvoice = salesInvoices.GetSalesInvoiceByID(salesInvoiceId);
                    loyaltyPointHelper.CalculateLoyaltyPoints(salesInvoiceId, salesInvoice.ForMemberID, salesInvoice.RaisedSiteID, true, false);
                }
                // Committed only after every step above succeeded; any earlier throw skips this
                // line.
                CommitSqlTransaction();
            }
            catch (Exception ex)
            {
                // Every exception, including those thrown on purpose above, is logged, turned into
                // a false result and rolled back; it is not rethrown to the caller.
                AppException.LogError("Error in UpdateProductQuantity", ex);
                result = false;
                RollbackSqlTransaction();
            }
            return result;
        }

        /// <summary>
        /// This method is for updating the discount child and main entries in sales invoice
        /// </summary>
        /// <param name="memberId">member id</param>
        /// <param name="salesInvoiceId">sales invoice id of the product discount</param>
        /// <param name="discountPercentage">discount percentage</param>
        /// <param name="reasonCodeId">reason code id</param>
        /// <returns></returns>
        public bool InsertSalesInvoiceDiscounts(int memberId, int salesInvoiceId, decimal discountPercentage, int? reasonCodeId = null)
        {
            bool result = true;

            // The single procedure call runs in its own transaction so that a failure can be
            // rolled back and reported as false instead of propagating.
            StartTransaction();
            try
            {
                ResetParameters();
                SetInputParameter("@MemberID", SqlDbType.Int, memberId);
                SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
                SetInputParameter("@DiscountPercentage", SqlDbType.Decimal, discountPercentage);
                // The reason code is added only when supplied, so a null reasonCodeId leaves
                // @ReasonCodeId off the call entirely rather than sending a database null.
                if (reasonCodeId.HasValue)
                    SetInputParameter("@ReasonCodeId", SqlDbType.Int, reasonCodeId);
                ExecuteNonQuery("GCUSP_UpdateSalesInvoiceDiscounts");

                CommitSqlTransaction();
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in InsertSalesInvoiceDiscounts", ex);
                result = false;
                RollbackSqlTransaction();
            }
            return result;
        }

        /// <summary>
        /// This method is for updating amount for discount child and main entries in sales invoice
        /// </summary>
        /// <param name="salesInvoiceId">salesInvoiceId</param>
        /// <param name="amount">amount</param>
        public bool UpdateDiscountAmounts(int salesInvoiceId, decimal amount)
        {
            bool result = true;

            // Same transaction pattern as InsertSalesInvoiceDiscounts: commit after the procedure,
            // or log, roll back and return false on any exception.
            StartTransaction();
            try
            {
                ResetParameters();
                SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
                SetInputParameter("@Amount", SqlDbType.Decimal, amount);
                ExecuteNonQuery("GCUSP_UpdateSalesInvoiceAmount");

                CommitSqlTransaction();
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in UpdateDiscountAmounts", ex);
                result = false;
                RollbackSqlTransaction();
            }
            return result;
        }

        /// <summary>
        /// This method is for updating main product sales invoice amount.
        /// </summary>
        /// <param name="salesInvoiceId">sales invoice id of the product sale</param>
        /// <param name="amount">amount updated for the product sale</param>
        /// <param name="total">total field in the sales invoice, total of amount and discount amount for the product</param>
        /// <returns></returns>
        public bool UpdateProductAmount(int salesInvoiceId, decimal amount, decimal total)
        {
            // Unlike the discount updates, this call starts no transaction of its own and returns
            // true once ExecuteNonQuery returns.
            ResetParameters();
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@UpdatedAmount", SqlDbType.Decimal, amount);
            SetInputParameter("@UpdatedTotal", SqlDbType.Decimal, total);
            ExecuteNonQuery("GCUSP_UpdateProductAmount");

            return true;
        }

        /// <summary>
        /// Function that returns the list of product Members for a Sales Invoice Id.
        /// </summary>
        /// <param name="salesInvoiceId">sales invoice Id</param>
        /// <returns>List of product members for a sales invoice id</returns>
        public List<ProductMembers> GetProductMembersForSalesInvoiceId(int salesInvoiceId)
        {
            ResetParameters();
            SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);
            // The rows are turned into ProductMembers objects by ProductMembersMap.Map;
            // UpdateProductQuantity relies on this list to count and pick rows to add or remove.
            var invoiceProductsDataTable = ExecuteDataTable("GCUSP_GetProductMembersForSalesInvoiceId", CommandType.StoredProcedure);
            return ProductMembersMap.Map(invoiceProductsDataTable);
        }

        /// <summary>
        /// This method is for updating the quantity and discount of a Product Sale.
        /// </summary>
        /// <param name="salesInvoiceId">sales invoice id of the product sale</param>
        /// <param name="total">updated total of the product sale</param>
        /// <param name="discountItemQuantity">discount item quantity</param>
        /// <param name="discountItemPrice">discount item price</param>
        /// <param name="discountAmount">discount amount</param>
        /// <param name="discountId">discount id</param>
        /// <param name="isFixDiscount">whether the discount is fixed</param>
        /// <returns></returns>
        public bool UpdateProductQuantityForDiscount(int salesInvoiceId, decimal total, int discountItemQuantity, decimal discountItemPrice, decimal discountAmount, int discountId, bool isFixDiscount)
        {
            // Seven parameters go to the procedure in one call; isFixDiscount is sent as the Bit
            // @FixDiscount, and the method returns true once the call returns.
            ResetParameters();
            SetInputParameter("@SalesInvoiceID", SqlDbType.Int, salesInvoiceId);
            SetInputParameter("@UpdatedTotal", SqlDbType.Decimal, total);
            SetInputParameter("@DiscountItemQuantity", SqlDbType.Int, discountItemQuantity);
            SetInputParameter("@DiscountItemPrice", SqlDbType.Decimal, discountItemPrice);
            SetInputParameter("@DiscountAmount", SqlDbType.Decimal, discountAmount);
            SetInputParameter("@DiscountId", SqlDbType.Int, discountId);
            SetInputParameter("@FixDiscount", SqlDbType.Bit, isFixDiscount);
            ExecuteNonQuery("GCUSP_UpdateProductQuantityForDiscount");

            return true;
        }

        /// <summary>
        /// Adds the member's unpaid sales to the basket
        /// </summary>
        /// <param name="memberid">memberid</param>        
        /// <param name="pcId">PC Id</param>        
        /// <returns>Number of sales added</returns>
        public int AddUnpaidSalesToBasket(int memberid, int pcId)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberid);
            SetInputParameter("@PCId", SqlDbType.Int, pcId);
            // @Count is declared as an output parameter with size 10; its value is only available
            // after the procedure has run, so it is read after ExecuteNonQuery.
            SqlParameter outputParam = SetOutputParameter("@Count", SqlDbType.Int, 10);
            ExecuteNonQuery("GCUSP_InsertUnpaidSalesToBasket");
            // The output value is converted to int and returned as the number of unpaid sales that
            // the procedure added to the basket.
            int result = Convert.ToInt32(outputParam.Value);
            return result;
        }

        /// <summary>
        /// Gets List of Bookings for syndication
        /// </summary>
        /// <param name="memberid">MemberId</param>
        /// <param name="siteID">SiteId</param>
        /// <param name="activityTypeGroup">activity Type Group</param>
        /// <param name="bookingSheetId">booking sheetid</param>
        /// <param name="activityDescription">activityDescription</param>
        /// <param name="isInfringed">isInfringed</param>   
        /// <param name="endDateTime">endDateTime</param>
        /// <param name="activityId">activityId</param>
        /// <returns>Booking sheet slots</returns>        
        public List<BookingSheetSlot> GetClassBookAndPay(int memberid, string siteID, string activityTypeGroup, string bookingSheetId, string activityDescription, DateTime? dateTime, string priceLevelId, int advBookingPeriod, bool isInfringed = true, DateTime? endDateTime = null, string activityId = null)
        {
            // slots holds every row from the first query; slotsBooking collects the slots that
            // will be returned.
            List<BookingSheetSlot> slotsBooking = new List<BookingSheetSlot>();
            List<BookingSheetSlot> slots = new List<BookingSheetSlot>();

            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberid);
            SetInputParameter("@SiteID", SqlDbType.VarChar, siteID);

            // Each optional filter is added only when it has a value, so empty strings and null
            // dates leave the parameter off and do not filter.
            if (!String.IsNullOrEmpty(activityTypeGroup))
                SetInputParameter("@ActivityTypeGroupId", SqlDbType.NVarChar, activityTypeGroup);

            if (!String.IsNullOrEmpty(bookingSheetId))
                SetInputParameter("@ResourceProductGroupId", SqlDbType.NVarChar, bookingSheetId);

            if (!String.IsNullOrEmpty(activityDescription))
                SetInputParameter("@ActivityDescription", SqlDbType.NVarChar, activityDescription);

            if (dateTime.HasValue)
            {
                SetInputParameter("@DateTime", SqlDbType.DateTime, dateTime);
            }

            // The price level is sent only when isInfringed is true. When it is false, the first
            // query runs without one and price levels are applied per slot further down.
            if (!String.IsNullOrEmpty(priceLevelId) && isInfringed)
                SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, priceLevelId);

            SetInputParameter("@ActivityTimeSpanDays", SqlDbType.Int, advBookingPeriod);
            if (endDateTime.HasValue)
                SetInputParameter("@EndDateTime", SqlDbType.DateTime, endDateTime.Value);
            if (!String.IsNullOrEmpty(activityId))
            {
                SetInputParameter("@ActivityId", SqlDbType.NVarChar, activityId);
            }

            // Each row becomes a slot through ReadDataReader, which sets its initial Available,
            // Booked or Unavailable status.
            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_GetClassBookAndPay"))
            {
                while (dr.Read())
                {
                    slots.Add(ReadDataReader(dr));
                }
                dr.Close();
            }

            // Member-specific filtering happens only when isInfringed is false; otherwise every
            // slot from the first query is returned.
            if (!isInfringed)
            {
                ResetParameters();
                SetInputParameter("@MemberID", SqlDbType.Int, memberid);
                DataTable dtPLOClasses = ExecuteDataTable("GCUSP_GetMemberPLOClasses", CommandType.StoredProcedure);
                List<PLOClass> ploClasses = null;
                if (dtPLOClasses != null && dtPLOClasses.Rows.Count > 0)
                {
                    ploClasses = GetPLOClassObjects(dtPLOClasses);
                }

                ISubscriptionData subsData = GetSubscriptionData();
                // All of the member's subscriptions are used here; the date check against each
                // slot's start happens later, per slot.
                var memberSubscriptions = subsData.GetMemberSubscriptions(memberid);
                List<string> memberSubIds = new List<string>();
                if (memberSubscriptions != null && memberSubscriptions.Count > 0)
                {
                    memberSubIds = (from e in memberSubscriptions select e.SubTypeId).ToList();
                }
                if (memberSubIds != null && memberSubIds.Count > 0)
                {
                    // Keeps only the classes whose subscription type the member holds, so
                    // ploClasses can become empty here and the else branch then returns every
                    // slot.
                    if (ploClasses != null)
                        ploClasses = ploClasses.Where(e => memberSubIds.Contains(e.SubsTypeID)).ToList();
                    if (ploClasses != null && ploClasses.Count > 0)
                    {
                        List<string> ploClassIds = (from e in ploClasses select e.ID).ToList();
                        // Example: class IDs {A} and slots A at 09:00 and B at 10:00. B goes
                        // straight into the result, and slots keeps only A for the re-query below.
                        var nonPloSlots = slots.Where(e => !ploClassIds.Contains(e.ID)).ToList();
                        slotsBooking.AddRange(nonPloSlots);
                        slots.RemoveAll(e => !ploClassIds.Contains(e.ID));
                        foreach (BookingSheetSlot slot in slots)
                        {
                            // Defaults to the caller's price level and switches to the class price
                            // level only when the member has a subscription of that type valid on
                            // the slot's date.
                            string priceLevelIdToPass = priceLevelId;
                            if (ploClasses != null && ploClasses.Any(e => e.ID == slot.ID))
                            {
                                PLOClass ploClass = ploClasses.First(e => e.ID == slot.ID);
                                List<SubscriptionType> types = subsData.GetValidMemberSubscriptionByDate(memberid, slot.StartTime.Date).ToList();
                                if (types != null && types.Any(e => e.SubTypeId == ploClass.SubsTypeID))
                                {
                                    priceLevelIdToPass = ploClass.PriceLevelID;
                                }
                            }
                            // The procedure is run again for this one activity and chosen price
                            // level, using the same optional filters as the first query.
                            ResetParameters();
                            SetInputParameter("@MemberID", SqlDbType.Int, memberid);
                            SetInputParameter("@SiteID", SqlDbType.VarChar, siteID);

                            if (!String.IsNullOrEmpty(activityTypeGroup))
                                SetInputParameter("@ActivityTypeGroupId", SqlDbType.NVarChar, activityTypeGroup);

                            if (!String.IsNullOrEmpty(bookingSheetId))
                                SetInputParameter("@ResourceProductGroupId", SqlDbType.NVarChar, bookingSheetId);

                            if (!String.IsNullOrEmpty(activityDescription))
                                SetInputParameter("@ActivityDescription", SqlDbType.NVarChar, activityDescription);

                            if (dateTime.HasValue)
                            {
                                SetInputParameter("@DateTime", SqlDbType.DateTime, dateTime);
                            }

                            if (!String.IsNullOrEmpty(priceLevelIdToPass))
                                SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, priceLevelIdToPass);

                            SetInputParameter("@ActivityTimeSpanDays", SqlDbType.Int, advBookingPeriod);
                            SetInputParameter("@ActivityId", SqlDbType.NVarChar, slot.ID);
                            if (endDateTime.HasValue)
                                SetInputParameter("@EndDateTime", SqlDbType.DateTime, endDateTime.Value);
                            dtPLOClasses = ExecuteDataTable("GCUSP_GetClassBookAndPay", CommandType.StoredProcedure);
                            if (dtPLOClasses != null && dtPLOClasses.Rows.Count > 0)
                            {
                                for (int i = 0; i < dtPLOClasses.Rows.Count; i++)
                                {
                                    // The slot is added for each returned row whose StartDateTime
                                    // equals its start time; a slot whose start is not among the
                                    // returned rows is left out of the result.
                                    if (Convert.ToDateTime(dtPLOClasses.Rows[i]["StartDateTime"]) == slot.StartTime)
                                    {
                                        slotsBooking.Add(slot);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No class matched the member's subscription types, so all slots from the
                        // first query are returned.
                        slotsBooking = slots;
                    }
                }
                else
                {
                    slotsBooking = slots;
                }
            }
            else
            {
                slotsBooking = slots;
            }

            // One member object is built for all slots, with connection details only when
            // _serverName is set.
            Buisness.Member member = _serverName == null ? new Buisness.Member(memberid) : new Buisness.Member(memberid, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);

            foreach (var slot in slotsBooking)
            {
                // Activity details are loaded and their products populated for every slot,
                // including repeated slots of the same activity.
                var activityDetails = this.GetActivityDetailsData(slot.ID);
                activityDetails.PopulateProducts();

                // Only slots still marked Available are re-checked; Booked and Unavailable slots
                // keep the status ReadDataReader gave them.
                if (slot.SlotStatus == BookingSheetSlot.SlotStatuses.Available)
                {
                    var requiredProduct = slot.GetBookingProducts(activityDetails.ID, slot.StartTime);
                    // A slot with no bookable products becomes Unavailable with the detailed
                    // status PurchaseNotAllowed; otherwise quantities and class status come from
                    // the slot's own methods.
                    if (requiredProduct == null || requiredProduct.Count == 0)
                    {
                        slot.SlotStatus = BookingSheetSlot.SlotStatuses.Unavailable;
                        slot.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
                    }
                    else
                    {
                        var productDetails = slot.GetSlotsProductsDetails(activityDetails, slot.StartTime, requiredProduct, member, isInfringed, false, null);
                        slot.SetProductQuantityAsPerActivity(activityDetails.ProductsList, productDetails);
                        slot.SetClassStatus(activityDetails, member, false, productDetails, false);
                    }
                }
            }
            return slotsBooking;
        }

        /// <summary>
        /// Gets List of Bookings for syndication
        /// </summary>
        /// <param name="memberid">MemberId</param>
        /// <param name="siteID">SiteId</param>
        /// <param name="activityTypeGroup">activity Type Group</param>
        /// <param name="bookingSheetId">booking sheetid</param>
        /// <param name="activityDescription">activityDescription</param>
        /// <param name="isInfringed">isInfringed</param>   
        /// <param name="endDateTime">endDateTime</param>
        /// <param name="activityId">activityId</param> 
        /// <param name="isAnonymousMode">isAnonymousMode</param>
        /// <returns>List of booking sheet slots</returns> 
        [Obsolete("Use List<BookingSheetSlot> GetClassBookAndPayQuick(ClassBookAndPayRequest request). If calling from another product make sure calling the Business layer first")]
        public List<BookingSheetSlot> GetClassBookAndPayQuick(int memberid, string siteID, string activityTypeGroup, string bookingSheetId, string activityDescription, DateTime? dateTime, string priceLevelId, int advBookingPeriod, bool isInfringed = true, DateTime? endDateTime = null, string activityId = null, bool isAnonymousMode = false)
        {
            // The positional arguments are packed into a request for the internal overload;
            // ReturnPartyBookings is not set here.
            ClassBookAndPayRequest request = new ClassBookAndPayRequest
            {
                Memberid = memberid,
                SiteID = siteID,
                ActivityTypeGroup = activityTypeGroup,
                BookingSheetId = bookingSheetId,
                ActivityDescription = activityDescription,
                DateTime = dateTime,
                PriceLevelId = priceLevelId,
                AdvancedBookingPeriod = advBookingPeriod,
                IsInfringed = isInfringed,
                EndDateTime = endDateTime,
                ActivityId = activityId,
                IsAnonymousMode = isAnonymousMode,
            };
            return this.GetClassBookAndPayQuick(request);
        }

        /// <summary>
        /// Gets List of Bookings for syndication
        /// </summary>
        /// <param name="request">Request.</param>
        /// <returns>list of booking sheet slots.</returns>
        internal List<BookingSheetSlot> GetClassBookAndPayQuick(ClassBookAndPayRequest request)
        {
            // The request is unpacked into locals so the body reads like the older positional
            // version.
            int memberid = request.Memberid;
            string siteID = request.SiteID;
            string activityTypeGroup = request.ActivityTypeGroup;
            string bookingSheetId = request.BookingSheetId;
            string activityDescription = request.ActivityDescription;
            DateTime? dateTime = request.DateTime;
            string priceLevelId = request.PriceLevelId;
            int advBookingPeriod = request.AdvancedBookingPeriod;
            bool isInfringed = request.IsInfringed;
            DateTime? endDateTime = request.EndDateTime;
            string activityId = request.ActivityId;
            bool isAnonymousMode = request.IsAnonymousMode;

            List<BookingSheetSlot> slotsBooking = new List<BookingSheetSlot>();
            List<BookingSheetSlot> slots = new List<BookingSheetSlot>();

            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberid);
            SetInputParameter("@SiteID", SqlDbType.VarChar, siteID);

            if (!String.IsNullOrEmpty(activityTypeGroup))
                SetInputParameter("@ActivityTypeGroupId", SqlDbType.NVarChar, activityTypeGroup);

            if (!String.IsNullOrEmpty(bookingSheetId))
                SetInputParameter("@ResourceProductGroupId", SqlDbType.NVarChar, bookingSheetId);

            if (!String.IsNullOrEmpty(activityDescription))
                SetInputParameter("@ActivityDescription", SqlDbType.NVarChar, activityDescription);

            if (dateTime.HasValue)
            {
                SetInputParameter("@DateTime", SqlDbType.DateTime, dateTime);
            }

            // A member ID of 0 is handled like the infringed case here. Example: isInfringed
            // false, member 42, price level given: no price level is sent and
            // @DisregardActivityRestrictions is true, and restrictions are applied in code further
            // down.
            if (!String.IsNullOrEmpty(priceLevelId) && (isInfringed || memberid == 0))
            {
                SetInputParameter("@PriceLevelId", SqlDbType.NVarChar, priceLevelId);
                SetInputParameter("@DisregardActivityRestrictions", SqlDbType.Bit, false);
            }
            else
            {// doesn't need for activity restrictions. So pinned it as 1.
                SetInputParameter("@DisregardActivityRestrictions", SqlDbType.Bit, true);
            }

            SetInputParameter("@ActivityTimeSpanDays", SqlDbType.Int, advBookingPeriod);
            if (endDateTime.HasValue)
                SetInputParameter("@EndDateTime", SqlDbType.DateTime, endDateTime.Value);
            if (!String.IsNullOrEmpty(activityId))
            {
                SetInputParameter("@ActivityId", SqlDbType.NVarChar, activityId);
            }

            // The ReturnPartyBookings bit is sent only when requested; otherwise the parameter is
            // left off.
            if (request.ReturnPartyBookings)
            {
                SetInputParameter("@ReturnPartyBookings", SqlDbType.Bit, 1);
            }

            using (SqlDataReader dr = ExecuteStoredProc("GCUSP_GetClassBookAndPayQuick"))
            {
                while (dr.Read())
                {
                    slots.Add(ReadDataReader(dr));
                }
                dr.Close();
            }

            // Forward booking limits are applied only for a non-zero member with isInfringed
            // false; in every other case all queried slots are returned.
            if (!isInfringed && memberid != 0)
            {
                // Restrictions are looked up once per distinct activity rather than once per slot.
                List<string> distinctActivityIds = slots.Select(e => e.ID).Distinct().ToList();

                ResetParameters();
                SetInputParameter("@MemberID", SqlDbType.Int, memberid);

                DataTable dtPLOClasses = ExecuteDataTable("GCUSP_GetMemberPLOClasses", CommandType.StoredProcedure);
                List<PLOClass> ploClasses = null;
                if (dtPLOClasses != null && dtPLOClasses.Rows.Count > 0)
                {
                    ploClasses = GetPLOClassObjects(dtPLOClasses);
                }

                ISubscriptionData subsData = GetSubscriptionData();

                // Only subscriptions valid today count here, unlike GetClassBookAndPay, which
                // takes all subscriptions and checks validity against each slot's date.
                var memberSubscriptions = subsData.GetValidMemberSubscriptionByDate(memberid, DateTime.Today).ToList();
                List<string> memberSubIds = new List<string>();
                if (memberSubscriptions != null && memberSubscriptions.Count > 0)
                {
                    memberSubIds = (from e in memberSubscriptions select e.SubTypeId).ToList();
                }

                // Handle get activity ids for product data service, options activity data service to handle restriction.
                SlotHelper slotHelper;
                // This branch tests _dbName for null or empty rather than _serverName; in that
                // case the helper gets parameterless data objects.
                if (string.IsNullOrEmpty(_dbName))
                {
                    slotHelper = new SlotHelper(new Products(), new Activities(), new Subscriptions(), new Members());
                }
                else
                {
                    slotHelper = new SlotHelper(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }

                foreach (var classId in distinctActivityIds)
                {
                    List<ActivityRestriction> restrictions = slotHelper.GetActivityRestrictions(classId);
                    // An activity with no restriction that has a positive forward booking period
                    // keeps all its slots.
                    if (restrictions == null || !restrictions.Any(e => e.ForwardBookingPeriod > 0))
                    {
                        slotsBooking.AddRange((from e in slots where e.ID == classId select e).ToList());
                        // Removing an activity's slots after handling it shrinks slots as the loop
                        // goes, so the slots list ends up with only those that were excluded.
                        slots.RemoveAll(e => e.ID == classId);
                    }
                    else
                    {
                        int restrictionDays = GetRestrictionDays(classId, restrictions, ploClasses, memberSubIds, priceLevelId);
                        // A result of 0 means no price level matched a restriction, and all slots
                        // of the activity are kept.
                        if (restrictionDays == 0)
                        {
                            slotsBooking.AddRange((from e in slots where e.ID == classId select e).ToList());
                            slots.RemoveAll(e => e.ID == classId);
                        }
                        else
                        {
                            // Today.AddDays gives midnight of the last allowed day. Example:
                            // restrictionDays 7 keeps slots up to midnight of the seventh day
                            // ahead, so a slot at 09:00 on that seventh day is left out.
                            DateTime calculatedEndDate = DateTime.Today.AddDays(restrictionDays);
                            slotsBooking.AddRange((from e in slots where e.ID == classId && e.StartTime <= calculatedEndDate select e).ToList());
                            slots.RemoveAll(e => e.ID == classId);
                        }
                    }
                }
            }
            else
            {
                slotsBooking = slots;
            }

            Buisness.Member member;

            if (_serverName == null)
            {
                member = new Buisness.Member(memberid);
            }
            else
            {
                member = new Buisness.Member(memberid, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }

            // Per-call cache of activity details keyed by slot ID, so each activity loads products
            // and details once however many slots it has.
            var activityDetailsList = new List<IActivityDetails>();

            foreach (var slot in slotsBooking)
            {
                var activityDetails = activityDetailsList.FirstOrDefault(e => e.ID == slot.ID);
                if (activityDetails == null)
                {
                    activityDetails = this.GetActivityDetailsData(slot.ID);
                    activityDetails.PopulateProducts();
                    activityDetails.PopulateActivityDetails();
                    activityDetailsList.Add(activityDetails);
                }

                if (slot.SlotStatus == BookingSheetSlot.SlotStatuses.Available)
                {
                    // Required products are worked out from the activity's own product details and
                    // restrictions for this slot's start time.
                    var requiredProduct = slot.GetBookingProducts(activityDetails.ID, slot.StartTime, activityDetails.ProductsList.Select(x => x.Details).ToList(), activityDetails.ProductsList.Select(x => x.Restrictions).ToList());

                    List<Product> list = new List<Product>();

                    // Each required product with a match in the activity's list (ProductID
                    // compared ignoring case) is replaced by a new Product built from that entry's
                    // details and restrictions with the argument 1; unmatched products are kept as
                    // they are.
                    foreach (var requiredP in requiredProduct)
                    {
                        var p = activityDetails.ProductsList.Where(e => e.ProductID.ToLower() == requiredP.ProductID.ToLower()).FirstOrDefault();

                        if (p != null && !string.IsNullOrEmpty(p.ProductID))
                        {
                            list.Add(new Product(p.Details, 1, p.Restrictions));
                        }
                        else
                        {
                            list.Add(requiredP);
                        }
                    }

                    // The request's price level is written onto the shared member object before
                    // each slot is priced, so it overrides the member's own level for every slot.
                    member.PriceLevelId = priceLevelId;
                    var productDetails = slot.GetSlotsProductsDetails(activityDetails, slot.StartTime, list, member, isInfringed, false, null);

                    if (list == null || list.Count == 0)
                    {
                        slot.SlotStatus = BookingSheetSlot.SlotStatuses.Unavailable;
                        slot.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
                    }
                    else
                    {
                        slot.SetProductQuantityAsPerActivity(activityDetails.ProductsList, productDetails);
                        // Fewer returned product details than products requested marks the slot
                        // Unavailable with PurchaseNotAllowed instead of setting its class status.
                        if (productDetails.Count() < list.Count)
                        {
                            slot.SlotStatus = BookingSheetSlot.SlotStatuses.Unavailable;
                            slot.SlotDetailedStatus = SlotDetailedStatus.PurchaseNotAllowed;
                        }
                        else
                        {
                            slot.SetClassStatus(activityDetails, member, false, productDetails, isAnonymousMode);
                        }
                    }

                    if (slot.SlotStatus == BookingSheetSlot.SlotStatuses.Available)
                    {
                        bool isPartyBooking = false;
                        // Party status is read only from the concrete ActivityDetails type; other
                        // IActivityDetails implementations count as non-party.
                        if (activityDetails is ActivityDetails)
                        {
                            isPartyBooking = ((ActivityDetails)activityDetails).PartyInd;
                        }

                        // The price is rebuilt from zero by summing allowed product prices.
                        // Example, non-party: details 10 (allowed) then 5 (not allowed) give 10
                        // after the first, then Unavailable and 0 after the second.
                        slot.Price = decimal.Zero;
                        foreach (var pDetails in productDetails)
                        {
                            if (pDetails.PurchaseAllowed || isPartyBooking)
                            {
                                slot.Price += Convert.ToDecimal(pDetails.Price);
                            }
                            else
                            {
                                slot.SlotStatus = BookingSheetSlot.SlotStatuses.Unavailable;
                                slot.Price = decimal.Zero;
                            }

                            string memberPriceLevel = member.PriceLevelId;
                            // For party bookings, a product at the member's own price level that
                            // cannot be purchased clears IsMemberPriceLevelPurchaseAllowed, while
                            // the party slot itself still gets that product's price.
                            if((!pDetails.PurchaseAllowed && memberPriceLevel == pDetails.PricelevelID) && isPartyBooking)
                            {
                                slot.IsMemberPriceLevelPurchaseAllowed = false;
                            }
                        }

                        // In anonymous mode the slot also gets a price range: the product IDs are
                        // joined as "P1, P2" and sent to the price range procedure.
                        if ((productDetails != null && productDetails.Count() > 0) && isAnonymousMode)
                        {
                            slot.MinimumPrice = 0;
                            slot.MaximumPrice = 0;

                            string productIdList = string.Join(", ", productDetails.Select(i => i.ProductID).ToArray());
                            ResetParameters();
                            SetInputParameter("@ProductIdList", SqlDbType.NVarChar, productIdList);
                            DataTable productPriceRange = ExecuteDataTable("GCUSP_GetProductsPriceRange", CommandType.StoredProcedure);

                            if (productPriceRange != null && productPriceRange.Rows != null && productPriceRange.Rows.Count > 0)
                            {
                                // Each row overwrites both values, so with several rows the last
                                // row decides; a null MinPrice or MaxPrice becomes 0.
                                foreach (DataRow dataRow in productPriceRange.Rows)
                                {
                                    slot.MinimumPrice = (!dataRow.IsNull("MinPrice") && dataRow["MinPrice"] != DBNull.Value) ? Convert.ToDecimal(dataRow["MinPrice"]) : 0;
                                    slot.MaximumPrice = (!dataRow.IsNull("MaxPrice") && dataRow["MaxPrice"] != DBNull.Value) ? Convert.ToDecimal(dataRow["MaxPrice"]) : 0;
                                }
                            }
                        }
                    }
                }
            }
            // The result is ordered by start time; OrderBy is stable, so slots with equal start
            // times keep their relative order.
            var recordsToReturn = slotsBooking.OrderBy(p => p.StartTime).ToList();

            return recordsToReturn;
        }

        /// <summary>
        /// Appends each product of the activity whose ProductID is not already in the cache; the ID
        /// comparison here is case-sensitive, and the passed list is changed in place.
        /// </summary>
        private void AddRangeInProductDetailsCache(IActivityDetails activityDetails, List<Product> productDetailsCache)
        {
            foreach (Product productDetail in activityDetails.ProductsList)
            {
                Product p = productDetailsCache.Where(e => e.ProductID == productDetail.ProductID).FirstOrDefault();
                if (p == null || string.IsNullOrEmpty(p.ProductID))
                {
                    productDetailsCache.Add(productDetail);
                }
            }
        }

        /// <summary>
        /// This method is used to get forward booking period while adding bookings to basket.
        /// </summary>
        /// <param name="classId">Class Id</param>
        /// <param name="restrictions">Restrictions</param>
        /// <param name="ploClasses">Member PLO classes</param>
        /// <param name="memberSubIds">Member Sub Ids</param>
        /// <param name="priceLevelId">Price Level Id of the member/price level of buy for</param>
        /// <returns></returns>
        private int GetRestrictionDays(string classId, List<ActivityRestriction> restrictions, List<PLOClass> ploClasses, List<string> memberSubIds, string priceLevelId)
        {
            // Starts from the forward booking period of the first restriction matching the
            // caller's price level, or 0 when none matches.
            string calculatedPriceLevel = priceLevelId;
            int restrictionDays = 0;
            ActivityRestriction price = restrictions.FirstOrDefault(e => e.PriceLevelID == calculatedPriceLevel);
            if (price != null)
            {
                restrictionDays = price.ForwardBookingPeriod;
            }
            IEnumerable<PLOClass> ploClassesEnum;
            if (ploClasses != null)
            {
                // Considers only this activity's classes; for each whose subscription type the
                // member holds, the restriction at that class's price level is used if it is
                // longer. Example: base 7 days and class level 14 gives 14, while class level 3
                // stays 7.
                ploClassesEnum = ploClasses.Where(e => e.ID == classId);
                if (ploClassesEnum != null && ploClassesEnum.Count() > 0)
                {
                    foreach (var ploClass in ploClassesEnum)
                    {
                        // memberSubIds is never null here, because the caller always passes at
                        // least an empty list.
                        if (memberSubIds.Contains(ploClass.SubsTypeID))
                        {
                            calculatedPriceLevel = ploClass.PriceLevelID;
                            price = restrictions.FirstOrDefault(e => e.PriceLevelID == calculatedPriceLevel);
                            if (price != null && price.ForwardBookingPeriod > restrictionDays)
                            {
                                restrictionDays = price.ForwardBookingPeriod;
                            }
                        }
                    }
                }
            }
            // Returns 0 when neither the caller's price level nor any qualifying class price level
            // has a restriction; the caller then keeps every slot of the activity.
            return restrictionDays;
        }

        /// <summary>
        /// This method is used to Get PLO Classes
        /// </summary>
        /// <param name="memberId">MemberId</param>        
        public List<PLOClass> GetPLOClasses(int memberId)
        {
            // Delegates with a null activity ID, so the procedure receives @ActivityId set to null
            // rather than omitted.
            return this.GetPLOClasses(memberId, null);
        }

        public List<PLOClass> GetPLOClasses(int memberId, string activityId)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            // The activity ID is sent with size 15 through the SetInputParameter overload that
            // takes a length.
            SetInputParameter("@ActivityId", SqlDbType.NVarChar, 15, activityId);

            DataTable dt = ExecuteDataTable("GCUSP_GetMemberPLOClasses", CommandType.StoredProcedure);
            List<PLOClass> result = new List<PLOClass>();
            // Returns an empty list when there are no rows, whereas the slot methods keep
            // ploClasses null in that case.
            if (dt != null && dt.Rows.Count > 0)
            {
                result = GetPLOClassObjects(dt);
            }
            return result;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Read Data from DataReader
        /// </summary>
        /// <param name="dr">SqlDataReader</param>        
        private BookingSheetSlot ReadDataReader(SqlDataReader dr)
        {
            // Every slot receives this object's connection settings, which are all null when one
            // of the first two constructors was used.
            BookingSheetSlot slot = new BookingSheetSlot(false, _dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            slot.BookeesCount = Convert.ToInt32(dr["Bookees"]);
            slot.Duration = Convert.ToInt32(dr["Duration"]);
            slot.MaxBookees = Convert.ToInt32(dr["MaxBookees"]);
            // A member's own booking is Booked; otherwise a slot with room is Available. Example:
            // Bookees 12 and MaxBookees 12 gives Unavailable, then FullyBooked below.
            slot.SlotStatus = Convert.ToBoolean(dr["IsMyBooking"]) ? BookingSheetSlot.SlotStatuses.Booked : (slot.BookeesCount < slot.MaxBookees) ? BookingSheetSlot.SlotStatuses.Available : BookingSheetSlot.SlotStatuses.Unavailable;
            if (slot.SlotStatus == BookingSheetSlot.SlotStatuses.Unavailable)
            {
                slot.SlotDetailedStatus = SlotDetailedStatus.FullyBooked;
            }
            slot.EndTime = Convert.ToDateTime(dr["EndDateTime"]);
            slot.StartTime = Convert.ToDateTime(dr["StartDateTime"]);
            slot.OnWaitingList = Convert.ToBoolean(dr["WaitingListInd"]);
            slot.IsMyBooking = Convert.ToBoolean(dr["IsMyBooking"]);
            slot.ID = Convert.ToString(dr["ActivityID"]);
            slot.Description = Convert.ToString(dr["Description"]);
            // Locations is split on commas; a database null converts to an empty string, which
            // yields an array holding one empty string.
            slot.Locations = Convert.ToString(dr["Locations"]).Split(',');
            slot.WaitingListCount = dr["WaitingListCount"] != null
                ? Convert.ToInt32(dr["WaitingListCount"])
                : 0;
            slot.IsMemberOnWaitingList = Convert.ToBoolean(dr["IsMemberOnWaitingList"]);
            // The back colour is set only for non-null values and is converted from its int form
            // by ColorHelper; otherwise it keeps the slot's default.
            if (dr["BackColor"] != DBNull.Value)
            {
                slot.BackColor = ColorHelper.ColorHexConverter(Convert.ToInt32(dr["BackColor"]));
            }
            // Location descriptions are split the same way as Locations, so both arrays follow the
            // comma order of their columns.
            slot.LocationsDescription = Convert.ToString(dr["LocationsDescription"]).Split(',');
            return slot;
        }

        /// <summary>
        /// This method is used to creating PLO class list from the data table passed.
        /// </summary>
        /// <param name="dt">System.Data.DataTable</param>        
        private List<PLOClass> GetPLOClassObjects(DataTable dt)
        {
            // One PLOClass per row. The string columns go through ToString, so database nulls
            // become empty strings, while ForwardBookingPeriod is converted with Convert.ToInt32.
            List<PLOClass> lstPLOClass = new List<PLOClass>();
            foreach (DataRow dRow in dt.Rows)
            {
                PLOClass plo = new PLOClass();
                plo.ID = dRow["ID"].ToString();
                plo.PriceLevelID = dRow["PriceLevelID"].ToString();
                plo.ProductID = dRow["ProductID"].ToString();
                plo.SubsTypeID = dRow["SubsTypeID"].ToString();
                plo.ForwardBookingPeriod = Convert.ToInt32(dRow["ForwardBookingPeriod"]);
                lstPLOClass.Add(plo);
            }
            return lstPLOClass;
        }
        #endregion
    }
}
