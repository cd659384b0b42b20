using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// IRestrictionsData provides methods used in retrieving booking restrictions
    /// </summary>
    public interface IRestrictionsData : IBaseDataObject
    {
        /// <summary>
        /// Retrieve all entry point restrictions
        /// </summary>
        /// <param name="siteID">Site ID</param>
        /// <param name="entryPointPrefix">Entry Point Prefix</param>
        /// <returns>List of EntryPointRestrictions</returns>
        List<EntryPointRestrictions> GetRestrictions(string siteID, string entryPointPrefix);

        /// <summary>
        /// Retrieve all the restrictions associated with an entry point Id
        /// </summary>
        /// <param name="entryPointId">entry point Id</param>
        /// <returns>List of EntryPointRestrictions</returns>
        List<EntryPointRestrictions> GetRestrictions(string entryPointId);

        /// <summary>
        /// Gets the profile restrictions 
        /// </summary>
        /// <returns>List of EntryPointProfileRestriction</returns>
        List<EntryPointProfileRestriction> GetProfileRestrictions(string profileId, Constants.RestrictionType? restrictionType, Constants.EntrypointResponse? entrypointResponse);

        /// <summary>
        /// Deletes Profile restrictions
        /// </summary>
        void DeleteProfileRestrictions(string profileId, Constants.RestrictionType restrictionType, Constants.EntrypointResponse entrypointResponse);

        /// <summary>
        /// Deletes Profile restrictions
        /// </summary>
        void DeleteProfileRestrictionsForType(string profileId, Constants.RestrictionType restrictionType);

        /// <summary>
        /// Saves the Entry point Profile restriction / Message
        /// </summary>
        void SaveProfileRestriction(string profileId, string restrictionId, Constants.RestrictionType restrictionType, Constants.EntrypointResponse entrypointResponse);
    }
}
