/*
 * Declares price level lookups: a site's web default, all levels with an optional site filter, and
 * a default id for a site.
 */
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.HelperClasses.Enums;

namespace MeldaRen.Core.Interfaces
{
    public interface IPriceLevels
    {
        string GetWebdefaultpricelevel(string siteId);
        List<HelperClasses.PriceLevelsInfo> GetAllPriceLevels(string siteID = null);
        string GetDefaultPriceLevelId(string siteId);
    }
}
