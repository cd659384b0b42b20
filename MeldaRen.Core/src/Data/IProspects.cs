using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System;
using System.Collections.Generic;
using System.Data;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// IProspects provides various methods dealing with Prospect Management
    /// </summary>
    public interface IProspects : IBaseDataObject
    {
        /// <summary>
        /// Retrieves a Prospects source or sub source text from the Db based on a memberId
        /// </summary>
        /// <param name="memberId">A memberId value to restrict the search by</param>
        /// <param name="source">An out parameter passed back that contains the source name for the prospect</param>
        /// <param name="subSource">An out parameter passed back that contains the sub source name for the prospect</param>
        /// <param name="sourceId">The source id the prospect has been identified with.</param>
        /// <returns>1 if only a source was found, 2 if a source and sub source were found, 0 if no source or sub source were found</returns>
        string GetProspectSourceAndSubSource(int memberId, out string source, out string subSource, out string sourceId);

        /// <summary>
        /// Retrieves the memberNeedsAnalysis from the db based on the memberId provided
        /// </summary>
        /// <param name="memberId">The memberId to restrict the search by</param>
        /// <returns>A datatable containing prospect needs analysis records</returns>
        DataTable GetProspectNeedsAnalysis(int memberId);

        /// <summary>
        /// Updates a prospectNeedsAnalysis record
        /// </summary>
        /// <param name="needAnalysisId">Needs analysis Id</param>
        /// <param name="comments">Comment</param>
        /// <param name="lastActionUserId">Last action User Id</param>
        /// <param name="lastActionDate">Last action Date</param>
        bool UpdateProspectNeedsAnalysis(int needAnalysisId, string comments, string lastActionUserId, DateTime? lastActionDate);

        /// <summary>
        /// Creates a needs-analysis record for a prospect; the dates are nullable, so a missing
        /// date is allowed.
        /// </summary>
        bool InsertProspectNeedsAnalysis(int memberId, string comments, string raisedByUserId, DateTime? raisedDate, string lastActionUserId, DateTime? lastActionDate);

        /// <summary>
        /// Deletes the prospects need analysis 
        /// </summary>
        /// <param name="needAnalysisId">Delete the needAnalysis of 'needAnalysisId' </param>
        /// <returns>Returns true if the Prospect need analysis and its comments deleted successfully</returns>
        bool DeleteProspectNeedsAnalysis(int needAnalysisId);

        /// <summary>
        /// Adds/Updates an interaction to the bookings table
        /// </summary>
        /// <param name="interaction">Insert interaction</param>
        int AddUpdateInteraction(ProspectInteraction interaction, string siteIdForLogging, int pcIdForLogging, bool isAssignToMe = false);

        /// <summary>
        /// Retrieves a prospect interaction by its id
        /// </summary>
        /// <param name="id">The id of the interaction</param>
        /// <returns>The interaction</returns>
        ProspectInteraction GetInteractionById(int id);

        /// <summary>
        /// Retrieves a listed of interactions associated with a prospect using the memberId parameter provided
        /// </summary>
        /// <param name="memberId">An int value representing the memberId to restrict the search by</param>
        /// <returns>A list of Interactions</returns>
        List<ProspectInteraction> GetInteractionByMemberId(int memberId);

        /// <summary>
        /// Retrieves list of interactions from the DB based on the search criteria passed
        /// </summary>
        /// <param name="interactionId">Interaction id</param>
        /// <param name="memberId">Member id</param>
        /// <param name="lastActionUserId">Last action user id</param>
        /// <param name="raisedUserId">Raised by user id</param>
        /// <param name="scheduledWith">Scheduled with user id</param>
        /// <param name="scheduledBy">Scheduled by user id</param>
        /// <param name="interactionSubTypeId">Interaction subtype id</param>
        /// <param name="nextActionDate">Next action date</param>
        /// <param name="startDate">Start of date range</param>
        /// <param name="endDate">End of date range</param>
        /// <returns>List of interactions</returns>
        List<ProspectInteraction> GetInteractions(int? interactionId, int? memberId, string lastActionUserId
                                                        , string raisedUserId, string scheduledWith, string scheduledBy
                                                        , string interactionSubTypeId, DateTime? nextActionDate, DateTime? startDate
                                                        , DateTime? endDate);

        /// <summary>
        /// Gets a list of interaction types
        /// </summary>
        /// <returns>A list of InteractionType objects</returns>
        List<InteractionType> GetInteractionTypes(bool activeOnly = true);

        /// <summary>
        /// Save an interaction type
        /// </summary>
        /// <param name="interactionType">InteractionType</param>
        string SaveInteractionType(InteractionType interactionType);

        /// <summary>
        /// Gets a list of interaction subtypes
        /// </summary>
        /// <returns>A list of InteractionSubType</returns>
        List<InteractionSubType> GetInteractionSubTypes(string interactionTypeId, bool activeOnly = true);

        /// <summary>
        /// Save an interaction subtype
        /// </summary>
        string SaveInteractionSubType(InteractionSubType interactionSubType);

        /// <summary>
        /// Removes the interaction subtype with the given string id and reports whether it
        /// succeeded.
        /// </summary>
        bool RemoveInteractionSubTypes(string id);

        /// <summary>
        /// Gets a list of interactions outcomes
        /// </summary>
        /// <returns>A list of InteractionOutcomes</returns>
        List<InteractionOutcome> GetInteractionOutcomes(string interactionType = null, bool activeOnly = true);

        /// <summary>
        /// Overload with no interaction type filter; calling it with one bool argument alone binds
        /// here and not to the overload above.
        /// </summary>
        List<InteractionOutcome> GetInteractionOutcomes(bool activeOnly = true);

        /// <summary>
        /// Removes the prospect interaction with the given id and reports whether it succeeded.
        /// </summary>
        bool RemoveProspectInteraction(int interactionId);

        /// <summary>
        /// Retreive Prospect source
        /// </summary>
        /// <returns>Datatable containing Prospect source</returns>
        DataTable GetProspectSource();

        /// <summary>
        /// Retrieve prospect sub source
        /// </summary>
        /// <returns>Datatable containing Prospect sub source</returns>
        DataTable GetProspectSubSourceId(string sourceId);

        /// <summary>
        /// Gets a list of interaction outcome types
        /// </summary>
        /// <returns>A list of InteractionOutcomes types</returns>
        List<InteractionOutcomeType> GetInteractionOutcomeTypes();

        /// <summary>
        /// Removes an interaction outcome type
        /// </summary>
        bool RemoveInteractionOutcomeType(int id);

        /// <summary>
        /// Remove an interaction outcome
        /// </summary>
        bool RemoveInteractionOutcome(int id);

        /// <summary>
        /// Saves an interaction outcome and returns an integer result.
        /// </summary>
        int SaveOutcome(InteractionOutcome outcome);

        /// <summary>
        /// Saves an interaction outcome type and returns an integer result.
        /// </summary>
        int SaveOutcomeType(InteractionOutcomeType outcomeType);

        /// <summary>
        /// Returns the security service users as a table.
        /// </summary>
        DataTable GetAllSecurityServiceUsers();
    }
}
