using MeldaRen.Core.Business;

namespace MeldaRen.Core.Data.Map
{
    /// <summary>
    /// Static class the mapping of Site Group To DTO
    /// </summary>
    public static class SiteGroupSitesMap
    {
        public static string SITE_GROUP_ID = "SITEGROUPID";
        public static string SITE_ID = "SITEID";
    }
}
