/*
 * Reads and writes prospect records (source and sub-source, needs-analysis notes, interactions)
 * and the lookup tables behind interactions (interaction types, sub-types, outcome types and
 * outcomes) in SQL Server. Each method runs the same steps on the inherited command state:
 * ResetParameters, then SetInputParameter for each input, then one execute call that sends the
 * parameters staged since the reset. Most calls go to stored procedures, and the results come back
 * as DataTables or SqlDataReaders. Rows are mapped into transport objects or plain values with
 * Convert, which turns DBNull into an empty string but throws for int and bool columns. Because
 * the parameters are shared state on the instance, calls on one instance must not overlap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;


namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Data object class for Prospects Objects.
    /// </summary>
    public class Prospects : BaseDataObject, IProspects
    {
        /// <summary>
        /// Empty Constructor for Prospects Data Service
        /// </summary>
        public Prospects()
        {
        }

        /// <summary>
        /// Constructor for Prospects Data Service
        /// </summary>
        public Prospects(string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
            string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
        }

        /// <summary>
        /// Returns the SubSourceID of the member's prospect source and gives the source
        /// description, sub-source description and source id through the out parameters, all as
        /// strings read from the first result row.
        /// </summary>
        public string GetProspectSourceAndSubSource(int memberId, out string source, out string subSource, out string sourceId)
        {
            // Every output starts as an empty string, so when the member has no row the caller
            // gets four empty strings rather than nulls.
            string subSourceId = string.Empty;
            source = string.Empty;
            subSource = string.Empty;
            sourceId = string.Empty;

            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            System.Data.DataTable sourceTable = ExecuteDataTable("GCUSP_GetProspectSourceAndSubSource",
                                                                             CommandType.StoredProcedure);
            // Only the first row is read, and any further rows are ignored.
            if (sourceTable != null && sourceTable.Rows.Count > 0)
            {
                subSourceId = Convert.ToString(sourceTable.Rows[0]["SubSourceID"]);
                source = Convert.ToString(sourceTable.Rows[0]["SourceDescription"]);
                subSource = Convert.ToString(sourceTable.Rows[0]["SubSourceDescription"]);
                sourceId = Convert.ToString(sourceTable.Rows[0]["SourceID"]);
            }
            // The sub-source id comes back as the return value while the other three values travel
            // through the out parameters.
            return subSourceId;
        }

        /// <summary>
        /// Passes the stored procedure's DataTable through unchanged, so column names and a null or
        /// empty result are left for the caller to handle.
        /// </summary>
        public DataTable GetProspectNeedsAnalysis(int memberId)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            DataTable dt = ExecuteDataTable("GCUSP_GetProspectNeedAnalysis", CommandType.StoredProcedure);
            return dt; 
        }

        /// <summary>
        /// Sends the edited comment and the last-action stamp for one needs-analysis row by its id;
        /// a null lastActionDate is passed on as is.
        /// </summary>
        public bool UpdateProspectNeedsAnalysis(int needAnalysisId, string comments, string lastActionUserId, DateTime? lastActionDate)
        {
            ResetParameters();
            SetInputParameter("@Id", SqlDbType.Int, needAnalysisId);
            SetInputParameter("@Comments", SqlDbType.VarChar, comments);
            SetInputParameter("@LastActionUserId", SqlDbType.VarChar, lastActionUserId);
            SetInputParameter("@LastActionDate", SqlDbType.DateTime, lastActionDate);

            // The scalar result is discarded, and only an exception from this call tells the
            // caller that the update failed.
            ExecuteScalar("GCUSP_UpdateProspectNeedsAnalysis", CommandType.StoredProcedure);
            
            // Returns true whenever ExecuteScalar returns without throwing, whether or not a row
            // matched the id.
            return true;
        }

        /// <summary>
        /// Inserts a needs-analysis note for a member with both raised-by and last-action stamps;
        /// like the update, the scalar result is not read and true comes back unless the call
        /// throws.
        /// </summary>
        public bool InsertProspectNeedsAnalysis(int memberId, string comments, string raisedByUserId, DateTime? raisedDate, string lastActionUserId, DateTime? lastActionDate)
        {
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@Comments", SqlDbType.VarChar, comments);
            SetInputParameter("@RaisedByUserId", SqlDbType.VarChar, raisedByUserId);
            SetInputParameter("@RaisedDate", SqlDbType.DateTime, raisedDate);
            SetInputParameter("@LastActionUserId", SqlDbType.VarChar, lastActionUserId);
            SetInputParameter("@LastActionDate", SqlDbType.DateTime, lastActionDate);

            ExecuteScalar("GCUSP_InsertProspectNeedsAnalysis", CommandType.StoredProcedure);

            return true;
        }

        /// <summary>
        /// Deletes a needs-analysis row by id through ExecuteNonQuery, which is given only the
        /// procedure name here, and returns true unless the call throws.
        /// </summary>
        public bool DeleteProspectNeedsAnalysis(int needAnalysisId)
        {
            ResetParameters();
            SetInputParameter("@Id", SqlDbType.Int, needAnalysisId);

            ExecuteNonQuery("GCUSP_DeleteProspectNeedsAnalysis");

            return true;
        }

        /// <summary>
        /// Inserts a new interaction when interaction.Id is 0 or less, or updates an existing one,
        /// and returns the interaction id. The procedure's first row gives the resulting ID and a
        /// rowCount. For example, Id 0 with a returned row of ID 57 and rowCount 1 returns 57. Id
        /// 12 with rowCount 0 throws, because an update that touched no rows means the record
        /// changed or vanished. The site and PC ids are passed only as logging fields.
        /// </summary>
        public int AddUpdateInteraction(ProspectInteraction interaction, string siteIdForLogging, int pcIdForLogging, bool isAssignToMe = false)
        {
            int rowCount = 0;
            // The caller's id is the fallback result, so an insert (Id 0) that returns no rows
            // yields 0 without throwing.
            int interactionId = interaction.Id;
            ResetParameters();
            SetInputParameter("@Id", SqlDbType.Int, interaction.Id);
            SetInputParameter("@MemberId", SqlDbType.Int, interaction.MemberId);
            SetInputParameter("@LastActionUserId", SqlDbType.NVarChar, interaction.LastActionUserId);
            SetInputParameter("@LastActionDate", SqlDbType.DateTime, interaction.LastActionDate);
            SetInputParameter("@RaisedByUserId", SqlDbType.NVarChar, interaction.RaisedByUserId);
            SetInputParameter("@RaisedDate", SqlDbType.DateTime, interaction.RaisedDate);
            SetInputParameter("@InteractionSubTypeId", SqlDbType.NVarChar, interaction.InteractionSubTypeId);
            SetInputParameter("@Details", SqlDbType.NVarChar, interaction.Details);
            SetInputParameter("@NextActionDate", SqlDbType.DateTime, interaction.NextActionDate);
            SetInputParameter("@ScheduledWith", SqlDbType.NVarChar, interaction.ScheduledWithId);
            SetInputParameter("@ScheduledBy", SqlDbType.NVarChar, interaction.ScheduledBy);
            SetInputParameter("@OutcomeOfInteractionTypeId", SqlDbType.Int, interaction.OutcomeOfInteractionTypeId);
            SetInputParameter("@Duration", SqlDbType.Int, interaction.Duration);
            SetInputParameter("@Priority", SqlDbType.Int, interaction.Priority);
            SetInputParameter("@EmailConfirmationType", SqlDbType.Int, interaction.EmailConfirmationType);
            SetInputParameter("@InteractionStatus", SqlDbType.Int, interaction.InteractionStatus);
            SetInputParameter("@Reminder", SqlDbType.Int, interaction.Reminder);
            SetInputParameter("@SiteIdForLogging", SqlDbType.NVarChar, siteIdForLogging);
            SetInputParameter("@PCIDForLogging", SqlDbType.Int, pcIdForLogging);
			// The bool is sent as 1 or 0 for the bit parameter.
			SetInputParameter("@IsAssignToMe", SqlDbType.Bit, isAssignToMe ? 1:0);

            DataTable dataTable = ExecuteDataTable("GCUSP_InsertUpdateProspectInteraction", CommandType.StoredProcedure);

            // A missing or empty result leaves rowCount at 0, which triggers the exception below
            // for any existing interaction.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                DataRow row = dataTable.Rows[0];
                interactionId = Convert.ToInt32(row["ID"]);
                rowCount = Convert.ToInt32(row["rowCount"]);
            }
            // The check applies only to updates, because inserts carry Id 0 and skip it.
            if (interaction.Id > 0 && rowCount == 0)
            {
                throw new Exception("The item of interaction may have been updated or removed. Please close this message and the interaction items will be refreshed");
            }
            return interactionId;
        }

        /// <summary>
        /// Fetches one interaction by id, mapped with ProspectInteraction.Map, or null when no row
        /// comes back; any rows after the first are ignored.
        /// </summary>
        public ProspectInteraction GetInteractionById(int id)
        {
            ProspectInteraction prospectInteraction = null;

            ResetParameters();
            SetInputParameter("@Id", SqlDbType.Int, id);

            DataTable dataTable = ExecuteDataTable("GCUSP_GetProspectInteraction", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                // Only the first row is mapped, even if the procedure returns several for this id.
                prospectInteraction = ProspectInteraction.Map(dataTable.Rows[0]);
            }

            return prospectInteraction;
        }

        public List<ProspectInteraction> GetInteractionByMemberId(int memberId)
        {

            // The list stays null when there are no rows, so callers must check for null rather
            // than for an empty list.
            List<ProspectInteraction> prospectInteractions = null;
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);

            DataTable dataTable = ExecuteDataTable("GCUSP_GetProspectInteraction", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                prospectInteractions = new List<ProspectInteraction>();

                foreach (DataRow row in dataTable.Rows)
                {
                    prospectInteractions.Add(ProspectInteraction.Map(row));
                }
            }

            return prospectInteractions;
        }

        /// <summary>
        /// Searches interactions by any mix of filters on the same procedure and, like the member
        /// lookup, returns null instead of an empty list when nothing matches.
        /// </summary>
        public List<ProspectInteraction> GetInteractions(int? interactionId, int? memberId, string lastActionUserId, string raisedUserId, string scheduledWith, string scheduledBy, string interactionSubTypeId, DateTime? nextActionDate, DateTime? startDate, DateTime? endDate)
        {
            List<ProspectInteraction> prospectInteractions = null;

            ResetParameters();
            // Nullable ids and the string filters are always added, even when they are null, while
            // the three dates below are added only when they have a value.
            SetInputParameter("@Id", SqlDbType.Int, interactionId);
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
            SetInputParameter("@LastActionUserId", SqlDbType.NVarChar, lastActionUserId);
            SetInputParameter("@RaisedByUserId", SqlDbType.NVarChar, raisedUserId);
            SetInputParameter("@ScheduledWith", SqlDbType.NVarChar, scheduledWith);
            SetInputParameter("@ScheduledBy", SqlDbType.NVarChar, scheduledBy);
            SetInputParameter("@InteractionSubTypeId", SqlDbType.NVarChar, interactionSubTypeId);
            // A null date means the parameter is not sent at all, so the procedure sees no value
            // for it from this call.
            if (nextActionDate != null)
            {
                SetInputParameter("@NextActionDate", SqlDbType.DateTime, nextActionDate.Value);
            }
            if (startDate != null)
            {
                SetInputParameter("@StartDate", SqlDbType.DateTime, startDate.Value);
            }

            if (endDate != null)
            {
                SetInputParameter("@EndDate", SqlDbType.DateTime, endDate.Value);
            }

            DataTable dataTable = ExecuteDataTable("GCUSP_GetProspectInteraction", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                prospectInteractions = new List<ProspectInteraction>();

                foreach (DataRow row in dataTable.Rows)
                {
                    prospectInteractions.Add(ProspectInteraction.Map(row));
                }
            }

            return prospectInteractions;
        }

        /// <summary>
        /// Returns the interaction types, filtered to active ones by default, and yields an empty
        /// list rather than null when there are none.
        /// </summary>
        public List<InteractionType> GetInteractionTypes(bool activeOnly = true)
        {
            var interactionTypes = new List<InteractionType>();

            ResetParameters();
            SetInputParameter("@ActiveOnly", SqlDbType.Bit, activeOnly ? 1 : 0);

            DataTable dataTable = ExecuteDataTable("GCUSP_GetInteractionTypes", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // IsActive must not be NULL, since Convert.ToBoolean throws on DBNull, while
                    // NULL text columns become empty strings.
                    var interactionType = new InteractionType
                    {
                        ID = Convert.ToString(row["ID"]),
                        Description = Convert.ToString(row["Description"]),
                        SecondLanguageDesc = Convert.ToString(row["SecondLanguageDescription"]),
                        Active = Convert.ToBoolean(row["IsActive"]),
                    };

                    interactionTypes.Add(interactionType);
                }
            }

            return interactionTypes;
        }

        /// <summary>
        /// Saves an interaction type with the id and descriptions sent as fixed-length NVarChar (15
        /// and 100), and returns the ID the procedure reports, or null when it returns no row.
        /// </summary>
        public string SaveInteractionType(InteractionType interactionType)
        {
            ResetParameters();
            // The id is a string key, so the type's id is supplied by the caller rather than
            // generated as a number here.
            SetInputParameter("@Id", SqlDbType.NVarChar, 15, interactionType.ID);
            SetInputParameter("@Description", SqlDbType.NVarChar, 100, interactionType.Description);
            SetInputParameter("@IsActive", SqlDbType.Bit, interactionType.Active ? 1 : 0);
            SetInputParameter("@SecondLanguageDescription", SqlDbType.NVarChar, 100, interactionType.SecondLanguageDesc);

            DataTable dataTable = ExecuteDataTable("GCUSP_SaveInteractionType", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                var newId = Convert.ToString(dataTable.Rows[0]["ID"]);
                return newId;
            }

            return null;
        }

        /// <summary>
        /// Saves an outcome type and returns the integer ID from the procedure's first row, or 0
        /// when no row comes back. The id is still sent as an NVarChar of length 15.
        /// </summary>
        public int SaveOutcomeType(InteractionOutcomeType outcomeType)
        {
            ResetParameters();
            SetInputParameter("@Id", SqlDbType.NVarChar, 15, outcomeType.ID);
            SetInputParameter("@Description", SqlDbType.NVarChar, 100, outcomeType.Description);
            SetInputParameter("@SecondLanguageDescription", SqlDbType.NVarChar, 100, outcomeType.SecondLanguageDesc);
            // Unlike the interaction type and sub-type saves, Active is passed as a bool rather
            // than converted to 1 or 0.
            SetInputParameter("@IsActive", SqlDbType.Bit, outcomeType.Active);

            // The link to an interaction type is sent only when it is non-empty, so null and ""
            // both leave @InteractionTypeId unset.
            if (!string.IsNullOrEmpty(outcomeType.InteractionTypeId))
            {
                SetInputParameter("@InteractionTypeId", SqlDbType.NVarChar, 15, outcomeType.InteractionTypeId);
            }
            
            DataTable dataTable = ExecuteDataTable("GCUSP_SaveInteractionOutcomeType", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                var newId = Convert.ToInt32(dataTable.Rows[0]["ID"]);
                return newId;
            }

            // Zero is the "nothing returned" value, so callers cannot tell it apart from a real ID
            // of 0.
            return 0;
        }

        /// <summary>
        /// Saves one outcome under an outcome type and returns its integer ID, or 0 when the
        /// procedure returns no row.
        /// </summary>
        public int SaveOutcome(InteractionOutcome outcome)
        {
            ResetParameters();
            SetInputParameter("@Id", SqlDbType.NVarChar, 15, outcome.ID);
            SetInputParameter("@Description", SqlDbType.NVarChar, 100, outcome.Description);
            // The outcome type id goes over as an Int even though the outcome's own id is sent as
            // text.
            SetInputParameter("@OutcomeTypeId", SqlDbType.Int, outcome.InteractionOutcomeTypeId);
            SetInputParameter("@SecondLanguageDescription", SqlDbType.NVarChar, 100, outcome.SecondLanguageDesc);
            SetInputParameter("@IsActive", SqlDbType.Bit, outcome.Active);

            DataTable dataTable = ExecuteDataTable("GCUSP_SaveInteractionOutcome", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                var newId = Convert.ToInt32(dataTable.Rows[0]["ID"]);
                return newId;
            }

            return 0;
        }

        /// <summary>
        /// Returns the sub-types of one interaction type, filtered to active ones by default, as a
        /// list that is empty rather than null when none match.
        /// </summary>
        public List<InteractionSubType> GetInteractionSubTypes(string interactionTypeId, bool activeOnly = true)
        {
            var interactionSubTypes = new List<InteractionSubType>();

            ResetParameters();
            SetInputParameter("@ActiveOnly", SqlDbType.Bit, activeOnly ? 1 : 0);

            // The type id is sent without a length, unlike the 15-character parameters used by the
            // save methods.
            SetInputParameter("@InteractionTypeID", SqlDbType.NVarChar, interactionTypeId);

            DataTable dataTable = ExecuteDataTable("GCUSP_GetInteractionSubType", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    var subType = new InteractionSubType
                    {
                        ID = Convert.ToString(row["ID"]),
                        Description = Convert.ToString(row["Description"]),
                        SecondLanguageDesc = Convert.ToString(row["SecondLanguageDescription"]),
                        InteractionTypeID = Convert.ToString(row["InteractionTypeID"]),
                        Active = Convert.ToBoolean(row["IsActive"]),
                    };

                    interactionSubTypes.Add(subType);
                }
            }

            return interactionSubTypes;
        }

        /// <summary>
        /// Saves a sub-type together with its parent type id and returns the ID the procedure
        /// reports, or null when no row is returned.
        /// </summary>
        public string SaveInteractionSubType(InteractionSubType interactionSubType)
        {
            ResetParameters();
            SetInputParameter("@Id", SqlDbType.NVarChar, 15, interactionSubType.ID);
            SetInputParameter("@Description", SqlDbType.NVarChar, 100, interactionSubType.Description);
            SetInputParameter("@IsActive", SqlDbType.Bit, interactionSubType.Active ? 1 : 0);
            SetInputParameter("@InteractionTypeID", SqlDbType.NVarChar, 15, interactionSubType.InteractionTypeID);
            SetInputParameter("@SecondLanguageDescription", SqlDbType.NVarChar, 100, interactionSubType.SecondLanguageDesc);

            DataTable dataTable = ExecuteDataTable("GCUSP_SaveInteractionSubType", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                var newId = Convert.ToString(dataTable.Rows[0]["ID"]);
                return newId;
            }

            return null;            
        }

        /// <summary>
        /// Deletes one sub-type with an inline parameterised DELETE that goes through
        /// ExecuteCommand rather than a stored procedure.
        /// </summary>
        public bool RemoveInteractionSubTypes(string id)
        {
            try
            {
                ResetParameters();
                SetInputParameter("@Id", SqlDbType.NVarChar, 15, id);

                // The id is bound through @Id, which was staged just above, so the value never
                // becomes part of the SQL text.
                string sqlDelete = "DELETE FROM [dbo].Prospect_InteractionSubType WHERE ID=@Id";

                ExecuteCommand(sqlDelete);
                
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a constraint that blocks the delete, is turned into false,
                // and the exception detail is dropped.
                return false;
            }
        }

        /// <summary>
        /// Deletes an outcome type by integer id and returns false instead of throwing on any
        /// error.
        /// </summary>
        public bool RemoveInteractionOutcomeType(int id)
        {
            try
            {
                ResetParameters();
                SetInputParameter("@Id", SqlDbType.Int, id);

                string sqlDelete = "DELETE FROM [dbo].Prospect_InteractionOutcomeType WHERE ID=@Id";

                ExecuteCommand(sqlDelete);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes an outcome and then removes business rules triggered by that outcome, keyed by
        /// "outcome" and the id as text.
        /// </summary>
        public bool RemoveInteractionOutcome(int id)
        {
            try
            {
                ResetParameters();
                SetInputParameter("@Id", SqlDbType.Int, id);

                string sqlDelete = "DELETE FROM [dbo].Prospect_InteractionOutcome WHERE ID=@Id";

                ExecuteCommand(sqlDelete);

                // The rule cleanup runs only after the DELETE returns without throwing. Since both
                // steps share one catch, false can come back after the outcome row is already
                // gone.
                var businessRules = new BusinessRules();
                businessRules.DeleteBusinessRuleByTrigger("outcome", id.ToString());

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the outcomes for one interaction type, whose name is lowercased before it is
        /// sent. A null interactionType throws NullReferenceException before any database call.
        /// </summary>
        public List<InteractionOutcome> GetInteractionOutcomes(string interactionType, bool activeOnly = true)
        {
            var interactionOutcomes = new List<InteractionOutcome>();

            ResetParameters();
            SetInputParameter("@InteractionType", SqlDbType.NVarChar, interactionType.ToLower());

            DataTable dataTable = ExecuteDataTable("GCUSP_GetInteractionOutcomeByType", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    var outcomes = new InteractionOutcome
                    {
                        ID = Convert.ToString(row["ID"]),
                        Description = Convert.ToString(row["Description"]),
                        SecondLanguageDesc = Convert.ToString(row["SecondLanguageDescription"]),
                        InteractionOutcomeType = Convert.ToString(row["InteractionOutcomeTypeDescription"]),
                        InteractionOutcomeTypeId = Convert.ToInt32(row["InteractionOutcomeTypeId"]),
                        Active = Convert.ToBoolean(row["IsActive"]),
                        IsSystem = Convert.ToBoolean(row["IsSystem"]),
                        InteractionTypeId = Convert.ToString(row["ProspectInteractionTypeId"]),
                    };

                    // TypeActive is the active flag of the outcome's parent type and is read
                    // separately from the outcome's own IsActive.
                    var isActive = Convert.ToBoolean(row["TypeActive"]);

                    // With activeOnly true, an outcome is kept only when both it and its type are
                    // active. For example, Active true with TypeActive false is dropped, while
                    // activeOnly false keeps every row.
                    if ((outcomes.Active && isActive) || !activeOnly) interactionOutcomes.Add(outcomes);
                }
            }

            return interactionOutcomes;
        }

        /// <summary>
        /// Reads every outcome type straight from its table, ordered by ID, with no active filter.
        /// </summary>
        public List<InteractionOutcomeType> GetInteractionOutcomeTypes()
        {
            var interactionOutcomeTypes = new List<InteractionOutcomeType>();

            ResetParameters();

            // The reader sits in a using block, so it is disposed once the loop ends or throws.
            using (SqlDataReader reader = ExecuteCommand("Select * from [dbo].Prospect_InteractionOutcomeType ORDER BY ID"))
            {
                while (reader.Read())
                {

                    interactionOutcomeTypes.Add(new InteractionOutcomeType
                    {
                        Description = Convert.ToString(reader["Description"]),
                        ID = Convert.ToString(reader["ID"]),
                        InteractionTypeId = Convert.ToString(reader["Prospect_InteractionTypeId"]),
                        SecondLanguageDesc = Convert.ToString(reader["SecondLanguageDescription"]),
                        IsSystem = Convert.ToBoolean(reader["IsSystem"]),
                        Active = Convert.ToBoolean(reader["IsActive"]),
                    });
                }
            }

            return interactionOutcomeTypes;
        }

        /// <summary>
        /// Same mapping and same two-flag filter as the type-specific overload, but over every
        /// outcome and with no input parameters.
        /// </summary>
        public List<InteractionOutcome> GetInteractionOutcomes(bool activeOnly = true)
        {
            var interactionOutcomes = new List<InteractionOutcome>();

            ResetParameters();
            
            // ResetParameters just above means nothing staged by an earlier call reaches this
            // procedure.
            var dataTable = ExecuteDataTable("GCUSP_GetInteractionOutcome", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    var outcomes = new InteractionOutcome
                    {
                        ID = Convert.ToString(row["ID"]),
                        Description = Convert.ToString(row["Description"]),
                        SecondLanguageDesc = Convert.ToString(row["SecondLanguageDescription"]),
                        InteractionOutcomeType = Convert.ToString(row["InteractionOutcomeTypeDescription"]),
                        InteractionOutcomeTypeId = Convert.ToInt32(row["InteractionOutcomeTypeId"]),
                        Active = Convert.ToBoolean(row["IsActive"]),
                        IsSystem = Convert.ToBoolean(row["IsSystem"]),
                        InteractionTypeId = Convert.ToString(row["ProspectInteractionTypeId"]),
                    };

                    var isActive = Convert.ToBoolean(row["TypeActive"]);

                    // Inactive outcomes, or outcomes under an inactive type, are dropped unless
                    // activeOnly is false.
                    if ((outcomes.Active && isActive) || !activeOnly) interactionOutcomes.Add(outcomes);
                }
            }

            return interactionOutcomes;
        }

        /// <summary>
        /// Removes an interaction through a stored procedure and reports whether its first result
        /// row gave a rowCount above 0.
        /// </summary>
        public bool RemoveProspectInteraction(int interactionId)
        {
            int rowCount = 0;
            
            ResetParameters();
            SetInputParameter("@InteractionId", SqlDbType.Int, interactionId);

            // The reader comes back open, and it is closed explicitly below rather than through a
            // using block.
            SqlDataReader dataReader = ExecuteStoredProc("GCUSP_RemoveProspectInteraction");
                
            if (dataReader.HasRows)
            {
                while (dataReader.Read())
                {
                        // Only the first row is read, and the break leaves the loop straight after
                        // it.
                        rowCount = Convert.ToInt32(dataReader["rowCount"]);

                        break;
                }
            }

            dataReader.Close();

            // No rows, or a rowCount of 0, gives false, which the caller can treat as already
            // removed.
            return rowCount > 0;
        }

        /// <summary>
        /// Returns every prospect source as a raw DataTable from the procedure.
        /// </summary>
        public System.Data.DataTable GetProspectSource()
        {
            ResetParameters();
            
            DataTable dtProspectSource = ExecuteDataTable("GCUSP_GetProspectSource", CommandType.StoredProcedure);

            return dtProspectSource;
        }

        /// <summary>
        /// Returns the sub-sources of one source as a raw DataTable; the source id is sent as
        /// NVarChar.
        /// </summary>
        public System.Data.DataTable GetProspectSubSourceId(string sourceId)
        {
            ResetParameters();
            SetInputParameter("@SourceId", SqlDbType.NVarChar, sourceId);
            DataTable dtProspectSource = ExecuteDataTable("GCUSP_GetProspectSubSource", CommandType.StoredProcedure);

            return dtProspectSource;
        }

        /// <summary>
        /// Returns the security service users as a raw DataTable, leaving the columns and any empty
        /// result for the caller to interpret.
        /// </summary>
        public System.Data.DataTable GetAllSecurityServiceUsers()
        {
            ResetParameters();

            DataTable dt = ExecuteDataTable("GCUSP_GetSecurityServiceUsers", CommandType.StoredProcedure);

            return dt;
        }

        /// <summary>
        /// Reads every sub-type of every interaction type straight from the table, ordered by
        /// InteractionTypeID, and leaves Active at its default because IsActive is not read.
        /// </summary>
        public List<InteractionSubType> GetAllSubTypes()
        {
            ResetParameters();
            var allSubTypes = new List<InteractionSubType>();

            // Ordering by type id keeps each type's sub-types next to one another in the list.
            using (SqlDataReader reader = ExecuteCommand("Select * from [dbo].Prospect_InteractionSubType ORDER BY InteractionTypeID" ))
            {
                while (reader.Read())
                {
                    var subType = new InteractionSubType
                        {
                          ID = Convert.ToString(reader["ID"]),
                          Description = Convert.ToString(reader["Description"]),
                          SecondLanguageDesc = Convert.ToString(reader["SecondLanguageDescription"]),
                          InteractionTypeID = Convert.ToString(reader["InteractionTypeID"]),
                        };

                    allSubTypes.Add(subType);
                }
            }

            return allSubTypes;
        }

        /// <summary>
        /// Flattens interaction types joined with their outcome types and outcomes into one row
        /// each, keeping only rows whose IsActive is set unless activeOnly is false.
        /// </summary>
        public List<InteractionTypeWithOutcomeType> GetInteractionTypesWithOutcomes(bool activeOnly = true)
        {
            var interactionTypesWithOutcomeTypes = new List<InteractionTypeWithOutcomeType>();

            ResetParameters();

            var dataTable = ExecuteDataTable("GCUSP_GetInteractionTypesWithOutcomes", CommandType.StoredProcedure);

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    var outcomeSubTypes = new InteractionTypeWithOutcomeType
                    {
                        Id = Convert.ToString(row["InteractionId"]),
                        Description = Convert.ToString(row["InteractionDescription"]),
                        SecondLanguageDesc = Convert.ToString(row["InteractionSecondLanguage"]),
                        OutcomeTypeDescription = Convert.ToString(row["OutcomeTypeDescription"]),
                        OutcomeTypeId = Convert.ToInt32(row["OutcomeTypeId"]),
                        OutcomeId = Convert.ToInt32(row["OutcomeId"]),
                        OutcomeDescription = Convert.ToString(row["OutcomeDescription"]),
                        OutcomeDescriptionSecondLanguage = Convert.ToString(row["OutcomeSecondLanguage"]),
                        Active = Convert.ToBoolean(row["IsActive"]),
                    };

                    // Only this row's IsActive decides the filter, so there is no second flag here
                    // like TypeActive in the outcome lists.
                    if (outcomeSubTypes.Active || !activeOnly)
                        interactionTypesWithOutcomeTypes.Add(outcomeSubTypes);
                }
            }

            return interactionTypesWithOutcomeTypes;
        }


        /// <summary>
        /// Looks up an outcome by id and returns its interaction type id, or null when no outcome
        /// has that id.
        /// </summary>
        public string VerifyInteractionOutcomeIdExists(int outcomeId)
        {
            SetInputParameter("@OutcomeId", SqlDbType.Int, outcomeId);

            using (
                SqlDataReader reader =
                    ExecuteCommand(
                        "SELECT Prospect_InteractionTypeId FROM [dbo].Prospect_InteractionOutcome WHERE ID = @OutcomeId")
                )
            {
                // A matching row whose type id is NULL returns an empty string rather than null,
                // because Convert.ToString turns DBNull into "".
                string result = null;
                if (reader.Read())
                {
                    result = Convert.ToString(reader["Prospect_InteractionTypeId"])
                                        ;
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the sub-type id when a sub-type with that id exists, otherwise null, by
        /// selecting only its ID column.
        /// </summary>
        public string VerifyInteractionSubTypeIdExists(string subTypeId)
        {
            SetInputParameter("@SubTypeId", SqlDbType.NVarChar, subTypeId);

            using (
                SqlDataReader reader =
                    ExecuteCommand(
                        "SELECT ID FROM [dbo].Prospect_InteractionSubType WHERE ID = @SubTypeId")
                )
            {
                string result = null;
                if (reader.Read())
                {
                    result = Convert.ToString(reader["ID"]);
                }
                return result;
            }
        }

    }
}
