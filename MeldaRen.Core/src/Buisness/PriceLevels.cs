/*
 * Serves price level lists, either straight from the LINQ to SQL wrapper or through a
 * Data.IPriceLevels object created lazily from the connection settings given to the constructor.
 * Global price level descriptions can be replaced per site. GetAllPriceLevels applies site
 * override descriptions, and GetAllPriceLevelsOverrides returns a full per-site list pairing each
 * global description with its override. GetAllPurchaseAllowedPriceLevels combines the per-product
 * rates of an activity into one list of the price levels that every priced product offers, with
 * their prices summed. Several methods build a DbPriceLevels with its parameterless constructor
 * and so ignore the stored connection settings.
 */
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data.LinqToSql;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Transport.QueryObjects;

namespace MeldaRen.Core.Buisness
{
    public class PriceLevels : MeldaRen.Core.Interfaces.IPriceLevels
    {
        public PriceLevels()
        {

        }

        /// <summary>
        /// Connection settings kept for creating DbPriceLevels objects; a null _serverName means
        /// the parameterless DbPriceLevels constructor is used instead.
        /// </summary>
        private string _dbName = null;
        private string _serverName = null;
        private string _userId = null;
        private string _password = null;
        private bool _useTrustedSecurity = false;
        private string _applicationName = null;

