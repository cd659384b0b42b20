/*
 * Turns product rows from an IProductData source into Product and ProductWithPrice objects,
 * deciding for each row its price type and whether it may be bought. Each public query uses the
 * injected ProductData when there is one, otherwise a fresh default Data.Products for that call
 * alone, while subscription restriction lookups go through GetProductData, which creates and keeps
 * one. The price detail query walks the rows once, applying a gender check and then a subscription
 * check, and loads the member's subscriptions at most once per call. Optional columns are read
 * only when the result table has them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{
	public class ProductsWithPriceDetails : IProductsWithPriceDetails, IBaseDataObject
	{
		#region Constructors
		/// <summary>
		/// Without an IProductData, each query builds a default Data.Products when it runs.
		/// </summary>
		public ProductsWithPriceDetails(bool isInFringe)
		{
			_isInFringe = isInFringe;
		}

		/// <summary>
		/// Supplying productData makes every query, and ServerName and DbName, use that instance.
		/// </summary>
		public ProductsWithPriceDetails(bool isInFringe, IProductData productData)
		{
			_isInFringe = isInFringe;
			ProductData = productData;
		}

		#endregion

		#region Fields

		/// <summary>
		/// When true, every row that has a price level gets InfringmentPrice, whatever level was
		/// requested.
		/// </summary>
		private bool _isInFringe = false;
		/// <summary>
		/// Connection settings read by GetProductData: a null _serverName selects the default
		/// Data.Products constructor, otherwise all six values are passed on.
		/// </summary>
		private string _dbName;
		private string _serverName;
		private string _userId;
		private string _password;
		private bool _useTrustedSecurity;
		private string _applicationName;

		internal IProductData ProductData;

		#endregion

		#region DataBase Info

		/// <summary>
		/// Returns null rather than creating a data object when ProductData has not been set, and
		/// so does DbName.
		/// </summary>
		public string ServerName
		{
			get 
			{
				return ProductData == null ? null : ProductData.ServerName; 
			}
		}

		public string DbName
		{
			get
			{
				return ProductData == null ? null : ProductData.DbName;
			}
		}

		#endregion

		#region Get ProductData Class

		public IProductData GetProductData()
		{
			// Creates the data object on first use and stores it in ProductData, so later calls,
			// ServerName and DbName all see the same instance.
			return ProductData ?? (ProductData = _serverName == null ? new Data.Products() : new Data.Products(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName));
		}

		#endregion Get ProductData Class

		#region Get Product Details

		/// <summary>
		/// Returns the list of Product with Prices of given prodouct Ids with order same as the given Ids.
		/// </summary>
        public IList<Product.ProductWithPrice> GetMultipleProductsPriceDetail(int memberID, List<string> productIDs, string priceLevelID, DateTime selectedDateTime, string siteID, ApplicationFacingType facingType = ApplicationFacingType.MemberFacing)
		{
            // A fresh Data.Products made here is not stored in ProductData, unlike the one from
            // GetProductData.
            var productData = ProductData ?? new Data.Products();
		    DataTable dataTable = productData.GetMultipleProductsPriceDetail(memberID, productIDs, priceLevelID, selectedDateTime, siteID);

            // A null table gives null rather than an empty list; a table with no rows gives an
            // empty list.
            if (dataTable == null)
				return null;

			List<Product.ProductWithPrice> products = new List<Product.ProductWithPrice>();

			// Both values live outside the loop, so a row whose Restrictentryind is true keeps the
			// level and price type of the last unrestricted row before it; if no such row came
			// first, the level stays empty and the type stays NotSet.
			PriceTypes priceType = PriceTypes.NotSet;
			string calculatedPriceLevel = string.Empty;

            MeldaRen.Core.Business.Subscriptions memberSubscriptions = null;

            foreach (DataRow drow in dataTable.Rows)
			{
				string productId = Convert.ToString(drow["ProductId"]);

				string productDescription = string.Empty;
				if (drow["productDescription"] != DBNull.Value)
					productDescription = Convert.ToString(drow["productDescription"]);

				if (!Convert.ToBoolean(drow["Restrictentryind"]))
					calculatedPriceLevel = Convert.ToString(drow["PriceLevelID"]);

				if (!string.IsNullOrEmpty(calculatedPriceLevel))
				{
					if (_isInFringe)
						priceType = PriceTypes.InfringmentPrice;
					else
					{
						// Compares by lowercasing both sides, e.g. level "GOLD" against requested
						// "gold" gives StandardPrice and against "std" gives OverridePrice;
						// priceLevelID must not be null here or ToLower throws.
						if (calculatedPriceLevel.ToLower() == priceLevelID.ToLower())
							priceType = PriceTypes.StandardPrice;
						else
							priceType = PriceTypes.OverridePrice;
					}
				}

                bool purchaseAllowed = Convert.ToBoolean(drow["PurchaseAllowedInd"]);
                string restrictionReason = null;

                // Gender is checked only for a member ID above zero; the row's RestrictGender and
                // GenderOfMember bytes are cast to their enums and judged together with
                // facingType.
                if (memberID > 0)
                {
                    RestrictGender restrictGender = (RestrictGender)Convert.ToByte(drow["RestrictGender"]);
                    GenderType genderOfMember = (GenderType)Convert.ToByte(drow["GenderOfMember"]);
                    if (!SlotWorkHelper.IsValidGender(restrictGender, genderOfMember, facingType))
                    {
                        purchaseAllowed = false;
                        restrictionReason = "GenderRestriction";
                    }                   
                }

                // The subscription check runs only while purchase is still allowed, so a row that
                // failed the gender check keeps the GenderRestriction reason.
                if (purchaseAllowed)
                {
                    bool hasSubTypeRest = Convert.ToBoolean(drow["HasSubTypeRestrictions"]);
                    if (hasSubTypeRest)
                    {
                        // Member ID 0 can't meet a subscription type restriction, so such rows are
                        // blocked at once without any lookup.
                        if (memberID == 0)
                        {
                            purchaseAllowed = false;
                            restrictionReason = "SubscriptionRestriction";
                        }
                        else
                        {
                            // Subscriptions are loaded on the first row that needs them and reused
                            // for the remaining rows of this call.
                            memberSubscriptions = memberSubscriptions ?? GetMemberSubscriptions(memberID, productData);
                            // Fetched per row, so each restricted product costs one more query.
                            List<string> subRestrictionList = GetSubscriptionRestrictionList(productId);
                            // selectedDateTime is passed as all three dates, so subscription
                            // validity is judged at that single moment.
                            if (!SlotWorkHelper.HasValidSubMatchingRestrictions(SlotWorkHelper.ConvertToValidSubscriptionsForMember(memberSubscriptions, selectedDateTime, selectedDateTime, selectedDateTime),
                                                                                subRestrictionList, selectedDateTime))
                            {
                                purchaseAllowed = false;
                                restrictionReason = "SubscriptionRestriction";
                            }
                        }
                    }
                }

                // A null VariablePriceInd counts as false; the other columns here are converted
                // directly and need values.
                var productWithPrice = new Product.ProductWithPrice
                {
                    ProductID = productId,
                    ProductDescription = productDescription,
                    Price = Convert.ToDecimal(drow["Price"]),
                    IsPurchaseAllowed = purchaseAllowed,
                    IsPriceVariable = (drow["VariablePriceInd"] == DBNull.Value) ? false : Convert.ToBoolean(drow["VariablePriceInd"]),
                    CalculatedPriceLevel = calculatedPriceLevel,
                    PriceType = priceType,
                    TaxCodeId = Convert.ToString(drow["TaxCodeID"]),
                    TaxRate = Convert.ToDecimal(drow["TaxRate"]),
                    TimeBandId = Convert.ToString(drow["TimeBandID"]),
                    TimeBandRestrictentry = Convert.ToBoolean(drow["Restrictentryind"]),
                    RestrictionReason = restrictionReason
                };

                // TypeInd, PriceChange and PriceChangeDate are optional: each is set only if the
                // table has the column and the row's value isn't null, so result sets without them
                // still load.
                if (drow.Table.Columns.Contains("TypeInd") && drow["TypeInd"] != DBNull.Value)
                {
                    productWithPrice.TypeInd = Convert.ToInt32(drow["TypeInd"]);
                }
				
                if (drow.Table.Columns.Contains("PriceChange") && drow["PriceChange"] != DBNull.Value)
                {
					productWithPrice.PriceChange = Convert.ToDecimal(drow["PriceChange"]);
				}
				
				if(drow.Table.Columns.Contains("PriceChangeDate") && drow["PriceChangeDate"] != DBNull.Value)
				{
					productWithPrice.PriceChangeDate = Convert.ToDateTime(drow["PriceChangeDate"]);
				}
				
				// Rows are added in the order the table returns them.
				products.Add(productWithPrice);
			}

			return products;
		}

		/// <summary>
		/// Same null and empty table handling as the price query; a null Description becomes an
		/// empty string.
		/// </summary>
		public IList<Product> GetMultipleProductsDetail(List<string> productIDs)
		{
            var productData = ProductData ?? new Data.Products();
		    DataTable dataTable = productData.GetMultipleProductsDetail(productIDs);

		    if (dataTable == null)
		        return null;

		    List<Product> products = new List<Product>();

		    foreach (DataRow drow in dataTable.Rows)
		    {
		        string productId = Convert.ToString(drow["Id"]);

		        string productDescription = string.Empty;
		        if (drow["Description"] != DBNull.Value)
		            productDescription = Convert.ToString(drow["Description"]);

		        Product product = new Product()
		        {
		            ProductID = productId,
		            ProductDescription = productDescription
		        };

		        products.Add(product);
		    }
		    return products;
		}

		/// <summary>
		/// Collects the subscription type IDs tied to the product; Convert.ToString turns a
		/// database null into an empty string, which the check below skips.
		/// </summary>
		private List<string> GetSubscriptionRestrictionList(string productId)
		{
			List<string> list = new List<string>();
			IProductData productsData = GetProductData();

			DataTable dataTable = productsData.GetProductRestrictions(productId);

			foreach (DataRow drow in dataTable.Rows)
			{
				string strSubscriptionTypeId = Convert.ToString(drow["SubscriptionTypeID"]);

				if (!string.IsNullOrEmpty(strSubscriptionTypeId))
				{
					list.Add(strSubscriptionTypeId);
				}
			}

			return list;
		}

		private MeldaRen.Core.Business.Subscriptions GetMemberSubscriptions(int memberID, IProductData productData)
		{
            // When the product data object is a BaseDataObject, the subscription data is built
            // from it; otherwise the default constructor is used.
            BaseDataObject productDataBase = productData as BaseDataObject;
			ISubscriptionData subscriptionData;
            if (productDataBase == null)
            {
                subscriptionData = new MeldaRen.Core.Data.Subscriptions();
            }
            else
            {
                subscriptionData = new MeldaRen.Core.Data.Subscriptions(productDataBase);
            }
			return new MeldaRen.Core.Business.Subscriptions(memberID, subscriptionData);
		}

        public bool IsProductFromCurrentSiteGroupID(string productId, string siteId)
        {
            // Uses ProductData, or a fresh default Data.Products that is not kept.
            IProductData productData = ProductData ?? new Data.Products();
            return productData.IsProductFromCurrentSiteGroupID(productId, siteId);
        }

        #endregion

        #region Get ProductWithPrice Details

        public Product.ProductWithPrice GetProductByBarCode(String cardId)
        {
            var productData = ProductData ?? new Data.Products();
            DataTable dataTable = productData.GetProductByBarCode(cardId);                   

            // Only the first row is read; a null or empty table returns null, and a missing or
            // null TypeInd becomes 0.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {                
                return new Product.ProductWithPrice()
                {
                    ProductID = dataTable.Rows[0]["Id"].ToString(),
                    ProductDescription = dataTable.Rows[0]["Description"].ToString(),
                    TypeInd = dataTable.Rows[0].Table.Columns.Contains("TypeInd") && dataTable.Rows[0]["TypeInd"] != DBNull.Value ? Convert.ToInt32(dataTable.Rows[0]["TypeInd"]) : 0
                };
            }
            return null;
        }

        #endregion Get ProductWithPrice Details
    }
}
