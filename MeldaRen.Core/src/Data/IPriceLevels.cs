/*
 * Declares listing all price levels and setting a site's price level override with a description,
 * returning a bool.
 */
using MeldaRen.Core.HelperClasses;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public interface IPriceLevels
    {
        List<PriceLevelsInfo> GetAllPriceLevels();
        bool SetPriceLevelOverride(string SiteID, string PriceLevel, string Description);
    }
}
