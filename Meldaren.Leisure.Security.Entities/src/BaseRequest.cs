/*
 * Carries the caller context shared by every request message: the calling application, user, auth
 * token and client machine details, each exposed as a serializable data contract member. Request
 * types derive from it and add their own fields. The constructors only prefill subsets of these
 * properties and leave the rest at null or false.
 */
using System;
using System.Runtime.Serialization;

namespace Meldaren.Leisure.Security.Entities
{
    [DataContract]
    public class BaseRequest
    {
        #region Public Properties

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Nullable, so a request can be sent with no token at all; LoginRequest's user name and
        /// password constructor passes null here.
        /// </summary>
        [DataMember]
        public Guid? AuthToken { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public string PCID { get; set; }

        [DataMember]
        public bool IgnoreAppNameForPermission { get; set; }

        #endregion

        #region Constructors

        public BaseRequest()
        {
        }

        public BaseRequest(string applicationName, Guid? authToken)
        {
            this.ApplicationName = applicationName;
            this.AuthToken = authToken;
        }

        public BaseRequest(string applicationName, string userName, Guid? authToken)
        {
            this.ApplicationName = applicationName;
            this.UserName = userName;
            this.AuthToken = authToken;
        }

        public BaseRequest(string applicationName, string userName, Guid? authToken, string ipAddress, string pcID)
        {
            this.ApplicationName = applicationName;
            this.UserName = userName;
            this.AuthToken = authToken;
            this.IPAddress = ipAddress;
            this.PCID = pcID;
        }

        #endregion
    }
}
