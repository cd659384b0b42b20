/*
 * Reads and writes the lookup tables for agency categories, agencies and communication channels,
 * and the member fields for online-services consent, privacy-policy signing and the consent
 * manifest, all through SQL run by the inherited base data object. Parameterised queries follow
 * one order: ResetParameters clears the parameter set held on the instance, SetInputParameter adds
 * values, and then ExecuteCommand returns a reader or ExecuteScalar runs a statement or stored
 * procedure. Because that parameter set is shared by every call on the instance, a nested lookup
 * that resets it must finish before the outer method adds its own parameters. Lookup-row writes
 * end with a fresh read of the row. The consent and privacy-policy updates read the old member
 * values, save the new ones and then write event-log entries describing the difference.
 */
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Data-access class behind IDataProtectionData. The constructors only choose how the base
    /// object connects. Most public methods log failures through AppException.LogError and then
    /// rethrow with throw; so the original stack trace is kept.
    /// </summary>
    public class DataProtection : BaseDataObject, IDataProtectionData
    {
        #region Constructors

        /// <summary>
        /// Leaves the connection settings to the base class.
        /// </summary>
        public DataProtection() { }

        /// <summary>
        /// Connects using a complete connection string passed to the base class.
        /// </summary>
        public DataProtection(String connectionString)
            : base(connectionString) { }

        /// <summary>
        /// Passes the database, server, credentials, trusted-security flag and application name to
        /// the base class unchanged.
        /// </summary>
        public DataProtection(string dbName,
                              string serverName,
                              string userId,
                              string password,
                              bool useTrustedSecurity,
                              string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName) { }

        #endregion

        #region DefinedAgencyCategory Methods

        /// <summary>
        /// Looks up one category by its Char key. Returns null when no row matches, because
        /// FirstOrDefault yields the default for an empty result.
        /// </summary>
        public DefinedAgencyCategory GetDefinedAgencyCategory(string id)
        {
            try
            {
                // Clears parameters left by an earlier call on this instance before @Category is
                // added.
                ResetParameters();

                SetInputParameter("@Category", System.Data.SqlDbType.Char, id);

                using (var dr = ExecuteCommand("SELECT * FROM [dbo].Defined_Agency_Categories WHERE Category = @Category;"))
                {
                    // The mapper trims Char padding, so the returned Id can be shorter than the
                    // stored column value.
                    return dr.Select(r => DefinedAgencyCategoryFromDataReader(r)).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in GetDefinedAgencyCategory {id}", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns all categories ordered by name; an empty table gives an empty list, not null.
        /// </summary>
        public List<DefinedAgencyCategory> GetDefinedAgencyCategories()
        {
            try
            {
                using (var dr = ExecuteCommand("SELECT * FROM [dbo].Defined_Agency_Categories ORDER BY CategoryName;"))
                {
                    return dr.Select(r => DefinedAgencyCategoryFromDataReader(r)).ToList();
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetDefinedAgencyCategories", ex);
                throw;
            }
        }

        /// <summary>
        /// Inserts a category or renames an existing one through a single MERGE keyed on Category,
        /// then returns the row as the database now holds it.
        /// </summary>
        public DefinedAgencyCategory UpsertDefinedAgencyCategory(DefinedAgencyCategory agencyCategory)
        {
            // These checks sit outside the try, so these ArgumentExceptions reach the caller
            // without an AppException log entry.
            if (String.IsNullOrEmpty(agencyCategory.Id))
            {
                throw new System.ArgumentException("UpsertDefinedAgencyCategory failed: null or empty Agency Category Id");
            }
            if (String.IsNullOrEmpty(agencyCategory.Name))
            {
                throw new System.ArgumentException("UpsertDefinedAgencyCategory failed: null or empty Agency Category Name");
            }

            try
            {
                ResetParameters();

                SetInputParameter("@Category", System.Data.SqlDbType.Char, agencyCategory.Id);
                SetInputParameter("@CategoryName", System.Data.SqlDbType.NVarChar, agencyCategory.Name);
                // The matched branch updates only when the stored name is NULL or differs, so
                // saving an unchanged name writes nothing. An unknown key takes the insert branch.
                // The scalar result is discarded.
                ExecuteScalar(
                    @"
                    MERGE [dbo].Defined_Agency_Categories tgt
                    USING (SELECT @Category AS Category, @CategoryName AS CategoryName) AS src
                    ON src.Category = tgt.Category
                    WHEN MATCHED AND (tgt.CategoryName IS NULL OR tgt.CategoryName <> src.CategoryName) THEN
                        UPDATE SET tgt.CategoryName = src.CategoryName
                    WHEN NOT MATCHED THEN
                        INSERT(    Category,     CategoryName)
                        VALUES(src.Category, src.CategoryName);
                ");

                // This read resets the parameters again, which is harmless because the MERGE has
                // already run. It returns isSystem and isHidden, which this method cannot set.
                return GetDefinedAgencyCategory(agencyCategory.Id);
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in UpsertDefinedAgencyCategory {agencyCategory.Id} {agencyCategory.Name}", ex);
                throw;
            }
        }

        /// <summary>
        /// Removes the category row directly, with no user trace and no audit event.
        /// </summary>
        public void DeleteDefinedAgencyCategory(string id)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@Category", System.Data.SqlDbType.Char, id);

                // A plain text DELETE; an id with no row deletes nothing and raises no error from
                // the statement itself.
                ExecuteScalar("DELETE FROM [dbo].Defined_Agency_Categories WHERE Category = @Category", System.Data.CommandType.Text);
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in DeleteDefinedAgencyCategory {id}", ex);
                throw;
            }
        }

        #endregion

        #region DefinedAgency Methods

        /// <summary>
        /// Returns one agency with its category name. The LEFT JOIN keeps agencies whose category
        /// has no row, and the mapper turns that NULL name into an empty string.
        /// </summary>
        public DefinedAgency GetDefinedAgency(string id)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@Agency", System.Data.SqlDbType.Char, id);

                using (var dr = ExecuteCommand(
                    @"
                    SELECT a.*, ac.CategoryName
                    FROM [dbo].Defined_Agencies a
                    LEFT JOIN [dbo].Defined_Agency_Categories ac ON a.Category = ac.Category
                    WHERE Agency = @Agency;
                "))
                {
                    // ConsentCount stays null here because this query has no such column.
                    return dr.Select(r => DefinedAgencyFromDataReader(r)).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in GetDefinedAgency {id}", ex);
                throw;
            }
        }

        /// <summary>
        /// Lists every agency, ordered by category name and then by agency name.
        /// </summary>
        public List<DefinedAgency> GetDefinedAgencies()
        {
            try
            {
                using (var dr = ExecuteCommand(
                    @"
                    SELECT a.*, ac.CategoryName
                    FROM [dbo].Defined_Agencies a
                    LEFT JOIN [dbo].Defined_Agency_Categories ac ON a.Category = ac.Category
                    ORDER BY ac.CategoryName, a.AgencyName;
                "))
                {
                    return dr.Select(r => DefinedAgencyFromDataReader(r)).ToList();
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetDefinedAgencies", ex);
                throw;
            }
        }

        /// <summary>
        /// Same listing as GetDefinedAgencies plus a correlated count of Member_Consent rows per
        /// agency, so the mapper fills ConsentCount. An agency with no consents gets 0, not null.
        /// </summary>
        public List<DefinedAgency> GetDefinedAgenciesWithConsentCount()
        {
            try
            {
                using (var dr = ExecuteCommand(
                    @"
                    SELECT a.*, ac.CategoryName
                        , (SELECT Count(*) FROM [dbo].Member_Consent mc WHERE mc.Agency = a.Agency) ConsentCount
                    FROM [dbo].Defined_Agencies a
                    LEFT JOIN [dbo].Defined_Agency_Categories ac ON a.Category = ac.Category
                    ORDER BY ac.CategoryName, a.AgencyName;
                "))
                {
                    return dr.Select(r => DefinedAgencyFromDataReader(r)).ToList();
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetDefinedAgenciesWithConsentCount", ex);
                throw;
            }
        }

        /// <summary>
        /// Creates an agency through the GCUSP_Insert_Defined_Agency procedure and reads it back by
        /// the key that the procedure returns as its scalar result.
        /// </summary>
        public DefinedAgency InsertDefinedAgency(DefinedAgency agency)
        {
            // Only the name is checked; the Id and CategoryId go to the procedure as given.
            if (String.IsNullOrEmpty(agency.Name))
            {
                throw new ArgumentException("InsertDefinedAgency failed: null or empty Agency Name");
            }

            try
            {
                ResetParameters();

                SetInputParameter("@Category"                      , System.Data.SqlDbType.Char    , agency.CategoryId);
                SetInputParameter("@Agency"                        , System.Data.SqlDbType.Char    , agency.Id);
                SetInputParameter("@AgencyName"                    , System.Data.SqlDbType.Char    , agency.Name);
                SetInputParameter("@AgencyNameSecondLanguage"      , System.Data.SqlDbType.Char    , agency.NameSecondLanguage);
                SetInputParameter("@AgencyDescription"             , System.Data.SqlDbType.Char    , agency.Description);
                SetInputParameter("@AgencyDescriptionSecondLanguage", System.Data.SqlDbType.Char    , agency.DescriptionSecondLanguage);
                SetInputParameter("@ExpiryDate"                    , System.Data.SqlDbType.DateTime, agency.ExpiryDate);
                // isActive is sent as TinyInt 1 or 0, matching the column type used in the update
                // below.
                SetInputParameter("@IsActive"                      , System.Data.SqlDbType.TinyInt , agency.isActive ? 1 : 0);

                // The scalar is cast to string and used as the agency key. GetDefinedAgency then
                // resets the parameters and runs its own query.
                return GetDefinedAgency((string)ExecuteScalar("GCUSP_Insert_Defined_Agency", System.Data.CommandType.StoredProcedure));
            }
            catch (Exception ex)
            {
                // Logs the main input fields so a failed insert can be matched to its request.
                AppException.LogError($"Error in InsertDefinedAgency {agency.CategoryId} {agency.Id} {agency.Name} {agency.Description} {agency.ExpiryDate} {agency.isActive}", ex);
                throw;
            }
        }

        /// <summary>
        /// Overwrites every editable column of an existing agency after checking that the agency
        /// and its target category both exist. The caller must send the full agency, not only the
        /// changed fields.
        /// </summary>
        public DefinedAgency UpdateDefinedAgency(DefinedAgency agency)
        {
            if (String.IsNullOrEmpty(agency.Id))
            {
                throw new ArgumentException("UpdateDefinedAgency failed: null or empty Agency Id");
            }
            // These lookups run before ResetParameters below because each of them resets and
            // refills the shared parameter set. Moved after the SetInputParameter calls, they
            // would wipe the update's parameters.
            if (GetDefinedAgency(agency.Id) == null)
            {
                throw new ArgumentException(String.Format("UpdateDefinedAgency failed: no Agency with Id = {0} defined", agency.Id));
            }
            // A missing category makes the update fail here, so no agency is pointed at a category
            // key with no row.
            if (GetDefinedAgencyCategory(agency.CategoryId) == null)
            {
                throw new ArgumentException(String.Format("UpdateDefinedAgency failed: no Agency Category with Id = {0} defined", agency.CategoryId));
            }
            if (String.IsNullOrEmpty(agency.Name))
            {
                throw new ArgumentException("UpdateDefinedAgency failed: null or empty Agency Name");
            }

            try
            {
                ResetParameters();

                SetInputParameter("@Category"                      , System.Data.SqlDbType.Char    , agency.CategoryId);
                SetInputParameter("@Agency"                        , System.Data.SqlDbType.Char    , agency.Id);
                SetInputParameter("@AgencyName"                    , System.Data.SqlDbType.Char    , agency.Name);
                // Optional text and the expiry date are sent as DBNull.Value when null, so the
                // UPDATE clears those columns rather than keeping old values.
                SetInputParameter("@AgencyNameSecondLanguage"      , System.Data.SqlDbType.Char    , agency.NameSecondLanguage     == null ? DBNull.Value : (object)agency.NameSecondLanguage);
                SetInputParameter("@AgencyDescription"             , System.Data.SqlDbType.Char    , agency.Description            == null ? DBNull.Value : (object)agency.Description);
                SetInputParameter("@AgencyDescriptionSecondLanguage", System.Data.SqlDbType.Char    , agency.DescriptionSecondLanguage == null ? DBNull.Value : (object)agency.DescriptionSecondLanguage);
                SetInputParameter("@ExpiryDate"                    , System.Data.SqlDbType.DateTime, agency.ExpiryDate             == null ? DBNull.Value : (object)agency.ExpiryDate);
                SetInputParameter("@IsActive"                      , System.Data.SqlDbType.TinyInt , agency.isActive ? 1 : 0);

                ExecuteScalar(
                    @"
                    UPDATE [dbo].Defined_Agencies
                    SET   Category                        = @Category,
                          AgencyName                      = @AgencyName,
                          AgencyNameSecondLanguage        = @AgencyNameSecondLanguage,
                          AgencyDescription               = @AgencyDescription,
                          AgencyDescriptionSecondLanguage = @AgencyDescriptionSecondLanguage,
                          ExpiryDate                      = @ExpiryDate,
                          IsActive                        = @IsActive
                    WHERE Agency                          = @Agency;
                ");

                // Reads the row back so the caller gets trimmed values and the joined
                // CategoryName.
                return GetDefinedAgency(agency.Id);
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in UpdateDefinedAgency {agency.CategoryId} {agency.Id} {agency.Name} {agency.NameSecondLanguage} {agency.Description} {agency.DescriptionSecondLanguage} {agency.ExpiryDate}, {agency.isActive}", ex);
                throw;
            }
        }

        /// <summary>
        /// Deactivation is left to the GCUSP_Deactivate_Defined_Agency procedure, which receives
        /// the user trace. The agency is then read back, and the result is null if no agency has
        /// that id.
        /// </summary>
        public DefinedAgency DeactivateDefinedAgency(string id, UserTrace userTrace)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@Agency", System.Data.SqlDbType.Char   , id);
                SetInputParameter("@SiteId", System.Data.SqlDbType.NVarChar, userTrace.SiteId);
                SetInputParameter("@UserId", System.Data.SqlDbType.NVarChar, userTrace.UserId);
                SetInputParameter("@PCID"  , System.Data.SqlDbType.SmallInt, userTrace.PCID);

                ExecuteScalar("GCUSP_Deactivate_Defined_Agency", System.Data.CommandType.StoredProcedure);

                return GetDefinedAgency(id);
            }
            catch (Exception ex)
            {
                // The trace fields are logged with the id to tie a failure to the user trace
                // passed in.
                AppException.LogError($"Error in DeactivateDefinedAgency {id} {userTrace.SiteId} {userTrace.UserId} {userTrace.PCID}", ex);
                throw;
            }
        }

        /// <summary>
        /// Removes the agency row with a plain DELETE and no user trace, unlike
        /// DeactivateDefinedAgency.
        /// </summary>
        public void DeleteDefinedAgency(string id)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@Agency", System.Data.SqlDbType.Char, id);

                ExecuteScalar("DELETE FROM [dbo].Defined_Agencies WHERE Agency = @Agency", System.Data.CommandType.Text);
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in DeleteDefinedAgency {id}", ex);
                throw;
            }
        }

        #endregion

        #region DefinedCommunicationChannel Methods

        /// <summary>
        /// Returns one channel by its Char key, or null when none matches.
        /// </summary>
        public DefinedCommunicationChannel GetDefinedCommunicationChannel(string id)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@Channel", System.Data.SqlDbType.Char, id);

                using (var dr = ExecuteCommand(
                    @"
                    SELECT *
                    FROM [dbo].Defined_Communication_Channels
                    WHERE Channel = @Channel;
                "))
                {
                    // ConsentCount stays null because the selected columns do not include it.
                    return dr.Select(r => DefinedCommunicationChannelFromDataReader(r)).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in GetDefinedCommunicationChannel {id}", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns all channels in whatever order the database yields, since the query has no ORDER
        /// BY.
        /// </summary>
        public List<DefinedCommunicationChannel> GetDefinedCommunicationChannels()
        {
            try
            {
                using (var dr = ExecuteCommand(
                    @"
                    SELECT *
                    FROM [dbo].Defined_Communication_Channels;
                "))
                {
                    return dr.Select(r => DefinedCommunicationChannelFromDataReader(r)).ToList();
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetDefinedCommunicationChannels", ex);
                throw;
            }
        }

        /// <summary>
        /// Adds a correlated count of Member_Consent rows per channel. The outer alias cc is what
        /// ties the subquery to each channel row.
        /// </summary>
        public List<DefinedCommunicationChannel> GetDefinedCommunicationChannelsWithConsentCount()
        {
            try
            {
                using (var dr = ExecuteCommand(
                    @"
                    SELECT *
                        , (SELECT Count(*) FROM [dbo].Member_Consent mc WHERE mc.Channel = cc.Channel) ConsentCount
                    FROM [dbo].Defined_Communication_Channels cc;
                "))
                {
                    return dr.Select(r => DefinedCommunicationChannelFromDataReader(r)).ToList();
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetDefinedCommunicationChannelsWithConsentCount", ex);
                throw;
            }
        }

        /// <summary>
        /// Creates a channel through GCUSP_Insert_Defined_Communication_Channel and reads it back
        /// by the key the procedure returns.
        /// </summary>
        public DefinedCommunicationChannel InsertDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel)
        {
            if (String.IsNullOrEmpty(communicationChannel.Name))
            {
                throw new ArgumentException("InsertDefinedCommunicationChannel failed: null or empty Communication Channel Name");
            }

            try
            {
                ResetParameters();

                SetInputParameter("@Channel"              , System.Data.SqlDbType.Char, communicationChannel.Id);
                SetInputParameter("@ChannelName"          , System.Data.SqlDbType.Char, communicationChannel.Name);
                SetInputParameter("@ChannelNameSecondLanguage", System.Data.SqlDbType.Char, communicationChannel.NameSecondLanguage);

                return GetDefinedCommunicationChannel((string)ExecuteScalar("GCUSP_Insert_Defined_Communication_Channel", System.Data.CommandType.StoredProcedure));
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in InsertDefinedCommunicationChannel {communicationChannel.Id} {communicationChannel.Name} {communicationChannel.NameSecondLanguage}", ex);
                throw;
            }
        }

        /// <summary>
        /// Updates only the two name columns of an existing channel; isSystem is not touched.
        /// </summary>
        public DefinedCommunicationChannel UpdateDefinedCommunicationChannel(DefinedCommunicationChannel communicationChannel)
        {
            if (String.IsNullOrEmpty(communicationChannel.Id))
            {
                throw new ArgumentException("UpdateDefinedCommunicationChannel failed: null or empty Communication Channel Id");
            }
            if (String.IsNullOrEmpty(communicationChannel.Name))
            {
                throw new ArgumentException("UpdateDefinedCommunicationChannel failed: null or empty Communication Channel Name");
            }
            // The existence check runs before ResetParameters because
            // GetDefinedCommunicationChannel resets the shared parameters.
            if (GetDefinedCommunicationChannel(communicationChannel.Id) == null)
            {
                throw new ArgumentException(String.Format("UpdateDefinedCommunicationChannel failed: no Communication Channel with Id = {0} defined", communicationChannel.Id));
            }

            try
            {
                ResetParameters();

                SetInputParameter("@Channel"              , System.Data.SqlDbType.Char, communicationChannel.Id);
                SetInputParameter("@ChannelName"          , System.Data.SqlDbType.Char, communicationChannel.Name);
                // A null second-language name is sent as DBNull.Value, so the column is cleared.
                SetInputParameter("@ChannelNameSecondLanguage", System.Data.SqlDbType.Char, communicationChannel.NameSecondLanguage == null ? DBNull.Value : (object)communicationChannel.NameSecondLanguage);

                ExecuteScalar(
                    @"
                    UPDATE [dbo].Defined_Communication_Channels
                    SET   ChannelName               = @ChannelName,
                          ChannelNameSecondLanguage = @ChannelNameSecondLanguage
                    WHERE Channel                   = @Channel;
                ");

                return GetDefinedCommunicationChannel(communicationChannel.Id);
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in UpdateDefinedCommunicationChannel {communicationChannel.Id} {communicationChannel.Name} {communicationChannel.NameSecondLanguage}", ex);
                throw;
            }
        }

        /// <summary>
        /// Removal is done by GCUSP_Delete_Defined_Communication_Channel with the user trace
        /// attached, unlike the plain DELETE used for agencies and categories.
        /// </summary>
        public void DeleteDefinedCommunicationChannel(string id, UserTrace userTrace)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@Channel", System.Data.SqlDbType.Char   , id);
                SetInputParameter("@SiteId" , System.Data.SqlDbType.NVarChar, userTrace.SiteId);
                SetInputParameter("@UserId" , System.Data.SqlDbType.NVarChar, userTrace.UserId);
                SetInputParameter("@PCID"   , System.Data.SqlDbType.SmallInt, userTrace.PCID);

                ExecuteScalar("GCUSP_Delete_Defined_Communication_Channel", System.Data.CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in DeleteDefinedCommunicationChannel {id} {userTrace.SiteId} {userTrace.UserId} {userTrace.PCID}", ex);
                throw;
            }
        }

        #endregion

        #region Data readers

        /// <summary>
        /// Maps the two online-consent columns. A NULL or empty guardian name becomes null, and a
        /// NULL date becomes a null DateTime?.
        /// </summary>
        private ParentalConsentForOnlineServices ParentalConsentFromDataReader(SqlDataReader dr)
        {
            return new ParentalConsentForOnlineServices
            {
                GuardianName             = String.IsNullOrEmpty(Convert.ToString(dr["OnlineConsentGuardianName"])) ? null : Convert.ToString(dr["OnlineConsentGuardianName"]),
                ConsentDate              = (dr.IsDBNull(dr.GetOrdinal("OnlineConsentDate")) ? (DateTime?)null : dr.GetDateTime(dr.GetOrdinal("OnlineConsentDate"))),
            };
        }

        /// <summary>
        /// Trims the Char-padded key and name. isSystem and isHidden are true for any value above
        /// zero.
        /// </summary>
        private DefinedAgencyCategory DefinedAgencyCategoryFromDataReader(SqlDataReader dr)
        {
            return new DefinedAgencyCategory
            {
                Id                    = Convert.ToString(dr["Category"]).Trim(),
                Name                  = Convert.ToString(dr["CategoryName"]).Trim(),
                isSystem              = Convert.ToInt32(dr["isSystem"]) > 0,
                isHidden              = Convert.ToInt32(dr["isHidden"]) > 0,
            };
        }

        /// <summary>
        /// Convert.ToString turns NULL columns into empty strings, so the optional text fields come
        /// back empty rather than null, while a NULL ExpiryDate stays null. ConsentCount is filled
        /// only when the reader has that column, as in GetDefinedAgenciesWithConsentCount.
        /// </summary>
        private DefinedAgency DefinedAgencyFromDataReader(SqlDataReader dr)
        {
            return new DefinedAgency
            {
                CategoryId                      = Convert.ToString(dr["Category"]).Trim(),
                CategoryName                    = Convert.ToString(dr["CategoryName"]).Trim(),
                Id                              = Convert.ToString(dr["Agency"]).Trim(),
                Name                            = Convert.ToString(dr["AgencyName"]).Trim(),
                NameSecondLanguage              = Convert.ToString(dr["AgencyNameSecondLanguage"]).Trim(),
                Description                     = Convert.ToString(dr["AgencyDescription"]).Trim(),
                DescriptionSecondLanguage       = Convert.ToString(dr["AgencyDescriptionSecondLanguage"]).Trim(),
                ExpiryDate                      = (dr.IsDBNull(dr.GetOrdinal("ExpiryDate")) ? (DateTime?)null : dr.GetDateTime(dr.GetOrdinal("ExpiryDate"))),
                isActive                        = Convert.ToInt32(dr["isActive"]) > 0,
                isSystem                        = Convert.ToInt32(dr["isSystem"]) > 0,
                isHidden                        = Convert.ToInt32(dr["isHidden"]) > 0,

                ConsentCount                    = dr.FieldExists("ConsentCount") ? Convert.ToInt32(dr["ConsentCount"]) : (int?)null,
            };
        }

        /// <summary>
        /// Maps a channel row in the same way. FieldExists decides whether ConsentCount is read or
        /// left null.
        /// </summary>
        private DefinedCommunicationChannel DefinedCommunicationChannelFromDataReader(SqlDataReader dr)
        {
            return new DefinedCommunicationChannel
            {
                Id                              = Convert.ToString(dr["Channel"]).Trim(),
                Name                            = Convert.ToString(dr["ChannelName"]).Trim(),
                NameSecondLanguage              = Convert.ToString(dr["ChannelNameSecondLanguage"]).Trim(),
                isSystem                        = Convert.ToInt32(dr["isSystem"]) > 0,

                ConsentCount                    = dr.FieldExists("ConsentCount") ? Convert.ToInt32(dr["ConsentCount"]) : (int?)null,
            };
        }

        #endregion

        #region Online Services

        /// <summary>
        /// Carries the old and new guardian values, the user trace and the member id into
        /// DoEventLoggingForOnlineServicesConsent.
        /// </summary>
        private class OnlineServicesConsentWrapper
        {            
            public Guardian nGuardian { get; set; }
            public Guardian oGuardian { get; set; }

            public string SiteId { get; set; }
            public string UserId { get; set; }
            public short  PCID   { get; set; }
            public int MemberId { get; set; }
        }
        
        /// <summary>
        /// Writes event-log entries describing how the online-services consent changed. It compares
        /// the guardian name first and then the consent day.
        /// </summary>
        void DoEventLoggingForOnlineServicesConsent(OnlineServicesConsentWrapper wrapper)
        {
            EventLog eventLog = new EventLog();
            // Name cases: a new empty name logs a revocation. An old empty name with a new name
            // logs the given-consent and consent-date entries and returns. Two different non-empty
            // names log a guardian change and fall through to the date check.
            if (wrapper.oGuardian.GuardianName != wrapper.nGuardian.GuardianName)
            {
                if (String.IsNullOrEmpty(wrapper.nGuardian.GuardianName))
                {
                    eventLog.WriteEventLog(wrapper.SiteId, 3, wrapper.UserId, wrapper.PCID, wrapper.MemberId, 0, "The user has revoked consent for online services.", "Members", "Online services consent", "", "");
                }
                else
                {
                    if (String.IsNullOrEmpty(wrapper.oGuardian.GuardianName))
                    {
                        eventLog.WriteEventLog(wrapper.SiteId, 3, wrapper.UserId, wrapper.PCID, wrapper.MemberId, 0, "The user has given consent for online services.", "Members", "Online services consenting parent/guardian", "", wrapper.nGuardian.GuardianName);
                        eventLog.WriteEventLog(wrapper.SiteId, 3, wrapper.UserId, wrapper.PCID, wrapper.MemberId, 0, "", "Members", "Online services consent date", "", wrapper.nGuardian.ConsentDate.ToString());
                        // Returning here skips the date comparison, since a first consent has
                        // already logged its date.
                        return;
                    }
                    else
                    {
                        eventLog.WriteEventLog(wrapper.SiteId, 3, wrapper.UserId, wrapper.PCID, wrapper.MemberId, 0, "The user has changed the consenting parent/guardian.", "Members", "Online services consenting parent/guardian", wrapper.oGuardian.GuardianName, wrapper.nGuardian.GuardianName);
                    }
                }
            }

            // Dates are compared by calendar day only, so a new time on the same day writes
            // nothing. If either date is null, no date entry is written.
            if (wrapper.oGuardian.ConsentDate != null && wrapper.nGuardian.ConsentDate != null)
            {
                if (wrapper.oGuardian.ConsentDate.Value.Date != wrapper.nGuardian.ConsentDate.Value.Date)
                {
                    eventLog.WriteEventLog(wrapper.SiteId, 3, wrapper.UserId, wrapper.PCID, wrapper.MemberId, 0, "The user has changed the consent date.", "Members", "Online services consent date", wrapper.oGuardian.ConsentDate.ToString(), wrapper.nGuardian.ConsentDate.ToString());
                }
            }
        }

        /// <summary>
        /// Holds a member's online-consent guardian name and consent date, either as read from
        /// Members or as about to be saved.
        /// </summary>
        class Guardian
        {
            public String             GuardianName { get; set; }
            public DateTime?          ConsentDate { get; set; }  
        }

        /// <summary>
        /// Reads the current guardian values before they are overwritten. A member id with no row
        /// gives a Guardian with both properties unset.
        /// </summary>
        Guardian GetOldGuardianData(int memberId)
        {
            ResetParameters();

            SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);

            string sql = @"SELECT OnlineConsentGuardianName, OnlineConsentDate FROM [dbo].Members
                        WHERE ID = @MemberID";

            using (var dr = ExecuteCommand(sql))
            {
                if (dr.Read())
                {                    
                    Guardian guardian = new Guardian();
                    // Convert.ToString of a null object returns String.Empty, so a NULL name is
                    // read as an empty string.
                    guardian.GuardianName = Convert.ToString(dr["OnlineConsentGuardianName"] is DBNull ? null : dr["OnlineConsentGuardianName"]);
                    guardian.ConsentDate = Convert.ToDateTime(dr["OnlineConsentDate"] is DBNull ? null : dr["OnlineConsentDate"]);
                    return guardian;
                }
            }

            return new Guardian();
        }

        /// <summary>
        /// Writes the guardian name and consent date to the member row.
        /// </summary>
        void SaveNewGuardian(int memberId, Guardian newGuardian)
        {
            ResetParameters();
            // An empty name and no date means consent is being cleared, so DBNull.Value is sent
            // explicitly for both columns.
            if (String.IsNullOrEmpty(newGuardian.GuardianName) && !newGuardian.ConsentDate.HasValue)
            {
                SetInputParameter("@OnlineConsentGuardianName", System.Data.SqlDbType.NVarChar, DBNull.Value);
                SetInputParameter("@OnlineConsentDate", System.Data.SqlDbType.DateTime, DBNull.Value);
            }
            else
            {
                SetInputParameter("@OnlineConsentGuardianName", System.Data.SqlDbType.NVarChar, newGuardian.GuardianName);
                SetInputParameter("@OnlineConsentDate", System.Data.SqlDbType.DateTime, newGuardian.ConsentDate);
            }
            SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);

            ExecuteScalar(
                    @"
                    UPDATE [dbo].Members
			        SET OnlineConsentGuardianName = @OnlineConsentGuardianName, 
				        OnlineConsentDate = @OnlineConsentDate
			        WHERE ID = @MemberID
                ");
        }

        /// <summary>
        /// Checks and normalises the request, captures the old guardian values, saves the new ones
        /// and then logs the difference. Reading before saving is what lets the log show both old
        /// and new values.
        /// </summary>
        public void UpdateParentalConsentOnlineServices(int memberId, string guardianName, UserTrace userTrace, DateTime? consentDate = null)
        {
            if (memberId <= 0)
            {
                throw new ArgumentException("UpdateParentalConsentOnlineServices failed: null or empty Member Id");
            }
            // A date without a name is rejected. Clearing consent therefore means passing no name
            // and no date.
            if (String.IsNullOrEmpty(guardianName) && consentDate != null)
            {
                throw new ArgumentException("UpdateParentalConsentOnlineServices failed: null or empty Guardian Name");
            }

            // A name with no date is stamped with local time. For example, a call with a name and
            // consentDate omitted stores DateTime.Now as the consent date.
            if (!String.IsNullOrEmpty(guardianName) && consentDate == null)
            {
                consentDate = DateTime.Now;
            }

            try
            {
                Guardian nguardian = new Guardian()
                {
                    GuardianName = guardianName,
                    ConsentDate = consentDate
                };

                // Must run before SaveNewGuardian, or the old values would already be overwritten.
                Guardian oguardian = GetOldGuardianData(memberId);
                SaveNewGuardian(memberId, nguardian);
                OnlineServicesConsentWrapper wrapper = new OnlineServicesConsentWrapper
                {
                    oGuardian = oguardian,
                    nGuardian = nguardian,
                    PCID = userTrace.PCID,
                    SiteId = userTrace.SiteId,
                    UserId = userTrace.UserId,
                    MemberId = memberId
                };
                // Logging runs only after a successful save. A failed save jumps to the catch
                // below with no event entries written.
                DoEventLoggingForOnlineServicesConsent(wrapper);
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in UpdateParentalConsentOnlineServices {memberId} {guardianName}", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the member's online-consent fields, or null when no member has that id.
        /// </summary>
        public ParentalConsentForOnlineServices GetConsentDetailsForOnlineServices(int memberId)
        {
            if (memberId <= 0)
            {
                // Argument check outside the try, so this exception is not logged.
                throw new ArgumentException("GetConsentDetailsForOnlineServices failed: null or empty Member Id");
            }

            try
            {
                ResetParameters();

                SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);

                using (var dr = ExecuteCommand(@"SELECT OnlineConsentGuardianName, OnlineConsentDate FROM [dbo].Members WHERE ID = @MemberID"))
                {
                    return dr.Select(r => ParentalConsentFromDataReader(r)).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in GetConsentDetailsForOnlineServices {memberId}", ex);
                throw;
            }
        }


        #endregion

        #region Privacy Policy

        /// <summary>
        /// Carries the previous privacy-policy values, the new signature date, the user trace and
        /// the member id into DoEventLoggingForPrivacyPolicy.
        /// </summary>
        private class PrivacyPolicyWrapper
        {
            public PrivacyPolicy oPrivacyPolicy { get; set; }
            public DateTime SignatureDate { get; set; }

            public string SiteId { get; set; }
            public string UserId { get; set; }
            public short PCID { get; set; }
            public int MemberId { get; set; }
        }

        /// <summary>
        /// Public because GetPrivacyPolicy returns it. An Indicator of 0 is what the logging treats
        /// as not yet signed. Date holds DateTime.MinValue when no date is stored.
        /// </summary>
        public class PrivacyPolicy 
        {
            public int Indicator { get; set; }
            public DateTime Date { get; set; }
        }

        /// <summary>
        /// Reads the sign indicator and date for a member. A NULL indicator becomes 0, and a member
        /// id with no row gives a PrivacyPolicy with default values.
        /// </summary>
        PrivacyPolicy GetOldPrivacyPolicyData(int memberId)
        {
            ResetParameters();

            SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);

            string sql = @"
                     SELECT PrivacyPolicySignedDate, PrivacyPolicySignedInd FROM [dbo].Members
                        WHERE ID = @MemberID
                ";

            using (var dr = ExecuteCommand(sql))
            {
                if (dr.Read())
                {
                    PrivacyPolicy privacyPolicy = new PrivacyPolicy();
                    privacyPolicy.Indicator = Object.Equals(dr["PrivacyPolicySignedInd"], DBNull.Value) ? 0 : Convert.ToInt32(dr["PrivacyPolicySignedInd"]);
                    // Convert.ToDateTime of null returns DateTime.MinValue, so a NULL signed date
                    // is read as MinValue.
                    privacyPolicy.Date = Convert.ToDateTime(dr["PrivacyPolicySignedDate"] is DBNull ? null : dr["PrivacyPolicySignedDate"]);
                    return privacyPolicy;
                }
            }

            return new PrivacyPolicy();
        }

        /// <summary>
        /// Marks the member as signed and stores the date. The indicator is always set to 1, so
        /// this method cannot unsign.
        /// </summary>
        void SaveNewPrivacyPolicy(int memberId, DateTime signatureDate)
        {
            ResetParameters();

            SetInputParameter("@PrivacyPolicySignedDate", System.Data.SqlDbType.DateTime, signatureDate);
            SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);

            ExecuteScalar(
                    @"
                    UPDATE [dbo].Members
			        SET PrivacyPolicySignedInd = 1, 
				        PrivacyPolicySignedDate = @PrivacyPolicySignedDate
			        WHERE ID = @MemberID
                ");
        }

        /// <summary>
        /// An Indicator of 0 is logged as a first signing, with the flag going from false to true
        /// and a date entry. Otherwise only a different date is logged. The stored value is
        /// compared with signatureDate.Date, so a stored midnight value and a new signature later
        /// that same day count as equal.
        /// </summary>
        void DoEventLoggingForPrivacyPolicy(PrivacyPolicyWrapper wrapper)
        {
            EventLog eventLog = new EventLog();
            
            if (wrapper.oPrivacyPolicy.Indicator == 0)
            {
                eventLog.WriteEventLog(wrapper.SiteId, 3, wrapper.UserId, wrapper.PCID, wrapper.MemberId, 0, "The user has signed the privacy policy.", "Members", "Privacy Policy Signed", "false", "true");
                eventLog.WriteEventLog(wrapper.SiteId, 3, wrapper.UserId, wrapper.PCID, wrapper.MemberId, 0, "", "Members", "Privacy Policy Date Signed", "", wrapper.SignatureDate.ToShortDateString());
            }
            else
            {
                if (wrapper.oPrivacyPolicy.Date != wrapper.SignatureDate.Date)
                {
                    eventLog.WriteEventLog(wrapper.SiteId, 3, wrapper.UserId, wrapper.PCID, wrapper.MemberId, 0, "The user updated their privacy policy sign date.", "Members", "Privacy Policy Date Signed", wrapper.oPrivacyPolicy.Date.ToShortDateString(), wrapper.SignatureDate.ToShortDateString());
                }
            }
        }

        /// <summary>
        /// Checks the arguments, then reads the old values, saves the signature and logs the
        /// change, in that order.
        /// </summary>
        public void SignPrivacyPolicy(int memberId, DateTime signatureDate, UserTrace userTrace)
        {
            if (memberId <= 0)
            {
                throw new System.ArgumentException("SignPrivacyPolicy failed: Member Id not set");
            }

            // DateTime.MinValue is the default for an unset DateTime, so it is treated as no date
            // given.
            if (signatureDate.Equals(DateTime.MinValue))
            {
                throw new System.ArgumentException("SignPrivacyPolicy failed: Signature Date not set");
            }

            try
            {                
                PrivacyPolicy oprivacyPolicy = GetOldPrivacyPolicyData(memberId);
                // Saved after the old values are read, so the log can compare them.
                SaveNewPrivacyPolicy(memberId, signatureDate);
                PrivacyPolicyWrapper wrapper = new PrivacyPolicyWrapper
                {
                    oPrivacyPolicy = oprivacyPolicy,
                    SignatureDate = signatureDate,
                    PCID = userTrace.PCID,
                    SiteId = userTrace.SiteId,
                    UserId = userTrace.UserId,
                    MemberId = memberId
                };
                DoEventLoggingForPrivacyPolicy(wrapper);
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in SignPrivacyPolicy {memberId}", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the stored values through the same helper that SignPrivacyPolicy uses. There is
        /// no try/catch, so failures are not logged here.
        /// </summary>
        public PrivacyPolicy GetPrivacyPolicy(int memberId)
        {
            return GetOldPrivacyPolicyData(memberId);
        }

        #endregion

        #region Member Consent Channel and Agency

        /// <summary>
        /// Counts the member's consent rows for one channel whose agency appears in the agencies
        /// list, and returns true when at least one exists.
        /// </summary>
        public bool DoesMemberHaveConsent(int memberId, string agencies, string channel)
        {
            if (memberId <= 0)
            {
                throw new System.ArgumentException("DoesMemberHaveConsent: Invalid Member Id");
            }
            if (string.IsNullOrEmpty(agencies))
            {
                throw new System.ArgumentException("DoesMemberHaveConsent: Invalid agencies");
            }
            if (string.IsNullOrEmpty(channel))
            {
                throw new System.ArgumentException("DoesMemberHaveConsent: Invalid channel");
            }

            try
            {
                ResetParameters();

                SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);
                // A size of -1 gives the agencies parameter maximum length; the channel parameter
                // is sized 16.
                SetInputParameter("@Agencies", System.Data.SqlDbType.NVarChar, -1, agencies);
                SetInputParameter("@Channel", System.Data.SqlDbType.NVarChar, 16, channel);

                // CHARINDEX looks for the trimmed agency wrapped in commas, so @Agencies must be
                // comma-delimited with a comma at each end. With ",A,B," the agency A matches as
                // ",A,". With "A,B" it does not match, and with ",AB," the agency A is not
                // mistaken for a match.
                string sql =
                    @"
                    SELECT COUNT(*) AS Count FROM [dbo].Member_Consent
                        WHERE MemberID = @MemberID
                        AND Channel = @Channel
                        AND CHARINDEX(',' + RTRIM(Agency) + ',', @Agencies) > 0
                ";

                using (var dr = ExecuteCommand(sql))
                {
                    if (dr.Read())
                    {
                        return Convert.ToInt32(dr["Count"]) > 0;
                    }
                }
            }
            catch (Exception ex)
            {
                AppException.LogError($"Error in DoesMemberHaveConsent {memberId} {agencies} {channel}", ex);
                throw;
            }

            // Reached only if the reader yields no row. COUNT(*) returns a row, so normally the
            // branch above supplies the result.
            return false;            
        }

        #endregion

        #region Consent Manifest

        /// <summary>
        /// Counts all member rows; 0 is returned only when the reader yields no row.
        /// </summary>
        public int GetMemberCount()
        {
            try
            {
                ResetParameters();

                string sql =
                    @"
                    SELECT COUNT(*) AS Count FROM [dbo].Members
                ";

                using (var dr = ExecuteCommand(sql))
                {
                    if (dr.Read())
                    {
                        return Convert.ToInt32(dr["Count"]);
                    }
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetMemberCount", ex);
                throw;
            }

            return 0;
        }

        /// <summary>
        /// Returns the ids of members with at least one consent row whose agency and channel are
        /// both defined. The inner joins drop rows with unknown keys, and GROUP BY lists each
        /// member once.
        /// </summary>
        public List<int> GetMembersWithConsent()
        {
            var results = new List<int>();
            try
            {
                ResetParameters();
                
                string sql =
                    @"
                    SELECT m.Id FROM [dbo].Members m
                    INNER JOIN [dbo].Member_Consent mc ON mc.MemberID = m.id
                    INNER JOIN [dbo].Defined_Agencies da ON da.Agency = mc.Agency 
                    INNER JOIN [dbo].Defined_Communication_Channels dcc ON dcc.Channel = mc.Channel
                    GROUP BY m.id
                ";

                using (var dr = ExecuteCommand(sql))
                {
                    while (dr.Read())
                    {
                        results.Add(Convert.ToInt32(dr["Id"]));
                    }
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetMembersWithConsent", ex);
                throw;
            }

            return results;
        }

        /// <summary>
        /// Lists the member's channel consents stored under the agency 'COMPREF', with each
        /// channel's name taken from the channel table.
        /// </summary>
        public List<MemberConsentChannel> GetMemberChannels(int memberId)
        {
            var results = new List<MemberConsentChannel>();
            try
            {
                ResetParameters();
                SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);

                string sql =
                    @"
                    SELECT mc.Channel, mc.CaptureDate, dcc.ChannelName FROM [dbo].Member_Consent mc
                    INNER JOIN [dbo].Defined_Communication_Channels dcc ON dcc.Channel = mc.Channel
                    WHERE mc.MemberId=@MemberId AND mc.Agency='COMPREF'
                ";

                using (var dr = ExecuteCommand(sql))
                {
                    while (dr.Read())
                    {
                        // Channel codes and names are trimmed of Char padding.
                        results.Add(new MemberConsentChannel
                        {
                            Channel = Convert.ToString(dr["Channel"]).Trim(),
                            ChannelName = Convert.ToString(dr["ChannelName"]).Trim(),
                            CaptureDate = Convert.ToDateTime(dr["CaptureDate"])
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetMemberChannels", ex);
                throw;
            }

            return results;
        }

        /// <summary>
        /// Lists the member's agency consents other than 'COMPREF', the complement of
        /// GetMemberChannels' filter. DISTINCT drops rows that repeat all five selected columns,
        /// for example the same agency consented on several channels with identical dates and
        /// guardian.
        /// </summary>
        public List<MemberConsentAgency> GetMemberAgencies(int memberId)
        {
            var results = new List<MemberConsentAgency>();
            try
            {
                ResetParameters();
                SetInputParameter("@MemberID", System.Data.SqlDbType.Int, memberId);

                string sql =
                    @"
                    SELECT DISTINCT mc.Agency, mc.CaptureDate, mc.ExpiryDate, mc.GuardianName, da.AgencyName FROM [dbo].Member_Consent mc
                    INNER JOIN [dbo].Defined_Agencies da ON da.Agency = mc.Agency 
                    WHERE mc.memberid=@MemberId AND mc.Agency <>'COMPREF'
                ";

                using (var dr = ExecuteCommand(sql))
                {
                    while (dr.Read())
                    {
                        // Text columns are trimmed of Char padding; a NULL guardian name becomes
                        // an empty string through Convert.ToString.
                        results.Add(new MemberConsentAgency
                        {
                            Agency = Convert.ToString(dr["Agency"]).Trim(),
                            AgencyName = Convert.ToString(dr["AgencyName"]).Trim(),
                            GuardianName = Convert.ToString(dr["GuardianName"]).Trim(),
                            CaptureDate = Convert.ToDateTime(dr["CaptureDate"]),
                            ExpiryDate = Convert.ToDateTime(dr["ExpiryDate"])
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in GetMemberAgencies", ex);
                throw;
            }

            return results;
        }

        #endregion        
    }
}
