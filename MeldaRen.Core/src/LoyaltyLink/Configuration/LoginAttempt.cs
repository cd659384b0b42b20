/*
 * Serializable per-site, per-area login-attempt limit. The limit comes from an
 * AllowedLoginAttempts attribute and reads 0 when that attribute is absent. SiteId and AreaId map
 * to child elements.
 */
using System;
using System.Xml.Serialization;

namespace MeldaRen.Core.LoyaltyLink.Configuration
{
    [Serializable]
    public class LoginAttempt
    {
        int _numAllowedLoginAttempts = 0;
        string _siteId;
        string _areaId;

        [XmlAttribute("AllowedLoginAttempts")]
        public int AllowedLoginAttempts
        {
            get { return _numAllowedLoginAttempts; }
            set { _numAllowedLoginAttempts = value; }
        }
        public string SiteId
        {
            get { return _siteId; }
            set { _siteId = value; }
        }

        public string AreaId
        {
            get { return _areaId; }
            set { _areaId = value; }
        }

    }
}
