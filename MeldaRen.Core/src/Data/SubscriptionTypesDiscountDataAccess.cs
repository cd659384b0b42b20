/*
 * Reads and writes subscription-type discount records, and their per-product one-off discounts, by
 * calling named stored procedures through a base data object that holds one shared parameter list.
 * Most methods take the same steps in order: ResetParameters, then SetInputParameter or
 * SetCriteria calls, then a single Execute call. Each call therefore sends only the parameters it
 * sets itself, and two calls on one instance should not be built at the same time. Create and
 * update send the same field set and differ only in the id parameter and in what they return. Rows
 * come back as DataTables and become objects in one of two ways:
 * DatatableToSubscriptionTypeDiscounts fills in empty strings and numeric defaults, while the
 * paging method's own mapping keeps nulls.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace MeldaRen.Core.Data
{
    public class SubscriptionTypesDiscountDataAccess : BaseDataObject
    {
        /// <summary>
        /// The two *ArgumentError texts go with ArgumentNullException when the instance is null.
        /// The other three go with ArgumentException when a key field is missing or an id is not
        /// positive.
        /// </summary>
        public const String InsertArgumentError = "Cannot create record as no instance was supplied to be created.";
        public const String InsertError = "Cannot create record as SubTypeID and/or AppID was not specified.";
        public const String UpdateArgumentError = "Cannot update record as no instance was supplied to be updated.";
        public const String UpdateError = "Cannot update record as invalid Id was specified.";
        public const String DeleteError = "Cannot delete record as invalid Id was specified.";

        /// <summary>
        /// The default connection is chosen by DatabasePrefix.Members; the other two constructors
        /// let a caller give a server and credentials, or a full connection string.
        /// </summary>
        public SubscriptionTypesDiscountDataAccess() : base(DatabasePrefix.Members) { }

        /// <summary>
        /// The first base argument is the prefix with "_Members" appended, so a prefix of "Dev"
        /// becomes "Dev_Members".
        /// </summary>
        public SubscriptionTypesDiscountDataAccess(String prefix, String serverName, String userName, String password) : base(prefix + "_Members", serverName, userName, password) { }

        public SubscriptionTypesDiscountDataAccess(String connectionString) : base(connectionString) { }

        /// <summary>
        /// Returns the id that the insert procedure hands back as its scalar result, or -1 when
        /// that result is null or DBNull, so callers must read -1 as "no id" rather than as a key.
        /// </summary>
        public int CreateSubscriptionTypesDiscount(SubscriptionTypesDiscount instance)
        {
            if (instance == null)
                throw new ArgumentNullException("instance", InsertArgumentError);
            // SubTypeID and AppID are the only fields that must be non-empty; SiteID, Reason and
            // the text fields are still set below even when null.
            if (String.IsNullOrEmpty(instance.SubTypeID) || String.IsNullOrEmpty(instance.AppID))
                throw new System.ArgumentException(InsertError);

            // Reset the parameters
            ResetParameters();

            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, instance.SubTypeID);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, instance.SiteID);
            SetInputParameter("@AppID", SqlDbType.NVarChar, instance.AppID);
            // AppIDs, the dates and the three discount-type names are added only when present, so
            // for an absent value the procedure receives no parameter at all rather than an empty
            // string.
            if(!String.IsNullOrEmpty(instance.AppIDs)) SetInputParameter("@AppIDs", SqlDbType.NVarChar, instance.AppIDs);
            if (instance.StartDate.HasValue)
            {
                SetInputParameter("@StartDate", SqlDbType.DateTime, instance.StartDate.Value);
            }
            if (instance.EndDate.HasValue)
            {
                SetInputParameter("@EndDate", SqlDbType.DateTime, instance.EndDate.Value);
            }
            if (!String.IsNullOrEmpty(instance.DiscountTypeIntroductory))
            {
                SetInputParameter("@DiscountTypeIntro", SqlDbType.NVarChar, 50, instance.DiscountTypeIntroductory);
            }
            // Each value is always sent, even when its type name was skipped at the step above.
            // The arguments 9, 18 and 2 match the 9-byte storage of a SQL decimal with precision
            // 18 and scale 2.
            SetInputParameter("@DiscountTypeIntroValue", SqlDbType.Decimal, 9, instance.DiscountTypeIntroValue, 18, 2);
            if (!String.IsNullOrEmpty(instance.DiscountTypeOneOff))
            {
                SetInputParameter("@DiscountTypeOneOff", SqlDbType.NVarChar, 50, instance.DiscountTypeOneOff);
            }
            SetInputParameter("@DiscountTypeOneOffValue", SqlDbType.Decimal, 9, instance.DiscountTypeOneOffValue, 18, 2);
            if (!String.IsNullOrEmpty(instance.DiscountTypeRegular))
            {
                SetInputParameter("@DiscountTypeRegular", SqlDbType.NVarChar, 50, instance.DiscountTypeRegular);
            }
            SetInputParameter("@DiscountTypeRegularValue", SqlDbType.Decimal, 9, instance.DiscountTypeRegularValue, 18, 2);
            SetInputParameter("@DiscountUntilUnit", SqlDbType.Int ,instance.DiscountUntilUnit);
            SetInputParameter("@NearestToValue", SqlDbType.Decimal, 9, instance.NearestToValue, 18, 2);
            SetInputParameter("@Reason", SqlDbType.NVarChar, 4000, instance.Reason);
            // A null IsActive is sent as false, so a new record is inactive unless the caller sets
            // it; OverrideWebPromotion below follows the same rule, while IsPerpetual is passed as
            // it is.
            SetInputParameter("@IsActive", SqlDbType.Bit, instance.IsActive.HasValue ? instance.IsActive.Value : false);
            SetInputParameter("@IsPerpetual", SqlDbType.Bit, instance.IsPerpetual);
            SetInputParameter("@DiscountText", SqlDbType.NVarChar, 255, instance.DiscountText);
            SetInputParameter("@DiscountBanner", SqlDbType.NVarChar, 255, instance.DiscountBanner);
            SetInputParameter("@DiscountSecondLang", SqlDbType.NVarChar, 255, instance.DiscountSecondLanguageText);
            SetInputParameter("@OverrideWebPromotion", SqlDbType.Bit, instance.OverrideWebPromotion.HasValue ? instance.OverrideWebPromotion.Value : false);
            if (instance.SubStartDate.HasValue)
            {
                SetInputParameter("@SubStartDate", SqlDbType.DateTime, instance.SubStartDate.Value);
            }

            // Convert.ToInt32 accepts any numeric type the procedure returns; for example, a
            // decimal 42 becomes 42. The direct cast in SetStatusOfSubscriptionTypeDiscount does
            // not allow this.
            Object obj = ExecuteScalar("GCUSP_InsertSubscriptionTypesDiscount");
            int id = -1;
            if (obj != null && obj != DBNull.Value)
            {
                id = Convert.ToInt32(obj);
            }
            return id;
        }

        /// <summary>
        /// Rewrites the record named by instance.Id with the same field set as the insert. It
        /// returns true only when ExecuteNonQuery reports at least one affected row, so an Id that
        /// matches nothing gives false rather than an exception.
        /// </summary>
        public Boolean UpdateSubscriptionTypesDiscount(SubscriptionTypesDiscount instance)
        {
            if (instance == null)
                throw new ArgumentNullException("instance", UpdateArgumentError);
            // Id is nullable. A missing, zero or negative id is rejected before any database work;
            // for example, Id = 0 throws ArgumentException with UpdateError.
            if (!instance.Id.HasValue || instance.Id <= 0)
                throw new System.ArgumentException(UpdateError);

            // Reset the parameters
            ResetParameters();

            // Apart from this key, every parameter mirrors CreateSubscriptionTypesDiscount, so a
            // field added to one method must be added to the other.
            SetInputParameter("@SubTypeDiscountID", SqlDbType.Int, instance.Id);
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, instance.SubTypeID);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, instance.SiteID);
            SetInputParameter("@AppID", SqlDbType.NVarChar, instance.AppID);
            if (!String.IsNullOrEmpty(instance.AppIDs)) SetInputParameter("@AppIDs", SqlDbType.NVarChar, instance.AppIDs);
            if (instance.StartDate.HasValue)
            {
                SetInputParameter("@StartDate", SqlDbType.DateTime, instance.StartDate.Value);
            }
            if (instance.EndDate.HasValue)
            {
                SetInputParameter("@EndDate", SqlDbType.DateTime, instance.EndDate.Value);
            }
            if (!String.IsNullOrEmpty(instance.DiscountTypeIntroductory))
            {
                SetInputParameter("@DiscountTypeIntro", SqlDbType.NVarChar, 50, instance.DiscountTypeIntroductory);
            }
            SetInputParameter("@DiscountTypeIntroValue", SqlDbType.Decimal, 9, instance.DiscountTypeIntroValue, 18, 2);
            if (!String.IsNullOrEmpty(instance.DiscountTypeOneOff))
            {
                SetInputParameter("@DiscountTypeOneOff", SqlDbType.NVarChar, 50, instance.DiscountTypeOneOff);
            }
            SetInputParameter("@DiscountTypeOneOffValue", SqlDbType.Decimal, 9, instance.DiscountTypeOneOffValue, 18, 2);
            if (!String.IsNullOrEmpty(instance.DiscountTypeRegular))
            {
                SetInputParameter("@DiscountTypeRegular", SqlDbType.NVarChar, 50, instance.DiscountTypeRegular);
            }
            SetInputParameter("@DiscountTypeRegularValue", SqlDbType.Decimal, 9, instance.DiscountTypeRegularValue, 18, 2);
            SetInputParameter("@DiscountUntilUnit", SqlDbType.Int, instance.DiscountUntilUnit);
            SetInputParameter("@NearestToValue", SqlDbType.Decimal, 9, instance.NearestToValue, 18, 2);
            SetInputParameter("@Reason", SqlDbType.NVarChar, 4000, instance.Reason);
            SetInputParameter("@IsActive", SqlDbType.Bit, instance.IsActive.HasValue ? instance.IsActive.Value : false);
            SetInputParameter("@IsPerpetual", SqlDbType.Bit, instance.IsPerpetual);
            SetInputParameter("@DiscountText", SqlDbType.NVarChar, 255, instance.DiscountText);
            SetInputParameter("@DiscountBanner", SqlDbType.NVarChar, 255, instance.DiscountBanner);
            SetInputParameter("@DiscountSecondLang", SqlDbType.NVarChar, 255, instance.DiscountSecondLanguageText);
            SetInputParameter("@OverrideWebPromotion", SqlDbType.Bit, instance.OverrideWebPromotion.HasValue ? instance.OverrideWebPromotion.Value : false);
            if (instance.SubStartDate.HasValue)
            {
                SetInputParameter("@SubStartDate", SqlDbType.DateTime, instance.SubStartDate.Value);
            }

            Int32 result = base.ExecuteNonQuery("GCUSP_UpdateSubscriptionTypesDiscount");
            return result > 0;
        }

        /// <summary>
        /// Deletes by key. An id of 0 or below throws before the database is touched, and an id
        /// with no matching row returns false when no affected rows are reported.
        /// </summary>
        public Boolean DeleteSubscriptionTypesDiscount(Int32 subTypeDiscountId)
        {
            if (subTypeDiscountId <= 0)
                throw new System.ArgumentException(DeleteError);

            ResetParameters();

            SetInputParameter("@SubTypeDiscountID", SqlDbType.Int, subTypeDiscountId);

            int result = ExecuteNonQuery("GCUSP_DeleteSubscriptionTypesDiscount");
            return result > 0;
        }

        /// <summary>
        /// Returns the discounts that match whichever criteria fields are set. A null criteria
        /// sends no filter parameters at all, and an empty result gives an empty list, never null.
        /// </summary>
        public List<SubscriptionTypesDiscount> GetSubscriptionTypesDiscounts(SubscriptionTypesDiscount criteria)
        {
            List<SubscriptionTypesDiscount> records = new List<SubscriptionTypesDiscount>();

            // Reset the parameters
            ResetParameters();

            // Setup the appropriate parameters
            if (criteria != null)
            {
                SetCriteria(criteria);
            }

            DataTable dt = base.ExecuteDataTable("GCUSP_GetSubscriptionTypesDiscounts", CommandType.StoredProcedure);
            // The mapper appends to the list it is given; because this list is new, it ends up
            // holding only this call's rows.
            DatatableToSubscriptionTypeDiscounts(dt, records);
            return records;
        }

        /// <summary>
        /// Get Product Discount records based discount Id.
        /// </summary>
        /// <param name="subTypeDiscountId"></param>
        /// <returns></returns>
        public List<ProductSubscriptionTypesDiscount> GetProductSubscriptionTypesDiscounts(Int32 subTypeDiscountId)
        {
            // A list is always returned; it is empty when the table is null or has no rows.
            List<ProductSubscriptionTypesDiscount> productDiscounts = new List<ProductSubscriptionTypesDiscount>();
            // Reset the parameters
            ResetParameters();

            // Setup the appropriate parameters
            SetInputParameter("@SubTypeDiscID", SqlDbType.Int, subTypeDiscountId);
            ProductSubscriptionTypesDiscount productDiscount;
            DataTable dt = base.ExecuteDataTable("GCUSP_GetProductSubscriptionDiscounts", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    productDiscount = new ProductSubscriptionTypesDiscount();
                    // Convert.ToInt32 and Convert.ToDecimal throw InvalidCastException on a DBNull
                    // column, while Convert.ToString turns DBNull into an empty string, so only
                    // the text columns here accept nulls.
                    productDiscount.SubTypeDiscountID = Convert.ToInt32(row["SubTypeDiscID"]);
                    productDiscount.ProductId = Convert.ToString(row["ProductId"]);
                    productDiscount.Description = Convert.ToString(row["Description"]);
                    productDiscount.DiscountTypeOneOff = Convert.ToString(row["DiscountTypeOneOff"]);
                    productDiscount.DiscountTypeOneOffValue = Convert.ToDecimal(row["DiscountTypeOneOffValue"]);
                    productDiscounts.Add(productDiscount);
                }
            }
            return productDiscounts;
        }

        /// <summary>
        /// Get repspective discount between subscription and product
        /// </summary>
        /// <param name="subTypeDiscountId"></param>
        /// <param name="productId"></param>
        /// <returns></returns>
        public ProductSubscriptionTypesDiscount GetSubscriptionTypesDiscountsForProduct(Int32 subTypeDiscountId, String productId)
        {
            // Stays null when no row comes back, so callers must check for null; when several rows
            // come back, only the first is used.
            ProductSubscriptionTypesDiscount productDiscount = null;
            // Reset the parameters
            ResetParameters();

            // Setup the appropriate parameters
            SetInputParameter("@SubTypeDiscID", SqlDbType.Int, subTypeDiscountId);
            // The product id is sized at 15 characters, the same as in
            // SaveProductSubscriptionTypeDiscount.
            SetInputParameter("@ProductId", SqlDbType.NVarChar, 15, productId);

            DataTable dt = base.ExecuteDataTable("GCUSP_GetSubscriptionDiscountForProduct",CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                DataRow row = dt.Rows[0];
                productDiscount = new ProductSubscriptionTypesDiscount();
                productDiscount.SubTypeDiscountID = Convert.ToInt32(row["SubTypeDiscID"]);
                productDiscount.ProductId = Convert.ToString(row["ProductId"]);
                productDiscount.Description = Convert.ToString(row["Description"]);
                productDiscount.DiscountTypeOneOff = Convert.ToString(row["DiscountTypeOneOff"]);
                productDiscount.DiscountTypeOneOffValue = Convert.ToDecimal(row["DiscountTypeOneOffValue"]);
            }
            return productDiscount;
        }

        /// <summary>
        /// Get products which are part of subscription
        /// </summary>
        /// <param name="subTypeId"></param>
        /// <returns></returns>
        public List<SubscriptionOneOffProducts> GetSubscriptionOneOffProducts(String subTypeId)
        {
            List<SubscriptionOneOffProducts> oneOffProducts = new List<SubscriptionOneOffProducts>();
            // Reset the parameters
            ResetParameters();

            // Setup the appropriate parameters
            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, subTypeId);
            SubscriptionOneOffProducts product;
            DataTable dt = base.ExecuteDataTable("GCUSP_GetOneOffProductsForSubscription", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    product = new SubscriptionOneOffProducts();
                    // The product's key is read from this result set's ID column, not from a
                    // ProductId column.
                    product.ProductId = Convert.ToString(row["ID"]);
                    product.Description = Convert.ToString(row["Description"]);
                    oneOffProducts.Add(product);
                }
            }
            return oneOffProducts;
        }

        /// <summary>
        /// Save product discount for respective subscription discount
        /// </summary>
        /// <param name="productDiscount"></param>
        /// <returns></returns>
        public Boolean SaveProductSubscriptionTypeDiscount(ProductSubscriptionTypesDiscount productDiscount)
        {
            // Reset the parameters
            ResetParameters();

            // Setup the appropriate parameters
            SetInputParameter("@SubTypeDiscID", SqlDbType.Int, productDiscount.SubTypeDiscountID);
            // Only the discount id and the product id identify the row, and no separate key is
            // sent; whether this inserts or updates is left to the procedure.
            SetInputParameter("@ProductId", SqlDbType.NVarChar,15, productDiscount.ProductId);
            SetInputParameter("@DiscountTypeOneOff", SqlDbType.NVarChar,50, productDiscount.DiscountTypeOneOff);
            SetInputParameter("@DiscountTypeOneOffValue", SqlDbType.Decimal, 9, productDiscount.DiscountTypeOneOffValue, 18, 2);
            
            // Returns true when at least one affected row is reported. A null productDiscount
            // fails before this point, with a NullReferenceException on the first property read.
            int result = ExecuteNonQuery("GCUSP_SaveProductSubscriptionDiscount");
            return result > 0;
        }

        /// <summary>
        /// Delete all product discounts for respective subscription
        /// </summary>
        /// <param name="subTypeDiscountId"></param>
        /// <returns></returns>
        public Boolean DeleteAllProductSubscriptionTypeDiscounts(Int32 subTypeDiscountId)
        {
            // Reset the parameters
            ResetParameters();

            // Setup the appropriate parameters
            SetInputParameter("@SubTypeDiscID", SqlDbType.Int, subTypeDiscountId);

            // A discount that has no product rows can report 0 affected rows, so a false result
            // here does not by itself mean the call failed.
            int result = ExecuteNonQuery("GCUSP_DeleteAllProductSubscriptionDiscounts");
            return result > 0;
        }

        /// <summary>
        /// Appends one SubscriptionTypesDiscount per row to the caller's list without clearing it
        /// first. Every named column must exist in dt, because DataRow's indexer throws
        /// ArgumentException for an unknown column name.
        /// </summary>
        public void DatatableToSubscriptionTypeDiscounts(DataTable dt, List<SubscriptionTypesDiscount> records)
        {
            if (dt != null && dt.Rows.Count > 0)
            {
                SubscriptionTypesDiscount subscriptionTypesDiscount;
                foreach (DataRow row in dt.Rows)
                {
                    subscriptionTypesDiscount = new SubscriptionTypesDiscount();
                    subscriptionTypesDiscount.Id = row["ID"].ToInt();
                    // Null text columns become empty strings rather than null, unlike
                    // GetSubsTypeDiscountsWithPaging, which keeps them null.
                    subscriptionTypesDiscount.SubTypeID = row["SubTypeID"].IsNotNull() ? row["SubTypeID"].ToString() : string.Empty;
                    subscriptionTypesDiscount.SiteID = row["SiteID"].IsNotNull() ? row["SiteID"].ToString() : string.Empty;
                    subscriptionTypesDiscount.AppID = row["AppID"].IsNotNull() ? row["AppID"].ToString() : string.Empty;
                    subscriptionTypesDiscount.AppIDs = row["AppIDs"].IsNotNull() ? row["AppIDs"].ToString() : string.Empty;
                    subscriptionTypesDiscount.StartDate = row["StartDate"].ToValue<DateTime?>(null);
                    subscriptionTypesDiscount.EndDate = row["EndDate"].ToValue<DateTime?>(null);
                    subscriptionTypesDiscount.DiscountTypeIntroductory = row["DiscountTypeIntroductory"].IsNotNull()?row["DiscountTypeIntroductory"].ToString():string.Empty;
                    // A null discount value defaults to 0.00.
                    subscriptionTypesDiscount.DiscountTypeIntroValue = row["DiscountTypeIntroValue"].IsNotNull() ? row["DiscountTypeIntroValue"].ToValue(0.00m) : 0.00m;
                    subscriptionTypesDiscount.DiscountTypeRegular = row["DiscountTypeRegular"].IsNotNull() ? row["DiscountTypeRegular"].ToString() : string.Empty;
                    subscriptionTypesDiscount.DiscountTypeRegularValue = row["DiscountTypeRegularValue"].IsNotNull() ? row["DiscountTypeRegularValue"].ToValue(0.00m) : 0.00m;
                    subscriptionTypesDiscount.DiscountTypeOneOff = row["DiscountTypeOneOff"].IsNotNull() ? row["DiscountTypeOneOff"].ToString() : string.Empty;
                    subscriptionTypesDiscount.DiscountTypeOneOffValue = row["DiscountTypeOneOffValue"].IsNotNull() ? row["DiscountTypeOneOffValue"].ToValue(0.00m) : 0.00m;
                    subscriptionTypesDiscount.DiscountUntilUnit = row["DiscountUntilUnit"].ToInt();
                    subscriptionTypesDiscount.Reason = row["Reason"].IsNotNull()?row["Reason"].ToString():string.Empty;
                    // NearestToValue defaults to 0.01, not zero, when the column is null; the
                    // paging mapper uses 0 instead.
                    subscriptionTypesDiscount.NearestToValue = row["NearestToValue"].IsNotNull() ? row["NearestToValue"].ToValue(0.01m) : 0.01m;
                    subscriptionTypesDiscount.IsActive = row["IsActive"].ToBool();
                    subscriptionTypesDiscount.IsPerpetual = row["IsPerpetual"].ToBool();
                    subscriptionTypesDiscount.OverrideWebPromotion = row["OverrideWebPromotion"].ToBool();
                    subscriptionTypesDiscount.DiscountText = row["DiscountText"].IsNotNull() ? row["DiscountText"].ToString() : string.Empty;
                    subscriptionTypesDiscount.DiscountBanner = row["DiscountBanner"].IsNotNull() ? row["DiscountBanner"].ToString() : string.Empty;
                    subscriptionTypesDiscount.DiscountSecondLanguageText = row["DiscountSecondLanguageText"].IsNotNull() ? row["DiscountSecondLanguageText"].ToString() : string.Empty;
                    subscriptionTypesDiscount.SubStartDate = row["SubStartDate"].ToValue<DateTime?>(null);
                    // An empty AppIDs falls back to the single AppID. For example, AppIDs null
                    // with AppID "A1" gives AppIDs "A1", so readers can rely on AppIDs alone.
                    if (string.IsNullOrEmpty(subscriptionTypesDiscount.AppIDs)) subscriptionTypesDiscount.AppIDs = subscriptionTypesDiscount.AppID;
                    records.Add(subscriptionTypesDiscount);
                }
            }
        }
        
        /// <summary>
        /// Runs the same search procedure as GetSubscriptionTypesDiscounts but returns the raw
        /// DataTable. Criteria must not be null, because SetCriteria reads criteria.Id straight
        /// away.
        /// </summary>
        public DataTable GetSubscriptionTypesDiscountsTable(SubscriptionTypesDiscount criteria)
        {
            SetCriteria(criteria);
            return base.ExecuteDataTable("GCUSP_GetSubscriptionTypesDiscounts", CommandType.StoredProcedure);

        }

        /// <summary>
        /// Fetches one page of discounts for a SubTypeID. Page number, page size, sort column and
        /// sort direction are passed as plain integers whose meaning is set by the search
        /// procedure. SubStartDate and OverrideWebPromotion are not read from this result.
        /// </summary>
        public List<SubscriptionTypesDiscount> GetSubsTypeDiscountsWithPaging(String subsTypeGroupId, int pageNumber, int pageSize, Int32 sortBy, Int32 sortOrder, bool matchExact)
        {
            // Reset the parameters
            ResetParameters();

            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, subsTypeGroupId);
            SetInputParameter("@SortBy", SqlDbType.Int, sortBy);
            SetInputParameter("@SortOrder", SqlDbType.Int, sortOrder);
            SetInputParameter("@PageNo", SqlDbType.Int, pageNumber);
            SetInputParameter("@PageSize", SqlDbType.Int, pageSize);
            // GetSubsTypeDiscountsCount takes the same SubTypeID and matchExact pair, so a caller
            // can combine the two to get a total and its pages.
            SetInputParameter("@MatchExact", SqlDbType.Bit, matchExact);

            DataTable resultDt = base.ExecuteDataTable("GCUSP_SearchSubsTypeDiscounts", CommandType.StoredProcedure);

            var oResultsCollection = new List<SubscriptionTypesDiscount>();
            // The column names here are upper case. DataRow lookup falls back to case-insensitive
            // matching, so they still resolve against mixed-case columns. Null text stays null,
            // null numbers become 0, and a null IsActive stays null.
            foreach (DataRow row in resultDt.Rows)
            {
                var subsTypeDiscount = new SubscriptionTypesDiscount
                {
                    Id = row["ID"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["ID"]),
                    SubTypeID = row["SUBTYPEID"] == DBNull.Value ? null : Convert.ToString(row["SUBTYPEID"]),
                    SiteID = row["SITEID"] == DBNull.Value ? null : Convert.ToString(row["SITEID"]),
                    AppID = row["APPID"] == DBNull.Value ? null : Convert.ToString(row["APPID"]),
                    AppIDs = row["APPIDS"] == DBNull.Value ? null : Convert.ToString(row["APPIDS"]),
                    StartDate = row["STARTDATE"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["STARTDATE"]),
                    EndDate = row["ENDDATE"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(row["ENDDATE"]),
                    IsActive = row["ISACTIVE"] == DBNull.Value ? (bool?)null : Convert.ToBoolean(row["ISACTIVE"]),
                    DiscountTypeRegular = row["DISCOUNTTYPEREGULAR"] == DBNull.Value ? null : Convert.ToString(row["DISCOUNTTYPEREGULAR"]),
                    DiscountTypeRegularValue = row["DISCOUNTTYPEREGULARVALUE"] == DBNull.Value ? 0 : Convert.ToDecimal(row["DISCOUNTTYPEREGULARVALUE"]),
                    DiscountTypeIntroductory = row["DISCOUNTTYPEINTRODUCTORY"] == DBNull.Value ? null : Convert.ToString(row["DISCOUNTTYPEINTRODUCTORY"]),
                    DiscountTypeIntroValue = row["DISCOUNTTYPEINTROVALUE"] == DBNull.Value ? 0 : Convert.ToDecimal(row["DISCOUNTTYPEINTROVALUE"]),
                    DiscountTypeOneOff = row["DISCOUNTTYPEONEOFF"] == DBNull.Value ? null : Convert.ToString(row["DISCOUNTTYPEONEOFF"]),
                    DiscountTypeOneOffValue = row["DISCOUNTTYPEONEOFFVALUE"] == DBNull.Value ? 0 : Convert.ToDecimal(row["DISCOUNTTYPEONEOFFVALUE"]),
                    DiscountUntilUnit = row["DISCOUNTUNTILUNIT"] == DBNull.Value ? 0: Convert.ToInt32(row["DISCOUNTUNTILUNIT"]),
                    NearestToValue = row["NEARESTTOVALUE"] == DBNull.Value ? 0 : Convert.ToDecimal(row["NEARESTTOVALUE"]),
                    Reason = row["REASON"] == DBNull.Value ? null : Convert.ToString(row["REASON"]),
                    IsPerpetual = (row["ISPERPETUAL"] != DBNull.Value) && Convert.ToBoolean(row["ISPERPETUAL"]),
                    DiscountText = row["DISCOUNTTEXT"] == DBNull.Value ? null : Convert.ToString(row["DISCOUNTTEXT"]),
                    DiscountBanner = row["DISCOUNTBANNER"] == DBNull.Value ? null : Convert.ToString(row["DISCOUNTBANNER"]),
                    DiscountSecondLanguageText = row["DISCOUNTSECONDLANGUAGETEXT"] == DBNull.Value ? null : Convert.ToString(row["DISCOUNTSECONDLANGUAGETEXT"])
                };

                oResultsCollection.Add(subsTypeDiscount);
            }

            return oResultsCollection;
        }

        /// <summary>
        /// Returns the number of matches for the same SubTypeID and matchExact filter that the
        /// paging call uses.
        /// </summary>
        public int GetSubsTypeDiscountsCount(String subsTypeId, bool matchExact)
        {
            // Reset the parameters
            ResetParameters();

            SetInputParameter("@SubTypeID", SqlDbType.NVarChar, subsTypeId);
            SetInputParameter("@MatchExact", SqlDbType.Bit, matchExact);

            // Convert.ToInt32 gives 0 for a null scalar but throws InvalidCastException for
            // DBNull.
            int recCount = Convert.ToInt32(ExecuteScalar("GCUSP_SearchSubDisountsCount"));
            return recCount;
        }

        /// <summary>
        /// Set the status of the subscription type discount as Active or not.
        /// </summary>
        /// <param name="subTypeDiscountId">Subscription type discount Id.</param>
        /// <param name="isActive">Specifies if the record is to be marked as active or not.</param>
        /// <returns>Value - True if the status was successfully applied.</returns>
        public Boolean SetStatusOfSubscriptionTypeDiscount(Int32 subTypeDiscountId, Boolean isActive)
        {
            // Starts as false, so a null or DBNull scalar is reported as failure.
            Boolean success = false;

            // Reset the parameters
            ResetParameters();

            SetInputParameter("@Id", SqlDbType.Int, subTypeDiscountId);
            SetInputParameter("@IsActive", SqlDbType.Bit, isActive);

            Object obj = ExecuteScalar("GCUSP_SetSubscriptionTypesDiscountsStatus");

            if (obj != null && obj != DBNull.Value)
            {
                // This is a direct unbox, so the scalar must be exactly an Int32; a decimal or
                // bigint result throws InvalidCastException instead of being converted.
                success = (Int32)obj > 0;
            }

            // Return the result
            return success;
        }

        private void SetCriteria(SubscriptionTypesDiscount criteria)
        {
            if (criteria.Id.HasValue)
            {
                SetInputParameter("@SubTypeDiscountID", SqlDbType.Int, criteria.Id.Value);
            }
            if (!String.IsNullOrEmpty(criteria.SubTypeID))
            {
                SetInputParameter("@SubTypeID", SqlDbType.NVarChar, criteria.SubTypeID);
            }
            if (!String.IsNullOrEmpty(criteria.AppID))
            {
                SetInputParameter("@AppID", SqlDbType.NVarChar, criteria.AppID);
            }
            if (criteria.StartDate.HasValue)
            {
                SetInputParameter("@StartDate", SqlDbType.DateTime, criteria.StartDate.Value);
            }
            if (criteria.EndDate.HasValue)
            {
                SetInputParameter("@EndDate", SqlDbType.DateTime, criteria.EndDate.Value);
            }
            if (criteria.IsActive.HasValue)
            {
                SetInputParameter("@IsActive", SqlDbType.Bit, criteria.IsActive.Value);
            }
            if (criteria.IncludePromotions.HasValue)
            {
                SetInputParameter("@IncludePromotions", SqlDbType.Bit, criteria.IncludePromotions.Value);
            }
        }
    }
}
