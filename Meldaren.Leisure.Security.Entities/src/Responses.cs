/*
 * Defines response messages that extend BaseResponse with a payload. The payload is either a list
 * of site groups or third-party systems, or a SuccessFailure result for the cleanup and commit
 * operations. Each list response has a parameterless constructor that starts with an empty list
 * and another that stores the caller's list reference.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Meldaren.Leisure.Security.Entities.Base;

namespace Meldaren.Leisure.Security.Entities
{
    #region AllSiteGroups

    [DataContract]
    public class AllSiteGroupsResponse : BaseResponse
    {
        [DataMember]
        public List<SiteGroup> AllSiteGroups { get; set; }

        /// <summary>
        /// Starts with an empty list, so code can add items without a null check. The list-taking
        /// constructor stores the reference it is given, without copying, and keeps null as null.
        /// </summary>
        public AllSiteGroupsResponse() { AllSiteGroups = new List<SiteGroup>(); }
        public AllSiteGroupsResponse(List<SiteGroup> siteGroups) { AllSiteGroups = siteGroups; }
    }


    #endregion

    #region "ThirdPartySystemResponse Requests/Responses"

    [DataContract]
    public class AllThirdPartySystemResponse : BaseResponse
    {
        [DataMember]
        public List<ThirdPartySystem> AllSystems { get; set; }

        /// <summary>
        /// Stores the caller's list reference as given, so later changes to that list show up in
        /// the response.
        /// </summary>
        public AllThirdPartySystemResponse(List<ThirdPartySystem> systems) { AllSystems = systems; }
        public AllThirdPartySystemResponse() { AllSystems = new List<ThirdPartySystem>(); }
    }

    #endregion

    #region CleanupUserChanges

    [DataContract]
    public class CleanupUserChangesResponse : BaseResponse
    {
        /// <summary>
        /// The outcome of the operation, carried alongside the inherited Message and ErrorType.
        /// </summary>
        [DataMember]
        public SuccessFailure Result { get; set; }
    }

    #endregion

    #region CommitUserChanges

    [DataContract]
    public class CommitUserChangesResponse : BaseResponse
    {
        [DataMember]
        public SuccessFailure Result { get; set; }
    }
    #endregion
}
