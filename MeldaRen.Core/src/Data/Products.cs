/*
 * Maps product-related stored procedures onto typed objects or raw DataTables, acting as the
 * product data-access layer over the command helpers inherited from BaseDataObject. Every query
 * follows the same order: ResetParameters, then SetInputParameter for each input, then one
 * procedure run either through ExecuteStoredProc, whose SqlDataReader is mapped row by row, or
 * through an ExecuteDataTable variant whose table is returned unchanged. The ReadDataReader
 * overloads hold the shared row-to-object mapping, and the string constants name the columns those
 * mappings read, so a renamed column means changing the constant and the procedure together. Lists
 * of IDs are sent as one comma-joined string parameter rather than as separate values.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.HelperClasses;
using System.Data;
using System.Linq;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Product data access that can also be used through IProductData; apart from what
    /// BaseDataObject keeps, the class declares only constants, so each method is a self-contained
    /// bind-and-run sequence.
    /// </summary>
    public class Products : BaseDataObject, IProductData
    {
        //[COLUMN DEFINTITIONS]
        public const string AuxReceiptInd = "AuxReceiptInd";
        public const string Barcode = "Barcode";
        public const string CalendarId = "CalendarId";
        public const string DensitySlotSize = "DensitySlotSize";
        public const string DensityUsedColour = "DensityUsedColour";
        public const string DepartmentId = "DepartmentId";
        public const string DepartmentDesc = "DepartmentDesc";
        /// <summary>
        /// In this class it is read only by GetBasicProductDetails, which copies it into
        /// ProductDetails.CostCenterID after the shared mapping has run.
        /// </summary>
        public const string CostCentreID = "CostCentreID";

        public const string Description = "Description";
        public const string ID = "ID";
        public const string MicrosMapping = "MicrosMapping";
        public const string ReceiptInd = "ReceiptInd";
        public const string ReceiptInfo = "ReceiptInfo";
        public const string Reference = "Reference";
        public const string ResourceInd = "ResourceInd";

        public const string RestrictGender = "RestrictGender";
        public const string SimultaneousUseInd = "SimultaneousUseInd";
        public const string SiteGroupId = "SiteGroupId";
        public const string Ticket = "Ticket";
        public const string TypeInd = "TypeInd";
        public const string Usage = "Usage";
        public const string VIPCode = "VIPCode";
        public const string StockItemInd = "StockItemInd";
        public const string HandlerUserId = "HandlerUserId";
        public const string DuplicateReceiptInd = "DuplicateReceiptInd";
        public const string KioskComments = "KioskComments";
        public const string SecondLanguageDescription = "SecondLanguageDescription";
        public const string WebComments = "WebComments";
        public const string Wristband = "Wristband";
        public const string Price = "Price";
        public const string VariablePrice = "VariablePrice";
        public const string PurchaseAllowed = "PurchaseAllowed";
        /// <summary>
        /// Private column names read by the ProductTimeBandExceptions mapping; ProductID is also
        /// the column read by GeResourceProducts and GetProductSubsTypePriceLevelOverride.
        /// </summary>
        private const string ProductID = "ProductID";
        private const string StartDateTime = "StartDateTime";
        private const string EndDateTime = "EndDateTime";


        /// <summary>
        /// The parameterless constructor relies on BaseDataObject's own parameterless constructor;
        /// the other overloads pass database and server names, explicit credentials, or a full
        /// connection string straight to the matching base constructor.
        /// </summary>
        public Products()
        { }
        public Products(string dbName, string serverName) : base(dbName, serverName) { }

        public Products(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName) : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName) { }
        public Products(string connectionString) : base(connectionString) { }

        #region [HELPER METHODS]

        /// <summary>
        /// Returns one ProductDetails per row of GCUSP_ProductRetrievBySite, in the order the
        /// procedure returns them; an empty result gives an empty list, not null.
        /// </summary>
        public List<ProductDetails> RetriveBySite(string Site)
        {
            // ResetParameters is called first, so parameters set earlier on this instance are
            // not sent with this call.
            this.ResetParameters();
            this.SetInputParameter("@Site", System.Data.SqlDbType.NVarChar, 15, Site);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_ProductRetrievBySite");
            List<ProductDetails> rv = new List<ProductDetails>();
            while (dr.Read())
            {
                ProductDetails prod;
                // The out parameter's type selects the ProductDetails overload of ReadDataReader,
                // which builds a new object from the current row only, so each list entry is
                // independent of the others.
                ReadDataReader(dr, out prod);
                rv.Add(prod);
            }
            // Closing after the loop releases the reader before the list is returned; every row
            // has already been copied into its own ProductDetails, so nothing in the list depends
            // on the reader.
            dr.Close();
            return rv;
        }

        /// <summary>
        /// Same flow as RetriveBySite against GCUSP_ProductRetrieveWithDepDescBySite; the shared
        /// mapping fills DepartmentDesc only when the result set includes that column.
        /// </summary>
        public List<ProductDetails> RetriveWithDepartmentDescBySite(string Site)
        {
            //NB! The PARAMETER 'Site' IS THE SITEGROUP ID FOR THE SITE.

            this.ResetParameters();
            this.SetInputParameter("@Site", System.Data.SqlDbType.NVarChar, 15, Site);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_ProductRetrieveWithDepDescBySite");
            List<ProductDetails> rv = new List<ProductDetails>();
            while (dr.Read())
            {
                ProductDetails prod;
                ReadDataReader(dr, out prod);
                rv.Add(prod);
            }
            dr.Close();
            return rv;
        }

        /// <summary>
        /// Like RetriveBySite, this clears the parameter list before binding, so it does not
        /// depend on earlier calls.
        /// </summary>
        public List<ProductDetails> RetriveBySiteGroup(string SiteGroup)
        {
            this.ResetParameters();
            this.SetInputParameter("@SiteGroup", System.Data.SqlDbType.NVarChar, 15, SiteGroup);
            // Binds @SiteGroup instead of @Site and otherwise maps each row exactly as
            // RetriveBySite does.
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_ProductRetrievBySiteGroup");
            List<ProductDetails> rv = new List<ProductDetails>();
            while (dr.Read())
            {
                ProductDetails prod;
                ReadDataReader(dr, out prod);
                rv.Add(prod);
            }
            dr.Close();
            return rv;
        }

        public List<ProductDetails> RetrieveBySiteGroupIncludingParents(string siteGroupId)
        {
            this.ResetParameters();
            this.SetInputParameter("@SiteGroup", System.Data.SqlDbType.NVarChar, 15, siteGroupId);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_ProductRetrieveBySiteGroupIncludingParents");
            List<ProductDetails> rv = new List<ProductDetails>();
            while (dr.Read())
            {
                ProductDetails prod;
                ReadDataReader(dr, out prod);
                rv.Add(prod);
            }
            dr.Close();
            return rv;
        }

        /// <summary>
        /// Returns the time-band exception rows for one product between two instants, each mapped
        /// by the private ReadDataReader overload to its start, end and product ID.
        /// </summary>
        public List<ProductTimeBandExceptions> GetProductTimebandExceptions(string productID, DateTime startDateTime, DateTime endDateTime)
        {
            // ResetParameters is called first, so parameters set earlier on this instance are
            // not sent with this call.
            this.ResetParameters();
            this.SetInputParameter("@ProductID", System.Data.SqlDbType.NVarChar, 15, productID);
            // SqlDbType.DateTime covers only years 1753 to 9999, so a default DateTime, whose year
            // is 1, is out of range for these two parameters.
            this.SetInputParameter("@StartDateTime", System.Data.SqlDbType.DateTime, startDateTime);
            this.SetInputParameter("@EndDateTime", System.Data.SqlDbType.DateTime, endDateTime);

            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetProductTimebandExceptions");
            List<ProductTimeBandExceptions> rv = new List<ProductTimeBandExceptions>();
            while (dr.Read())
            {
                ProductTimeBandExceptions obj;
                ReadDataReader(dr, out obj);
                rv.Add(obj);
            }
            dr.Close();
            return rv;
        }

        /// <summary>
        /// Returns a ProductDetails for one product, with CostCenterID filled in on top of the
        /// shared column mapping.
        /// </summary>
        public ProductDetails GetBasicProductDetails(string ProductId)
        {
            // Creating rv up front means a product with no row comes back as an empty
            // ProductDetails rather than null; when a row exists, the out call below replaces it
            // with a newly built object.
            ProductDetails rv = new ProductDetails();
            this.ResetParameters();
            this.SetInputParameter("@ProductID", System.Data.SqlDbType.NVarChar, 15, ProductId);
            using (SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetBasicProductDetails"))
            {
                // Only the first row is read; any further rows are ignored.
                if (dr.Read())
                {
                    ReadDataReader(dr, out rv);
                    // This column is read without an existence check, so
                    // GCUSP_GetBasicProductDetails must return CostCentreID alongside the standard
                    // product columns or this line throws.
                    rv.CostCenterID = Convert.ToString(dr[CostCentreID]);
                }
                dr.Close();
            }
            return rv;
        }

        /// <summary>
        ///  Returns relevant details about the product with the given parameters
        /// </summary>
        /// <param name="productID">ProductId of the product to be looked at</param>        
        /// <param name="priceLevelID">Standard PriceLevelId eg. Online, RetailStandard</param>
        /// <param name="timebandID">TimebandId (unused for now)</param>
        /// <param name="memberId">MemberId of the member buying the product</param>
        /// <returns></returns>
        public DataTable GetProductDetails(string productID, string priceLevelID, string timebandID, int memberId)
        {
            // ResetParameters is called first, so parameters set earlier on this instance are
            // not sent with this call.
            this.ResetParameters();
            // The three strings are bound as NVarChar(15) and memberId as Int; timebandID is still
            // sent as given, and the resulting table is returned with whatever columns the
            // procedure produces, so callers index it by column name.
            this.SetInputParameter("@ProductID", System.Data.SqlDbType.NVarChar, 15, productID);
            this.SetInputParameter("@PriceLevelID", System.Data.SqlDbType.NVarChar, 15, priceLevelID);
            this.SetInputParameter("@TimeBandID", System.Data.SqlDbType.NVarChar, 15, timebandID);
            this.SetInputParameter("@MemberId", System.Data.SqlDbType.Int, memberId);

            // Passing CommandType.StoredProcedure makes the helper run the name as a procedure
            // rather than as SQL text.
            DataTable dt = this.ExecuteDataTable("GCUSP_ConnectGetProductDetails", System.Data.CommandType.StoredProcedure);
            return dt;
        }

        /// <summary>
        /// Looks up a product swipe by its numeric reference and returns the member, product, raise
        /// date and sales invoice of the matching row.
        /// </summary>
        public ProductSwipeDetails GetProductSwipe(long productRef)
        {
            ProductSwipeDetails swipe = null;
            this.ResetParameters();
            this.SetInputParameter("@ProductReference", System.Data.SqlDbType.Float, productRef);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetProductSwipe");
            // Each row overwrites swipe, so with several rows the last one read is returned, and
            // with none the method returns null, which callers have to handle.
            while (dr.Read())
            {
                // Convert.ToInt32 and Convert.ToDateTime throw InvalidCastException on DBNull, so
                // MemberID, RaisedDate and SalesInvoiceId must be non-null in every row read; a
                // null ProductId only becomes an empty string.
                swipe = new ProductSwipeDetails
                {
                    MemberId = System.Convert.ToInt32(dr["MemberID"]),
                    ProductId = System.Convert.ToString(dr["ProductId"]),
                    RaisedDate = System.Convert.ToDateTime(dr["RaisedDate"]),
                    SalesInvoiceId = System.Convert.ToInt32(dr["SalesInvoiceId"])
                };
            }
            dr.Close();
            return swipe;
        }

        /// <summary>
        /// Returns the product details
        /// </summary>
        /// <param name="productID">Product ID of the product</param>
        /// <param name="priceLevelID">Standard PriceLevelId eg. Online, RetailStandard</param>
        /// <param name="selectedDateTime">DateTime of the when the product reservation is made</param>
        /// <param name="siteID">the siteID</param>
        /// <returns></returns>
        public DataTable GetProductDetailsByPricelevel(string productID, string priceLevelID, DateTime selectedDateTime, string siteID)
        {
            this.ResetParameters();
            this.SetInputParameter("@ProductID", System.Data.SqlDbType.NVarChar, 15, productID);
            this.SetInputParameter("@PriceLevelID", System.Data.SqlDbType.NVarChar, 15, priceLevelID);
            this.SetInputParameter("@SelectedDateTime", System.Data.SqlDbType.DateTime, selectedDateTime);
            this.SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, siteID);

            // The table is returned as the procedure produced it; no columns are checked or
            // converted here.
            DataTable dt = this.ExecuteDataTable("GCUSP_GetProductDetailsByPriceLevel", System.Data.CommandType.StoredProcedure);
            return dt;
        }

        /// <summary>
        /// Returns the product details
        /// </summary>
        /// <param name="productIDs">Product IDs of the products</param>
        /// <param name="priceLevelID">Standard PriceLevelId eg. Online, RetailStandard</param>
        /// <param name="selectedDateTime">DateTime of the when the product reservation is made</param>
        /// <param name="siteID">the siteID</param>
        /// <returns>Table containing Product id and site specific product price</returns>
        public DataTable GetMultipleProductsPriceDetail(int memberID, List<string> productIDs, string priceLevelID, DateTime selectedDateTime, string siteID)
        {
            this.ResetParameters();
            // The IDs are joined into one comma-separated string, for example ["P1","P2","P3"]
            // becomes "P1,P2,P3", and sent as NVarChar(4000); an empty list sends "" and a null
            // list throws NullReferenceException before the procedure runs.
            this.SetInputParameter("@ProductIds", System.Data.SqlDbType.NVarChar, 4000, string.Join(",", productIDs.ToArray()));
            this.SetInputParameter("@SiteId", System.Data.SqlDbType.NVarChar, 15, siteID);
            this.SetInputParameter("@SelectedDateTime", System.Data.SqlDbType.DateTime, selectedDateTime);
            this.SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberID);
            this.SetInputParameter("@PriceLevelID", System.Data.SqlDbType.NVarChar, 15, priceLevelID);


            // Uses ExecuteDataTableWithErrorDetails, which takes only the procedure name, where
            // most methods here call ExecuteDataTable with CommandType.StoredProcedure.
            DataTable dt = this.ExecuteDataTableWithErrorDetails("GCUSP_GetMultipleProductsPriceDetail");
            return dt;
        }
        
        /// <summary>
        /// Returns the product details for given list of products
        /// </summary>
        /// <param name="productIDs">Product IDs of the products to return</param>
        /// <returns>Table containing Product details</returns>
        public DataTable GetMultipleProductsDetail(List<string> productIDs)
        {
            this.ResetParameters();
            // Same comma-join as GetMultipleProductsPriceDetail, with no other parameters bound.
            this.SetInputParameter("@ProductIds", System.Data.SqlDbType.NVarChar, 4000, string.Join(",", productIDs.ToArray()));

            DataTable dt = this.ExecuteDataTableWithErrorDetails("GCUSP_GetMultipleProductsDetails");
            return dt;
        }
        
        /// <summary>
        /// Returns the price-level override rows for one product, member and moment as a raw table.
        /// </summary>
        public DataTable GetProductOverridePriceLevel(string productID, DateTime selectedDateTime, int memberID, bool useCache, Guid uniqueID)
        {
            this.ResetParameters();
            this.SetInputParameter("@ProductID", System.Data.SqlDbType.NVarChar, 15, productID);
            this.SetInputParameter("@SelectedDateTime", System.Data.SqlDbType.DateTime, selectedDateTime);
            this.SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberID);
            // The flag is converted to 1 or 0 explicitly for the Bit parameter, while the pricing
            // methods further down pass a bool for Bit directly.
            this.SetInputParameter("@UseCache", System.Data.SqlDbType.Bit, useCache ? 1 : 0);
            this.SetInputParameter("@UniqueID", System.Data.SqlDbType.UniqueIdentifier, uniqueID);
            DataTable priceLevelOverrideTable = this.ExecuteDataTable("GCUSP_GetProductOverridePriceLevel", System.Data.CommandType.StoredProcedure);
            return priceLevelOverrideTable;
        }

        /// <summary>
        /// Kept only as a wrapper: it copies its arguments into a
        /// GetProductDetailsByPricelevelRequest and delegates, so both overloads bind the same
        /// parameters and run the same procedure; leaving out addOnPriceLevelIds leaves
        /// AddOnPriceLevelIds null.
        /// </summary>
        [Obsolete("This method is deprecated. Use GetMultipleProductDetailsByPricelevel(request) instead.")]
        public DataTable GetMultipleProductDetailsByPricelevel(string productIds, string priceLevelId, int memberId, DateTime selectedDateTime, DateTime endDateTime, bool isInfringed, string siteID, string addOnPriceLevelIds = null)
        {
            var request = new GetProductDetailsByPricelevelRequest
            {
                ProductIds = productIds,
                PriceLevelId = priceLevelId,
                MemberId = memberId,
                SelectedDateTime = selectedDateTime,
                EndDateTime = endDateTime,
                IsInfringed = isInfringed,
                SiteID = siteID,
                AddOnPriceLevelIds = addOnPriceLevelIds
            };

            return GetMultipleProductDetailsByPricelevel(request);
        }

        /// <summary>
        /// Parameter object for GetMultipleProductDetailsByPricelevel; each property feeds one
        /// stored-procedure parameter, and ProductIds is passed through as a single string, so
        /// callers join several IDs themselves.
        /// </summary>
        public class GetProductDetailsByPricelevelRequest
        {
            public string ProductIds { get; set; }
            public string PriceLevelId { get; set; }
            public int MemberId { get; set; }
            public DateTime SelectedDateTime { get; set; }
            public DateTime EndDateTime { get; set; }
            public bool IsInfringed { get; set; }
            public string SiteID { get; set; }
            public string AddOnPriceLevelIds { get; set; } = null;
        }

        /// <summary>
        /// Returns a price indication for multiple products according to the give parameters
        /// </summary>
        /// <param name="request">GetProductDetailsByPricelevelRequest</param>
        /// <returns>Price indication for multiple products according to the give parameters</returns>
        public DataTable GetMultipleProductDetailsByPricelevel(GetProductDetailsByPricelevelRequest request)
        {
            // A null request throws NullReferenceException at the first property read below, after
            // the parameters have already been reset.
            this.ResetParameters();
            this.SetInputParameter("@ProductIDs", System.Data.SqlDbType.NVarChar, 3999, request.ProductIds);
            // PriceLevelId is sent as @MemberPriceLevelID with size 50, wider than the 15 used for
            // price-level IDs elsewhere in this class.
            this.SetInputParameter("@MemberPriceLevelID", System.Data.SqlDbType.NVarChar, 50, request.PriceLevelId);
            this.SetInputParameter("@SelectedDateTime", System.Data.SqlDbType.DateTime, request.SelectedDateTime);
            this.SetInputParameter("@EndDateTime", System.Data.SqlDbType.DateTime, request.EndDateTime);
            this.SetInputParameter("@MemberId", System.Data.SqlDbType.Int, request.MemberId);
            this.SetInputParameter("@IsInfringed", System.Data.SqlDbType.Bit, request.IsInfringed);
            this.SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, request.SiteID);
            this.SetInputParameter("@AddOnPriceLevelIds", System.Data.SqlDbType.NVarChar, 3999, request.AddOnPriceLevelIds);

            DataTable dt = this.ExecuteDataTable("GCUSP_GetMultipleProductsDetailsByPriceLevel", System.Data.CommandType.StoredProcedure);
            // Resetting again after execution leaves no parameters bound on the instance once the
            // method returns; the date-range variant below does the same.
            this.ResetParameters();
            return dt;
        }


        /// <summary>
        /// Returns a price indication for multiple products according to the give parameters
        /// </summary>
        /// <param name="productIds">Product IDs (comma delimitered string)</param>
        /// <param name="priceLevelID">Standard PriceLevelId eg. Online, RetailStandard</param>
        /// <param name="memberId">Member ID</param>
        /// <param name="selectedDateTime">DateTime of the when the product reservation is made</param>
        /// <param name="endDateTime">End DateTime of the when the product reservation is made</param>
        /// <param name="isInfringed">Whether this is an infringement being calculated</param>
        /// <param name="siteID">the site id where the reservation is conducted.</param>
        /// <param name="duration">The length (in minutes) of an activity product</param>
        /// <returns>Price indication for multiple products according to the give parameters</returns>
        public DataTable GetMultipleProductDetailsByPricelevelAndDateRange(string productIds, string priceLevelId, int memberId,
            DateTime selectedDateTime, DateTime endDateTime, bool isInfringed, string siteID, short duration, short frequency)
        {
            // Binds the same inputs as GetMultipleProductDetailsByPricelevel minus the add-on
            // list, plus duration and frequency, and runs the date-range procedure.
            this.ResetParameters();
            this.SetInputParameter("@ProductIDs", System.Data.SqlDbType.NVarChar, 3999, productIds);
            this.SetInputParameter("@MemberPriceLevelID", System.Data.SqlDbType.NVarChar, 50, priceLevelId);
            this.SetInputParameter("@SelectedDateTime", System.Data.SqlDbType.DateTime, selectedDateTime);
            this.SetInputParameter("@EndDateTime", System.Data.SqlDbType.DateTime, endDateTime);
            this.SetInputParameter("@MemberId", System.Data.SqlDbType.Int, memberId);
            this.SetInputParameter("@IsInfringed", System.Data.SqlDbType.Bit, isInfringed);
            this.SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, siteID);
            // Duration and frequency are bound as SmallInt to match their short arguments, so both
            // stay within -32768 to 32767.
            this.SetInputParameter("@Duration", System.Data.SqlDbType.SmallInt, duration);
          this.SetInputParameter("@Frequency", System.Data.SqlDbType.SmallInt, frequency);

            DataTable dt = this.ExecuteDataTable("GCUSP_GetMultipleProductsDetailsByPriceLevelAndDateRange", System.Data.CommandType.StoredProcedure);
          this.ResetParameters();
            return dt;
        }

        /// <summary>
        /// Returns the restriction rows for one product exactly as the procedure produces them.
        /// </summary>
        public DataTable GetProductRestrictions(string productId)
        {
            this.ResetParameters();
            this.SetInputParameter("@ProductID", System.Data.SqlDbType.NVarChar, 15, productId);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetProductRestrictions", System.Data.CommandType.StoredProcedure);
            return dt;
        }

        public DataTable GetProductByBarCode(string cardId)
        {
            this.ResetParameters();
            // The argument named cardId is bound as @CardId, NVarChar(50), wider than the 15 used
            // for product IDs, and the barcode procedure resolves it; the table is returned as
            // produced.
            this.SetInputParameter("@CardId", System.Data.SqlDbType.NVarChar, 50, cardId);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetProductByBarCode", System.Data.CommandType.StoredProcedure);
            return dt;
        }

        /// <summary>
        /// Reads the current row of the reader into a product details object
        /// </summary>
        /// <param name="dr"></param> 
        public void ReadDataReader(SqlDataReader dr, out ProductDetails details)
        {
            // details is assigned before any column is read, meeting the out contract; if a later
            // read throws, the exception propagates and the caller never receives the partly
            // filled object.
            details = new ProductDetails();
            // Convert.ToBoolean, ToInt32 and ToByte throw InvalidCastException on DBNull, while
            // Convert.ToString turns DBNull into an empty string, so the boolean and numeric
            // columns below must be non-null whereas null text columns simply become "".
            details.AuxReceiptInd = Convert.ToBoolean(dr[AuxReceiptInd]);
            details.Barcode = Convert.ToString(dr[Barcode]);
            details.CalendarId = Convert.ToString(dr[CalendarId]);
            details.DensiitySlotSize = Convert.ToInt32(dr[DensitySlotSize]);
            details.DensityUsedColour = Convert.ToInt32(dr[DensityUsedColour]);
            details.DepartmentId = Convert.ToString(dr[DepartmentId]);
            // DepartmentDesc is the only column guarded by ColumnExists, so the same mapping
            // serves result sets with or without it; when absent, the property keeps whatever
            // value a new ProductDetails has. Every other column read here is required.
            if (ColumnExists(DepartmentDesc, dr))
                details.DepartmentDesc = Convert.ToString(dr[DepartmentDesc]);
    
            details.Description = Convert.ToString(dr[Description]);
            details.ID = Convert.ToString(dr[ID]);
            details.MicrosMapping = Convert.ToInt32(dr[MicrosMapping]);
            details.ReceiptInd = Convert.ToBoolean(dr[ReceiptInd]);
            details.ReceiptInfo = Convert.ToString(dr[ReceiptInfo]);
            details.Reference = Convert.ToString(dr[Reference]);
            // The three enum fields are read as bytes and cast: a value outside 0 to 255 throws
            // OverflowException from ToByte, while a byte with no matching enum member is still
            // cast without error.
            details.ResourceInd = (Constants.ResourceInd)Convert.ToByte(dr[ResourceInd]);
            details.RestrictGender = (Constants.RestrictGender)Convert.ToByte(dr[RestrictGender]);
            details.SimultaneousUseInd = Convert.ToInt32(dr[SimultaneousUseInd]);
            details.SiteGroupId = Convert.ToString(dr[SiteGroupId]);
            details.Ticket = Convert.ToString(dr[Ticket]);
            details.TypeInd = Convert.ToInt32(dr[TypeInd]);
            details.Usage = Convert.ToInt32(dr[Usage]);
            details.VIPCode = Convert.ToString(dr[VIPCode]);
            details.StockItemInd = (Constants.StockItemInd)Convert.ToByte(dr[StockItemInd]);
            details.HandlerUserId = Convert.ToString(dr[HandlerUserId]);
            details.DuplicateReciptInd = Convert.ToBoolean(dr[DuplicateReceiptInd]);
            details.KioskComments = Convert.ToString(dr[KioskComments]);
            details.SecondLanguageDescription = Convert.ToString(dr[SecondLanguageDescription]);
            details.WebComments = Convert.ToString(dr[WebComments]);
            details.Wristband = Convert.ToString(dr[Wristband]);
            // Set last, after every field has been filled, to mark the object as loaded from the
            // database.
            details.DataState = DataState.Loaded;
        }

        /// <summary>
        /// Chosen by the ProductTimeBandExceptions out type; all three columns are required, and a
        /// null start or end date throws InvalidCastException.
        /// </summary>
        private void ReadDataReader(SqlDataReader dr, out ProductTimeBandExceptions details)
        {
            details = new ProductTimeBandExceptions();
            details.StartDateTime = Convert.ToDateTime(dr[StartDateTime]);
            details.EndDateTime = Convert.ToDateTime(dr[EndDateTime]);
            details.ProductId = Convert.ToString(dr[ProductID]);
        }

        #endregion

        #region [ARCHIVE METHODS]

        public DataTable GetArchivableProducts()
        {
            this.ResetParameters();
            // No inputs are bound; the archivable-product rows are returned as the procedure
            // produces them.
            System.Data.DataTable dt = this.ExecuteDataTable("MC_GetAllArchivableProducts", CommandType.StoredProcedure);
            return dt;
        }

        #endregion

        #region[PRODUCT LOOKUP METHODS]

        /// <summary>
        /// Returns true exactly when the procedure yields at least one row; row contents are never
        /// inspected, so any non-empty result counts as a match.
        /// </summary>
        public bool IsProductFromCurrentSiteGroupID(string productId, string siteId)
        {
            this.ResetParameters();
            // These two inputs use the SetInputParameter overload that takes no size argument.
            this.SetInputParameter("@ProductID", System.Data.SqlDbType.NVarChar, productId);
            this.SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, siteId);
            DataTable dt = this.ExecuteDataTable("GCUSP_IsProductFromCurrentSiteGroupID", System.Data.CommandType.StoredProcedure);
            if (dt.Rows != null && dt.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Collects the ProductID column of each row into a list in reader order; no rows give an
        /// empty list.
        /// </summary>
        public List<string> GeResourceProducts(string resourceGroupId)
        {
            this.ResetParameters();
            this.SetInputParameter("@ResourceGroupID", System.Data.SqlDbType.VarChar, resourceGroupId);
            // The using block disposes the reader even though the method returns from inside it,
            // so no explicit Close is needed here.
            using (SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetResourceProducts"))
            {
                List<string> rtnValue = new List<string>();
                while (dr.Read())
                {
                    // Convert.ToString turns a DBNull ProductID into "", so such a row adds an
                    // empty string rather than being skipped.
                    string productId = Convert.ToString(dr[ProductID]);
                    rtnValue.Add(productId);
                }
                return rtnValue;
            }
        }

        public DataTable GetResourcesBySiteGroup(string[] siteGroupIds)
        {          
            this.ResetParameters();
            // string.Join turns the array into one comma-separated value, for example
            // {"SG1","SG2"} becomes "SG1,SG2"; a null element becomes an empty entry ("SG1,,SG2"),
            // an empty array sends "", and a null array throws ArgumentNullException.
            string commaSiteGroupIds = string.Join(",",siteGroupIds);
            this.SetInputParameter("@SiteGroupIds", System.Data.SqlDbType.VarChar, commaSiteGroupIds);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetResourcesBySiteGroup", System.Data.CommandType.StoredProcedure);
            return dt;
        }

        /// <summary>
        /// Same joining as GetResourcesBySiteGroup; the returned table is whatever the validation
        /// procedure produces, so deciding which IDs passed is left to the caller reading its rows.
        /// </summary>
        public DataTable ValidateSiteGroups(string[] siteGroupIds)
        {
            this.ResetParameters();
            string commaSiteGroupIds = string.Join(",", siteGroupIds);
            this.SetInputParameter("@SiteGroupIds", System.Data.SqlDbType.VarChar, commaSiteGroupIds);
            DataTable dt = this.ExecuteDataTable("GCUSP_ValidateSiteGroupIds", System.Data.CommandType.StoredProcedure);
            return dt;
        }
        
        /// <summary>
        /// Returns a datatable with a list of product groups that contains the supplied products
        /// </summary>
        /// <param name="productIds">One or more product IDs to find the product groups for</param>
        /// <returns>A datatable with a list of product groups</returns>
        public DataTable GetProductGroupsByProducts(string[] productIds)
        {
            // Written without this. but follows the same reset, join, bind and execute sequence as
            // the other array-based lookups.
            ResetParameters();
            string commaProductIds = string.Join(",", productIds);
            SetInputParameter("@ProductIds", SqlDbType.VarChar, commaProductIds);
            DataTable dt = ExecuteDataTable("GCUSP_GetProductGroupsByProducts", CommandType.StoredProcedure);
            return dt;
        }
        
        public DataTable ValidateProductIds(string[] productIds)
        {
            this.ResetParameters();
            string commaProductIds = string.Join(",", productIds);
            this.SetInputParameter("@ProductIds", System.Data.SqlDbType.VarChar, commaProductIds);
            DataTable dt = this.ExecuteDataTable("GCUSP_ValidateProductIds", System.Data.CommandType.StoredProcedure);
            return dt;
        }

        /// <summary>
        /// Runs GCUSP_ValidateProductIds but keeps only the ProductIds value of the first row,
        /// returning it as a single string.
        /// </summary>
        public string ValidateProductIdsAsString(string[] productIds, int maximum)
        {
            string concatString = null;
            this.ResetParameters();
            string commaProductIds = string.Join(",", productIds);
            this.SetInputParameter("@ProductIds", System.Data.SqlDbType.VarChar, commaProductIds);
            // Zero is replaced by 5 before binding: maximum 0 sends 5, maximum 3 sends 3, and a
            // negative value is sent unchanged.
            this.SetInputParameter("@Max", System.Data.SqlDbType.Int, maximum == 0 ? 5 : maximum);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_ValidateProductIds");
            // Returns null when the procedure yields no row, but "" when the first row's
            // ProductIds is DBNull, because Convert.ToString maps DBNull to an empty string.
            if(dr.Read())
            {
                concatString = Convert.ToString(dr["ProductIds"]);
            }
            dr.Close();
            return concatString;
        }
        
        /// <summary>
        /// Returns a datatable with a list of products that belongs to the supplied product group ids
        /// </summary>
        /// <param name="productGroupIds">One or more product group IDs</param>
        /// <returns>A datatable with a list of products</returns>
        public DataTable GetProductsByProductGroups(string[] productGroupIds, string siteId = "", int? resourceInd = null)
        {
            ResetParameters();
            string commaProductGroupIds = string.Join(",", productGroupIds);
            SetInputParameter("@ProductGroupIds", System.Data.SqlDbType.VarChar, commaProductGroupIds);
            // Only the exact empty string, which is the default, leaves @SiteID unbound; a null
            // siteId is not equal to "" and is still bound.
            if (siteId != "")
            {
                SetInputParameter("@SiteID", System.Data.SqlDbType.VarChar, siteId);
            }
            if (resourceInd.HasValue)
            {
                // resourceInd is bound as TinyInt only when it has a value, so the default null
                // omits @ResourceInd entirely.
                SetInputParameter("@ResourceInd", System.Data.SqlDbType.TinyInt, resourceInd);
            }
            DataTable dt = ExecuteDataTable("GCUSP_GetProductsByProductGroups", CommandType.StoredProcedure);
            return dt;
        }

        public DataTable ValidateProductGroupIds(string[] productGroupIds)
        {
            this.ResetParameters();
            string commaProductGroupIds = string.Join(",", productGroupIds);
            // Same comma-joining as the other validation methods, here for product group IDs.
            this.SetInputParameter("@ProductGroupIds", System.Data.SqlDbType.VarChar, commaProductGroupIds);
            DataTable dt = this.ExecuteDataTable("GCUSP_ValidateProductGroupIds", System.Data.CommandType.StoredProcedure);
            return dt;
        }

        #endregion

        #region[Services]
        public DataTable SetSlotStatusForPLO(string productId)
        {
            this.ResetParameters();
            // Returns the price-level override rows for one product as a table; the ID is bound as
            // VarChar, not the NVarChar used by most single-product methods above.
            this.SetInputParameter("@ProductID", System.Data.SqlDbType.VarChar, productId);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetPriceLevelOverrideByProduct", System.Data.CommandType.StoredProcedure);
            return dt;
        }

        public DataTable GetPLOInfoForPriceProducts(string[] productIds)
        {
            this.ResetParameters();
            string commaProductIds = string.Join(",", productIds);
            // The parameter is named @ProductsIds, and this runs the same procedure as
            // GetProductSubsTypePriceLevelOverride, but takes an array, binds VarChar and returns
            // the raw table instead of mapped objects.
            this.SetInputParameter("@ProductsIds", System.Data.SqlDbType.VarChar, commaProductIds);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetProductsSubsTypePriceLevelOverride", System.Data.CommandType.StoredProcedure);
            return dt;
        }
        #endregion

        public DataTable GetProductsWithPrices(Guid activitySetIdentifier, DateTime dateFrom, DateTime dateTo, int memberId, string memberPriceLevelId, string infringementPriceLevelId)
        {
            // A null price-level ID stays SqlString.Null so the parameter carries a database NULL;
            // a non-null string converts implicitly to a SqlString holding its value.
            SqlString memberPriceLevel = SqlString.Null;
            if (memberPriceLevelId != null)
            {
                memberPriceLevel = memberPriceLevelId;
            }
            SqlString infringementPriceLevel = SqlString.Null;
            if (infringementPriceLevelId != null)
            {
                infringementPriceLevel = infringementPriceLevelId;
            }
            this.ResetParameters();
            this.SetInputParameter("@ActivitySetIdentifier", System.Data.SqlDbType.UniqueIdentifier, activitySetIdentifier);
            this.SetInputParameter("@DateFrom", System.Data.SqlDbType.DateTime, dateFrom);
            this.SetInputParameter("@DateTo", System.Data.SqlDbType.DateTime, dateTo);
            // Both price levels are bound as NVarChar without a size, each holding either the
            // caller's value or SqlString.Null from above.
            this.SetInputParameter("@MemberPriceLevelId", System.Data.SqlDbType.NVarChar, memberPriceLevel);
            this.SetInputParameter("@InfringementPriceLevelId", System.Data.SqlDbType.NVarChar, infringementPriceLevel);
            DataTable dt = this.ExecuteDataTable("GCUSP_GetProductPriceForDateRange", System.Data.CommandType.StoredProcedure);
            return dt;
        }

        /// <summary>
        /// Maps every row of the subscription-type override procedure into a
        /// ProductSubsTypePriceLevelOverride and returns them in reader order.
        /// </summary>
        public List<ProductSubsTypePriceLevelOverride> GetProductSubsTypePriceLevelOverride(string csvProductsIds)
        {
            List<ProductSubsTypePriceLevelOverride> rtnItems = new List<ProductSubsTypePriceLevelOverride>();
            // ResetParameters is called first, so parameters set earlier on this instance are
            // not sent with this call.
            this.ResetParameters();
            // csvProductsIds is sent as given, so callers pass the IDs already joined, for example
            // "P1,P2"; unlike GetPLOInfoForPriceProducts this binds NVarChar.
            this.SetInputParameter("@ProductsIds", System.Data.SqlDbType.NVarChar, csvProductsIds);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetProductsSubsTypePriceLevelOverride");
            while (dr.Read())
            {
                // All six columns are read without an existence check, so each must be in the
                // result set; null values become "" through Convert.ToString.
                rtnItems.Add(new ProductSubsTypePriceLevelOverride
                {
                    PriceLevelId = Convert.ToString(dr["PriceLevelID"]),
                    ProductId = Convert.ToString(dr[ProductID]),
                    SubsTypeId = Convert.ToString(dr["SubsTypeID"]),
                    InfringementPriceLevelId = Convert.ToString(dr["InfringementPriceLevelID"]),
                    PriceLevelDescription = Convert.ToString(dr["PriceLevelDescription"]),
                    SubTypeDescription = Convert.ToString(dr["SubTypeDescription"]),
                });
            }
            dr.Close();
            return rtnItems;
        }

        /// <summary>
        /// Get all Products Lookup
        /// </summary>
        /// <returns>List of product description and Id</returns>
        public List<ProductLookupInfo> GetAllProducts()
        {
            // Passing null reaches the IsNullOrEmpty check in the overload, so @SearchText is not
            // bound and the procedure runs without a filter parameter.
            return GetAllProducts(null);
        }

        /// <summary>
        /// Get all Products with parameter filter
        /// </summary>
        /// <param name="SearchText">Filter by select products by Id or Description contending SearchText</param>
        /// <returns>List of product description and Id</returns>
        public List<ProductLookupInfo> GetAllProducts(String SearchText)
        {
            List<ProductLookupInfo> prodLookup = new List<ProductLookupInfo>();

            this.ResetParameters();

            // Null and "" both leave @SearchText unbound, so the two mean the same thing here.
            if (!String.IsNullOrEmpty(SearchText))
                this.SetInputParameter("@SearchText", SqlDbType.NVarChar, SearchText);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetProductsLookup");
            while (dr.Read())
            {
                ProductLookupInfo pli = new ProductLookupInfo();
                pli.Id = Convert.ToString(dr[ID]);
                pli.Description = Convert.ToString(dr[Description]);
                // DepartmentID and DepartmentDesc are optional in this result set: FieldExists is
                // checked first, and a missing column yields "" instead of an exception.
                pli.DepartmentId = dr.FieldExists("DepartmentID") ? Convert.ToString(dr[DepartmentId]) : "";
                pli.DepartmentDesc = dr.FieldExists(DepartmentDesc) ? Convert.ToString(dr[DepartmentDesc]) : "";

                prodLookup.Add(pli);
            }
            dr.Close();
            return prodLookup;
        }

        /// <summary>
        /// Get all Retail Products
        /// </summary>
        /// <returns>List of product description and Id</returns>
        public List<ProductLookupInfo> GetAllRetailProducts()
        {
            // Passing null leaves @SearchText unbound in the overload, as with GetAllProducts.
            return GetAllRetailProducts(null);
        }

        /// <summary>
        /// Get all Retail Products
        /// </summary>
        /// <returns>List of product description and Id</returns>
        public List<ProductLookupInfo> GetAllRetailProducts(String SearchText)
        {
            List<ProductLookupInfo> prodLookup = new List<ProductLookupInfo>();

            this.ResetParameters();

            if (!String.IsNullOrEmpty(SearchText))
                this.SetInputParameter("@SearchText", SqlDbType.NVarChar, SearchText);

            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetAllRetailProducts");
            while (dr.Read())
            {
                ProductLookupInfo pli = new ProductLookupInfo();
                pli.Id = Convert.ToString(dr[ID]);
                pli.Description = Convert.ToString(dr[Description]);
                // Same optional department columns as GetAllProducts, with "" when absent.
                pli.DepartmentId = dr.FieldExists("DepartmentID") ? Convert.ToString(dr[DepartmentId]) : "";
                pli.DepartmentDesc = dr.FieldExists(DepartmentDesc) ? Convert.ToString(dr[DepartmentDesc]) : "";
                prodLookup.Add(pli);
            }

            dr.Close();
            return prodLookup;
        }

        /// <summary>
        /// Get all ProductGroups by siteGroup.This method an also accept a null siteGroupID.
        /// </summary>
        /// <returns>List of ProductGroupDetails</returns>
        public List<ProductGroup> GetAllProductGroups(string SiteGroupId)
        {
            List<ProductGroup> productGroupDetailsList = new List<ProductGroup>();
            this.ResetParameters();

            // A null or empty SiteGroupId leaves @SiteGroupId unbound, so the procedure runs
            // without a site-group filter parameter.
            if (!String.IsNullOrEmpty(SiteGroupId))
                this.SetInputParameter("@SiteGroupId", SqlDbType.NVarChar, SiteGroupId);

            // Only ID and Description are read from each row into the ProductGroup.
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetProductGroupsBySiteGroup");
            while (dr.Read())
            {
                ProductGroup pgd = new ProductGroup();
                pgd.ID = Convert.ToString(dr[ID]);
                pgd.Description = Convert.ToString(dr[Description]);
                productGroupDetailsList.Add(pgd);
            }

            dr.Close();
            return productGroupDetailsList;
        }

        /// <summary>
        /// Get all product groups of a site group including parent site groups.This method an also accept a null siteGroupID.
        /// </summary>
        /// <returns>List of product group details</returns>
        public List<ProductGroup> GetAllProductGroupsIncludingParents(string SiteGroupId)
        {
            List<ProductGroup> productGroupDetailsList = new List<ProductGroup>();
            this.ResetParameters();

            if (!String.IsNullOrEmpty(SiteGroupId))
                this.SetInputParameter("@SiteGroupId", SqlDbType.NVarChar, SiteGroupId);

            // Same mapping and optional @SiteGroupId as GetAllProductGroups, against the procedure
            // that includes parent site groups.
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetProductGroupsBySiteGroupIncludingParents");
            while (dr.Read())
            {
                ProductGroup pgd = new ProductGroup();
                pgd.ID = Convert.ToString(dr[ID]);
                pgd.Description = Convert.ToString(dr[Description]);
                productGroupDetailsList.Add(pgd);
            }

            dr.Close();
            return productGroupDetailsList;
        }

        /// <summary>
        /// Get all resource products.
        /// </summary>
        /// <returns>List of product description and Id</returns>
        public List<ProductLookupInfo> GetAllResourceProducts()
        {
            return GetAllResourceProducts(null);
        }

        /// <summary>
        /// Get all resource products.
        /// </summary>
        /// <returns>List of product description and Id</returns>
        public List<ProductLookupInfo> GetAllResourceProducts(String SearchText)
        {
            List<ProductLookupInfo> prodLookup = new List<ProductLookupInfo>();

            this.ResetParameters();

            if (!String.IsNullOrEmpty(SearchText))
                this.SetInputParameter("@SearchText", SqlDbType.NVarChar, SearchText);

            // Unlike the other lookups, only ID and Description are mapped here; DepartmentId and
            // DepartmentDesc keep whatever values a new ProductLookupInfo has.
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetResourceProductsLookup");
            while (dr.Read())
            {
                ProductLookupInfo pli = new ProductLookupInfo();
                pli.Id = Convert.ToString(dr[ID]);
                pli.Description = Convert.ToString(dr[Description]);
                prodLookup.Add(pli);
            }

            dr.Close();
            return prodLookup;
        }

        /// <summary>
        /// Get the comma separated list of all products in a sales invoice.
        /// </summary>
        /// <param name="salesInvoiceId"> salesInvoiceId.</param>
        /// <returns>comma separated list of all products in a sales invoice</returns>
        public string GetProductsDescriptionBySalesInvoiceId(int salesInvoiceId)
        {
            this.ResetParameters();
            string productdescription = string.Empty;
            this.SetInputParameter("@SalesInvoiceId", SqlDbType.Int, salesInvoiceId);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetProductsDescription");
            // Each row overwrites productdescription, so the value returned is the Description of
            // the last row read; with no rows it stays string.Empty, and any joining of several
            // descriptions has to happen inside the procedure.
            while (dr.Read())
            {
                productdescription = Convert.ToString(dr[Description]);
            }
            dr.Close();
            return productdescription;
        }

        /// <summary>
        /// Get department description from department id.
        /// </summary>
        /// <param name="departmentId">the department id.</param>
        /// <returns>department's description</returns>
        public string GetProductDepartmentDesc(string departmentId)
        {
            this.ResetParameters();
            string departmentDesc = string.Empty;
            this.SetInputParameter("@departmentId", SqlDbType.NVarChar, departmentId);
            SqlDataReader dr = this.ExecuteStoredProc("GCUSP_GetDepartmentDetails");
            // Same last-row-wins loop: the Description of the final row, or string.Empty when the
            // department yields no rows.
            while (dr.Read())
            {
                departmentDesc = Convert.ToString(dr[Description]);
            }
            dr.Close();
            return departmentDesc;
        }

        #region Classes

        /// <summary>
        /// Returns the product rows for one class ID as a table; the ID is bound as NVarChar with
        /// no explicit size.
        /// </summary>
        public DataTable GetProductsByClassId(string classId)
        {
            this.ResetParameters();
            this.SetInputParameter("@ClassId", SqlDbType.NVarChar, classId);
            return this.ExecuteDataTable("GCUSP_GetProductsByClassId", CommandType.StoredProcedure);
        }

        #endregion

        #region Activities

        /// <summary>
        /// Same shape as GetProductsByClassId, keyed by an activity group ID.
        /// </summary>
        public DataTable GetProductsByActivityGroupId(string activityGroupId)
        {
            this.ResetParameters();
            this.SetInputParameter("@ActivityGroupId", SqlDbType.NVarChar, activityGroupId);
            return this.ExecuteDataTable("GCUSP_GetProductsByActivityGroupId", CommandType.StoredProcedure);
        }

        #endregion

        #region Key Based Booking

        /// <summary>
        /// Same shape again, keyed by an Int booking ID.
        /// </summary>
        public DataTable GetProductsByBookingId(int bookingId)
        {
            this.ResetParameters();
            this.SetInputParameter("@BookingId", SqlDbType.Int, bookingId);
            return this.ExecuteDataTable("GCUSP_GetProductsByBookingId", CommandType.StoredProcedure);
        }
        #endregion
    }
}
