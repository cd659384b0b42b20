using System.Collections.Generic;
using System.Linq;

namespace MeldaRen.Core.Buisness.EntryPoint
{
    /// <summary>
    /// Represents a list of site's that the performing site, and its nested restrictions and infringements BLLs, test against
    /// </summary>
    public class SiteInfringement
    {
        private Dictionary<string, bool> _siteList;
        public Dictionary<string, bool> SiteList
        {
            get { return _siteList; }
            set { _siteList = value; }
        }

        private string _lastUsedSite;

        /// <summary>
        /// The amount of sites in _siteList
        /// </summary>
        public int Count
        {
            get { return _siteList.Count; }
        }

        /// <summary>
        /// Initialiser
        /// </summary>
        public SiteInfringement() : base()
        {
            _siteList = new Dictionary<string, bool>();

            Reset();
        }

        public void AddSiteCharge(string siteId, bool isChargeInfringement)
        {
            siteId = siteId.ToUpper();

            // Removing first lets a repeat site overwrite its flag where Add alone would throw on
            // a duplicate key.
            RemoveSiteCharge(siteId);
            _siteList.Add(siteId, isChargeInfringement);
            _lastUsedSite = siteId;
        }

        /// <summary>
        /// Remove a site from the list, if it is currently in the list
        /// </summary>
        /// <param name="siteId"></param>
        public void RemoveSiteCharge(string siteId)
        {
            siteId = siteId.ToUpper();

            if (_siteList.Keys.Contains(siteId))
                _siteList.Remove(siteId);
        }

        /// <summary>
        /// Keeps only the given site and makes it the last used site. If it is absent, every site
        /// is cleared but the last used site is left unchanged.
        /// </summary>
        public void ClearSitesExcept(string siteId)
        {
            siteId = siteId.ToUpper();

            KeyValuePair<string, bool> detachedSite = new KeyValuePair<string, bool>();
            if (_siteList.ContainsKey(siteId))
                detachedSite = _siteList.Where(site => site.Key.Equals(siteId)).First();
            _siteList.Clear();
            // A default pair has a null key, which marks that the site was not found.
            if (!string.IsNullOrEmpty(detachedSite.Key))
            {
                _siteList.Add(detachedSite.Key, detachedSite.Value);
                _lastUsedSite = detachedSite.Key;
            }
        }

        public bool IsChargeInfringement()
        {
            return IsChargeInfringement(false);
        }

        public bool IsChargeInfringement(string siteId)
        {
            siteId = siteId.ToUpper();
            if (_siteList.ContainsKey(siteId))
                return _siteList.Where(site => site.Key.Equals(siteId)).First().Value;
            else return false;
        }

        /// <summary>
        /// Is it a charge infringement?
        /// </summary>
        /// <param name="getAverage">True to get, as the record suggests, a charge infringement, if only one line in the application determines such.
        /// False will return the last used site (via <see cref="IsChargeInfringement(string)"/> and <see cref="_lastUsedSite"/></param>
        /// <returns></returns>
        public bool IsChargeInfringement(bool getAverage)
        {
            if (!getAverage)
                return IsChargeInfringement(_lastUsedSite);

            // With averaging, any site flagged as a charge makes the result true.
            return _siteList.ContainsValue(true);
        }

        public void Reset()
        {
            _siteList.Clear();
            _lastUsedSite = string.Empty;
        }
    }
}
