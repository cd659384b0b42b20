/*
 * Serializable login settings made of a user name, an application ID and an area ID. UserName
 * starts as an empty string, while AppId and AreaId start null.
 */
using System;
using System.Xml.Serialization;

namespace MeldaRen.Core.LoyaltyLink.Configuration
{
    [Serializable]
    public class LoginSettings
    {
        string _userName = string.Empty;
        [XmlAttribute("AppId")]
        string _appId;
        string _areaId;

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }
        public string AppId
        {
            get { return _appId; }
            set { _appId = value; }
        }
        public string AreaId
        {
            get { return _areaId; }
            set { _areaId = value; }
        }
    }
}
