/*
 * Wraps a list of site ID entries for a search, each entry holding a single string ID.
 */
namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class SearchSites
    {
        public List<SiteIDs> SiteID { get; set; }
    }
    public class SiteIDs
    {
        public string SiteID { get; set; }
    }  
}