        public PriceLevels(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Creates the data object on first use and caches it in PriceLevelsData. A value assigned
        /// to that property beforehand is used as is, and the connection fields are then not read
        /// here.
        /// </summary>
        internal Data.IPriceLevels GetPriceLevelsData()
        {
            if (PriceLevelsData == null)
            {
                if (_serverName == null)
                {
                    PriceLevelsData = new Data.DbPriceLevels();
                }
                else
                {
                    PriceLevelsData = new Data.DbPriceLevels(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            return PriceLevelsData;
        }

        /// <summary>
        /// Settable so another Data.IPriceLevels implementation can be supplied before first use;
        /// GetAllPurchaseAllowedPriceLevels casts it to Data.DbPriceLevels to reach per-product
        /// rates.
        /// </summary>
        public Data.IPriceLevels PriceLevelsData { get; set; }

        /// <summary>
        /// Reads every price level row through a new DataWrapper, with no filter and without the
        /// stored connection settings.
        /// </summary>
        public List<PriceLevel> GetPriceLevels()
        {
            Data.LinqToSql.DataWrapper data = new DataWrapper();

            var results = from pl in data.PriceLevels
                          select pl;

            return results.ToList();
        }

        public List<Core.HelperClasses.PriceLevelsInfo> GetAllArchivablePriceLevels() 
        {
            return new Data.DbPriceLevels().GetAllArchivablePriceLevels();
        }
        
        public List<PriceLevelsInfo> GetAllPriceLevels(string siteID = null)
        {
            Data.IPriceLevels priceLevelsData = GetPriceLevelsData();

            List<PriceLevelsInfo> priceLevelInfo = priceLevelsData.GetAllPriceLevels();

            // With no site, the global descriptions are returned unchanged.
            if (! string.IsNullOrEmpty(siteID))
            {
                // The override lookup uses a new DbPriceLevels built from the same settings as
                // GetPriceLevelsData, not PriceLevelsData itself.
                Data.DbPriceLevels overrideData = _serverName == null ? new Data.DbPriceLevels() : new Data.DbPriceLevels(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                List<PriceLevelsInfoOverride> priceLevelOverride = overrideData.GetPriceLevelOverrides(siteID);
                for (int cCount = 0; cCount < priceLevelInfo.Count; cCount ++)
                {
                    // Only a non-empty override replaces the description. For example, a level
                    // whose site override is an empty string keeps its global description.
                    if (priceLevelOverride.Any(a => a.ID == priceLevelInfo[cCount].ID && ! string.IsNullOrEmpty(a.DescriptionOverride)))
                    {
                        priceLevelInfo[cCount].Description = priceLevelOverride.First(a => a.ID == priceLevelInfo[cCount].ID).DescriptionOverride;
                    }
                }
            }
            return priceLevelInfo;
        }

        public string GetDefaultPriceLevelId(string siteId)
        {
            return new Data.DbPriceLevels().GetDefaultPriceLevelId(siteId);
        }
        public string GetWebdefaultpricelevel(string siteId)
        {
            return new Data.DbPriceLevels().GetWebdefaultpricelevel(siteId);
        }

        public List<PriceLevelsInfoOverride> GetAllPriceLevelsOverrides(string siteID = null)
        {
            // Without a site, the raw override rows from the data layer are returned, queried with
            // a null site.
            if (string.IsNullOrEmpty(siteID))
            {
                List<PriceLevelsInfoOverride> priceLevelOverride = new Data.DbPriceLevels().GetPriceLevelOverrides(null);
                return priceLevelOverride;
            }
            else
            {
                List<PriceLevelsInfoOverride> overrides = new List<PriceLevelsInfoOverride>();

                // Start with the full list of price levels and set them all to the global setting, 
                // then we can apply the override settings on top,
                List<PriceLevelsInfo> priceLevels = GetAllPriceLevels();
                // Adds one entry per global price level with an empty DescriptionOverride, so
                // levels lacking a site override still appear in the result.
                foreach (PriceLevelsInfo pli in priceLevels)
                {
                    overrides.Add(new PriceLevelsInfoOverride()
                    {
                        SiteID = siteID,
                        ID = pli.ID,
                        DescriptionOverride = string.Empty,
                        GlobalDescription = pli.Description
                    });
                }

                // Now pick up the override descriptions if there are any.
                List<PriceLevelsInfoOverride> priceLevelOverride = new Data.DbPriceLevels().GetPriceLevelOverrides(siteID);
                for (int cCount = 0; cCount < overrides.Count; cCount ++)
                {
                    // Matches on both site and ID; entries with no matching override keep the
                    // empty override set above.
                    PriceLevelsInfoOverride ploi = priceLevelOverride.Where(d => d.SiteID == siteID && d.ID == overrides[cCount].ID).FirstOrDefault();
                    if (ploi != null)
                    {
                        overrides[cCount].DescriptionOverride = ploi.DescriptionOverride;
                    }
                }

                return overrides;
            }
        }

        /// <summary>
        /// Writes each entry with its own SetPriceLevelOverride call, in list order; an empty list
        /// writes nothing.
        /// </summary>
        public void SetPriceLevelDescriptionOverrides(List<PriceLevelsInfoOverride> infoOverrides)
        {
            Data.IPriceLevels priceLevelsData = GetPriceLevelsData();

            foreach (PriceLevelsInfoOverride ploi in infoOverrides)
            {
                priceLevelsData.SetPriceLevelOverride(ploi.SiteID, ploi.ID, ploi.DescriptionOverride);
            }
        }

        public List<PriceLevelsByProductId> GetAllPurchaseAllowedPriceLevels(GetAllPriceLevelsPurchaseAllowedRequest productDetailsRequest)
        {
            var priceLevelsData = GetPriceLevelsData();
            // Cast to the concrete class, which provides GetAllPriceLevelsByProductId.
            var dbPriceLevel = priceLevelsData as Data.DbPriceLevels;
            
            ActivityDetails activityDetails = new ActivityDetails(productDetailsRequest.ActivityId);

            var pricedProducts = activityDetails.GetPricedProducts();
            List<PriceLevelsByProductId> priceLevelDetails = null;
            var productBL = new Product();
            bool isFirsttime = true;
            
            // The first product's rates seed the result, and each later product adds its price to
            // levels already present. The RemoveAll after the inner loop then drops levels that
            // product lacks. Example: product A gives L1 at 10 and L2 at 5, and product B gives L1
            // at 3 and L3 at 4; the result holds only L1, at 13.
            foreach (var pricedProduct in pricedProducts)
            {
                // The product's time band for the member's price level, activity start time and
                // site decides which rates are read next.
                var productDetails = productBL.GetProductDetailsByPricelevel(pricedProduct.ProductID,productDetailsRequest.MemberPriceLevel, productDetailsRequest.ActivityStartDateTime, productDetailsRequest.SiteId);

                List<PriceLevelsByProductId> priceLevelRates = dbPriceLevel.GetAllPriceLevelsByProductId(pricedProduct.ProductID, productDetails.TimeBandID, productDetailsRequest.SiteId);
                if (isFirsttime)
                {
                    // The first product's list becomes the result itself and is changed in place
                    // from here on.
                    priceLevelDetails = priceLevelRates;
                    isFirsttime = false;
                }
                else
                {
                    var PriceLevelDetailOrgList = priceLevelDetails;
                    foreach (var priceLevels in priceLevelRates)
                    {
                        var priceLevelDetail = PriceLevelDetailOrgList.FirstOrDefault(p => p.PriceLevelID == priceLevels.PriceLevelID);
                        if (priceLevelDetail != null)
                        {
                            priceLevelDetails.First(p => p.PriceLevelID == priceLevelDetail.PriceLevelID).Price += priceLevels.Price;
                        }
                        else
                        {
                            if (!priceLevelDetails.Any(p => p.PriceLevelID == priceLevels.PriceLevelID))
                            {
                                priceLevelDetails.RemoveAll(p => p.PriceLevelID == priceLevels.PriceLevelID);
                            }
                        }
                    }
                    // Keeps only the levels present in the current product's rates, so the result
                    // is the set of levels shared by every product so far.
                    priceLevelDetails.RemoveAll(p => !priceLevelRates.Any(r => r.PriceLevelID == p.PriceLevelID));
                }
            }
            // priceLevelDetails is null when the activity has no priced products. Otherwise,
            // levels with a NonMembersInd of 0 are removed before returning.
            if (priceLevelDetails != null)
            {
                priceLevelDetails.RemoveAll(p => p.NonMembersInd == 0);
            }
            return priceLevelDetails;
        }
    }
}
