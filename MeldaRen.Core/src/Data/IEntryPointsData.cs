/*
 * Declares access-control entry point storage. It covers retrieving entry points by id, by site
 * and prefix, or by barrier device, and recording attendance. It also covers checking activity
 * restrictions for a member or booking, and paged search and edit of entry points and their
 * profiles. Entry points and profiles are keyed by string identifiers.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Data
{
    public interface IEntryPointsData
        : IBaseDataObject
    {
        /// <summary>
        /// Retrieves the definition of an Entry Point from the D/B
        /// </summary>
        /// <param name="entryPointId">Identifier for the required Entry Point</param>
        /// <returns>Entry Point Details</returns>
        EntryPointDetails Retrieve(string entryPointId); 
        /// <summary>
        /// Overload of the id lookup that adds a slipstreamProfile flag.
        /// </summary>
        EntryPointDetails Retrieve(string entryPointId, bool slipstreamProfile); 
        /// <summary>
        /// Looks up by site and prefix instead of entry point id. Both arguments are strings here,
        /// whereas RetrieveByPrefixAndSlaveNo takes the prefix as an int.
        /// </summary>
        EntryPointDetails Retrieve(string siteID, string entryPointPrefix);
        void RecordAttendance(string entryPointId, int memberId);
        /// <summary>
        /// Overload that also takes the card identifier.
        /// </summary>
        void RecordAttendance(string entryPointId, int memberId, string CardId);
        List<string> GetRestrictionID(string entryPointId, RestrictionType restrictionType);
        /// <summary>
        /// The grace periods are ints, and currentTime is passed in explicitly, so the caller
        /// supplies the moment the check is made against. The booking-reference variant below has
        /// the same shape.
        /// </summary>
        bool CheckActivityRestrictions(int memberId, string entryPointId, int entryGracePeriod, int exitGracePeriod, DateTime currentTime);
        /// <param name="bookingRef">This is the Booking reference for which you want to check the activity restriction</param>
        bool CheckActivityRestrictionsByBookingRef(int bookingRef, string entryPointId, int entryGracePeriod, int exitGracePeriod, DateTime currentTime);

        /// <summary>
        /// Takes an array of ids and a maximum, and returns a string rather than a bool or list.
        /// </summary>
        string ValidateEntryPointsAsString(string[] entrypointIds, int maximum);

        #region Profiles

        /// <summary>
        /// Returns a string for a numeric swipe prefix and slave number. The next overload adds a
        /// site id.
        /// </summary>
        string RetrieveByPrefixAndSlaveNo(int swipePrefix, int slaveNo);
        string RetrieveByPrefixAndSlaveNo(int swipePrefix, int slaveNo, string siteId);
        List<EntryPointProfile> RetrieveProfiles(string profileId);
        void DeleteProfile(string profileId);
        /// <summary>
        /// Paged search in which pageNumber and pageSize select the page and sortBy and sortOrder
        /// are ints. GetEntryPointProfilesCount, called with the same search and entryPointID,
        /// gives the matching total for paging.
        /// </summary>
        List<EntryPointProfile> SearchEntryPointProfiles(int pageNumber, int pageSize, int sortBy, int sortOrder, string search, string entryPointID);
        int GetEntryPointProfilesCount(string search, string entryPointID);
        void UpdateProfile(EntryPointProfile profile);
        /// <summary>
        /// Associates a profile with one entry point. RemoveProfileFromEntryPoints takes only the
        /// profile id.
        /// </summary>
        void UpdateEntryPointWithProfile(string entryPointId, string profileId);
        void RemoveProfileFromEntryPoints(string profileId);

        #endregion

        #region EntryPoint        
        List<EntryPointDetail> GetEntryPointsForProfile(string profileId);
        
        /// <summary>
        /// Count counterpart of SearchEntryPoints with the same search, site and swipe prefix
        /// filters, used to work out page totals.
        /// </summary>
        int GetEntryPointsCount(string search, string siteId, string swipePrefix);
        List<EntryPointDetail> SearchEntryPoints(int pageNumber, int pageSize, int sortBy, int sortOrder, string search, string siteId, string swipePrefix);
        /// <summary>
        /// Unlike the void profile delete, returns a bool.
        /// </summary>
        bool DeleteEntryPoint(string entryPointId);
        void UpdateEntryPoint(EntryPointDetails entryPoint);

        List<int> GetAvailableEntryPointPrefixes(string siteId, string entryPointId);
        /// <summary>
        /// The prefix is a string here, while GetAvailableEntryPointPrefixes returns ints. The
        /// slave number is part of the uniqueness check.
        /// </summary>
        bool CheckEntryPointPrefixIsUnique(string siteId, string entryPointId, string prefix, int slaveNumber);

        #endregion

        #region BarrierDevice
        /// <summary>
        /// Returns every entry point detail matching the given BarrierDevice value.
        /// </summary>
        List<EntryPointDetails> RetrieveByType(BarrierDevice device);
        #endregion BarrierDevice
    }
}
