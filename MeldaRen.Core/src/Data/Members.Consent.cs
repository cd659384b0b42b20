/*
 * Adds to the Members data object consent change logging, consent form XML, deprecated channel and
 * agency lookups, setup of credential encryption jobs, and flags for booking on behalf of others.
 * LogConsentUpdate compares the consent a member has stored with a ConsentDetailsWrapper, using
 * the agencies and channels that DataProtection defines, and writes event log entries and
 * correspondence notes for what was added or removed. The encryption helpers each run one
 * statement or stored procedure against job tables; the step and schedule methods take a
 * jobConfigId, the kind of id InsertEncryptionJobConfig returns. Parameters live on the shared
 * base object, and each method that sets them calls ResetParameters first.
 */
#region System Namespaces

using System;
using System.Linq.Expressions;
using MeldaRen.Core.Buisness;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data;
using System.Text.RegularExpressions;

#endregion // System Namespaces

#region Other Namespaces

using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Constants;
using System.Data.SqlClient;

#endregion // Other Namespaces

namespace MeldaRen.Core.Data
{
	public partial class Members : BaseDataObject, IMembersData
	{
		/// <summary>
		/// Compares by whether a campaign or channel id occurs at all in the old and new lists, not
		/// record by record, so an id present in both produces no entry even if its dates changed.
		/// Only ids found in DataProtection's defined lists are considered. Additions are logged as
		/// event 518 and removals as 519; when doCorrespondence is true, one note for removals and
		/// one for additions are written after all four loops, and only if they have text.
		/// </summary>
		private void LogConsentUpdate(ConsentDetailsWrapper data, bool doEventLog = true, bool doCorrespondence = false)
		{
			//Get defined categories and channels
			List<DefinedAgency> definedCampaigns;
			List<DefinedCommunicationChannel> definedChannels;
			// Both lookups run inside one DataProtection instance, which is disposed before any
			// member data is read.
			using(var dp = new DataProtection())
			{
				definedCampaigns = dp.GetDefinedAgencies();
				definedChannels = dp.GetDefinedCommunicationChannels();
			}

			//Get old Consent
			var member = new Member(data.MemberId);
			// The stored consent is the baseline for the comparison; data.Consents is the proposed
			// new state.
			var oldConsent = member.GetMemberConsent(data.MemberId);

			var newConsents = data.Consents;
			
			var eventLog = new EventLog();

			// With no acting user supplied, the member's own UserID is recorded as the actor in
			// event log entries and as raiser and handler of the notes.
			if(null == data.UserId)
				data.UserId = member.UserID;

			//Used to insert correspondence records
			var helper = new CorrespondenceHelper();
			// Summaries gather text across both the campaign loops and the channel loops, so a
			// single save yields at most two notes.
			var newConsentsCorrespondSummary = new StringBuilder();
			var removedConsentsCorrespondSummary = new StringBuilder();

			//New campaigns added
			foreach(var campaign in definedCampaigns.Where(c => newConsents.Any(nc => nc.CampaignId.Equals(c.Id))).Where(c => !oldConsent.Any(oc => oc.CampaignId.Equals(c.Id))))
			{
				// This loop covers defined campaigns that appear in the new consents and not in
				// the old. The logged value is the latest capture date among that campaign's new
				// records; two records for the same campaign on different channels log the later
				// of the two dates.
				if(doEventLog)
				{
					eventLog.WriteEventLog(member.SiteID, 518, data.UserId, data.PcId, member.MemberId, 0, "The user has given consent to receive information about : " + campaign.Name, "Members Consent", "Capture date", "", (newConsents.Where(nc => nc.CampaignId.Equals(campaign.Id)).Select(nc => nc.CaptureDate).Max()).ToString());
				}

				// Campaigns in the COMPREF category are still event-logged but left out of the
				// correspondence note.
				if(doCorrespondence && campaign.CategoryId != "COMPREF")
				{
					// Takes the newest record for the campaign; it cannot be null, because the
					// loop only visits campaigns with at least one new record.
					var newConsent = newConsents.Where(nc => nc.CampaignId.Equals(campaign.Id)).OrderByDescending(nc => nc.CaptureDate).FirstOrDefault();

					newConsentsCorrespondSummary.AppendLine("New campaign consent:");
					newConsentsCorrespondSummary.AppendLine("Campaign: " + campaign.CategoryName + ": " + campaign.Name);
					// A null guardian name prints N/A; an empty string prints as empty.
					newConsentsCorrespondSummary.AppendLine("Parental consent given by: " + (newConsent.GuardianName == null ? "N/A" : newConsent.GuardianName));
					newConsentsCorrespondSummary.AppendLine("Consent date: " + newConsent.CaptureDate.ToShortDateString());
					// A consent without an expiry date prints N/A instead of a date.
					newConsentsCorrespondSummary.AppendLine("Expiry date: " + (newConsent.ExpiryDate.HasValue ? newConsent.ExpiryDate.ToDateTime().ToShortDateString() : "N/A"));
					newConsentsCorrespondSummary.AppendLine();
				}
			}

			//Campaigns removed
			foreach(var campaign in definedCampaigns.Where(c => oldConsent.Any(oc => oc.CampaignId.Equals(c.Id))).Where(c => !newConsents.Any(nc => nc.CampaignId.Equals(c.Id))))
			{
				// This loop covers campaigns consented before but absent now; a withdrawal event
				// carries no capture date value.
				if(doEventLog)
				{
					eventLog.WriteEventLog(member.SiteID, 519, data.UserId, data.PcId, member.MemberId, 0, "The user has withdrawn consent to receive information about : " + campaign.Name, "Members Consent History", string.Empty, string.Empty, string.Empty);
				}

				if(doCorrespondence && campaign.CategoryId != "COMPREF")
				{
					// A removal is one line with no dates, since no new record exists to take them
					// from.
					removedConsentsCorrespondSummary.AppendLine("Campaign consent removed: " + campaign.CategoryName + ": " + campaign.Name);
				}
			}

			//New channels added
			foreach(var channel in definedChannels.Where(c => newConsents.Any(nc => nc.ChannelId.Equals(c.Id))).Where(c => !oldConsent.Any(oc => oc.ChannelId.Equals(c.Id))))
			{
				// Channels follow the campaign rules, except that no category filter applies, so
				// every added or removed channel reaches the note.
				if(doEventLog)
				{
					eventLog.WriteEventLog(member.SiteID, 518, data.UserId, data.PcId, member.MemberId, 0, "The user has given consent to receive information via " + channel.Name, "Members Consent", "Capture date", "", (newConsents.Where(nc => nc.ChannelId.Equals(channel.Id)).Select(nc => nc.CaptureDate).Max()).ToString());
				}

				if(doCorrespondence)
				{
					// Newest new record for this channel, which is certain to exist for the same
					// reason as in the campaign loop.
					var newConsent = newConsents.Where(nc => nc.ChannelId.Equals(channel.Id)).OrderByDescending(nc => nc.CaptureDate).FirstOrDefault();

					newConsentsCorrespondSummary.AppendLine("New communication channel consent:");
					newConsentsCorrespondSummary.AppendLine("Communication channel type: " + channel.Name);
					newConsentsCorrespondSummary.AppendLine("Consent date: " + newConsent.CaptureDate.ToShortDateString());
					newConsentsCorrespondSummary.AppendLine();
				}
			}

			//Channels removed
			foreach(var channel in definedChannels.Where(c => oldConsent.Any(oc => oc.ChannelId.Equals(c.Id))).Where(c => !newConsents.Any(nc => nc.ChannelId.Equals(c.Id))))
			{
				// A channel present in the old consent and absent from the new one counts as
				// withdrawn.
				if(doEventLog)
				{
					eventLog.WriteEventLog(member.SiteID, 519, data.UserId, data.PcId, member.MemberId, 0, "The user has withdrawn consent to receive information via " + channel.Name, "Members Consent History", string.Empty, string.Empty, string.Empty);
				}

				if(doCorrespondence)
				{
					removedConsentsCorrespondSummary.AppendLine("Communication channel consent removed: " + channel.Name);
				}
			}

			//Insert consent change correspondence records
			if(removedConsentsCorrespondSummary.ToString() != "")
			{
				// The removal note is added before the consent-given note; both are priority 1
				// notes raised and handled by the same user.
				var correspondence = new CorrespondenceDetail
				{
					CorrespondenceType = CorrespondenceType.Note,
					Details = removedConsentsCorrespondSummary.ToString(),
					Subject = "Member consent withdrawn",
					MemberID = member.MemberId,
					RaisedByUserID = data.UserId,
					HandlerUserID = data.UserId,
					Priority = 1
				};
				helper.AddCorrespondence(correspondence, member.SiteID);
			}

			// Written independently of the removal note, so one save can produce both notes.
			if(newConsentsCorrespondSummary.ToString() != "")
			{
				var correspondence = new CorrespondenceDetail
				{
					CorrespondenceType = CorrespondenceType.Note,
					Details = newConsentsCorrespondSummary.ToString(),
					Subject = "Member consent given",
					MemberID = member.MemberId,
					RaisedByUserID = data.UserId,
					HandlerUserID = data.UserId,
					Priority = 1
				};
				helper.AddCorrespondence(correspondence, member.SiteID);
			}
		}

		/// <summary>
		/// Builds the consent form XML by plain string formatting, so values other than the
		/// guardian name are inserted without XML escaping. A null or empty Consents list yields
		/// an empty Form element.
		/// </summary>
		private string GetXml(ConsentDetailsWrapper data)
		{
			StringBuilder consentXml = new StringBuilder();

			// MemberId is placed in a single-quoted attribute.
			consentXml.Append(string.Format("<Form Type='Member Consent Table' MemberID='{0}'>", data.MemberId));

			if(data.Consents != null && data.Consents.Any())
			{
				foreach(var consent in data.Consents)
				{
					consentXml.Append("<Consent>");
					consentXml.Append(string.Format("<Agency>{0}</Agency>", consent.CampaignId));
					consentXml.Append(string.Format("<Channel>{0}</Channel>", consent.ChannelId));
					// A consent without an expiry date yields an empty ExpiryDate element, since
					// string.Format writes null arguments as empty text.
					consentXml.Append(string.Format("<ExpiryDate>{0:yyyy-MM-dd}</ExpiryDate>", consent.ExpiryDate));
					consentXml.Append(string.Format("<CaptureDate>{0:yyyy-MM-dd}</CaptureDate>", consent.CaptureDate));
					// SecurityElement.Escape returns null for a null name, which also gives an
					// empty element.
					consentXml.Append(string.Format("<GuardianName>{0}</GuardianName>", System.Security.SecurityElement.Escape(consent.GuardianName)));
					consentXml.Append("</Consent>");
				}
			}
			consentXml.Append("</Form>");

			return consentXml.ToString();
		}

		/// <summary>
		/// Maps every row the stored procedure returns into a list; a null or empty table gives an
		/// empty list, not null.
		/// </summary>
		[Obsolete("GetAllCommunicationChannels is deprecated, please use MeldaRen.Core.Buisness.DataProtection DefinedCommunicationChannels instead.")]
		public List<CommunicationChannels> GetAllCommunicationChannels()
		{
			List<CommunicationChannels> channels = new List<CommunicationChannels>();
            // No parameters are set afterwards, so the procedure runs with none.
            ResetParameters();
			DataTable dt = ExecuteDataTable("GCUSP_GetAllCommunicationChannels", CommandType.StoredProcedure);

			if (dt != null && dt.Rows.Count > 0)
			{
				foreach (DataRow row in dt.Rows)
				{
					channels.Add(new CommunicationChannels()
					{
						Id = Convert.ToInt32(row[MemberId]),
						Channel = Convert.ToString(row["Channel"]),
						ChannelName = Convert.ToString(row["ChannelName"])
					});
				}
			}

			return channels;
		}
		
		/// <summary>
		/// Like the channel lookup, this returns an empty list for no rows.
		/// </summary>
		[Obsolete("GetAllCommunicationAgencies is deprecated, please use MeldaRen.Core.Buisness.DataProtection DefinedAgencies, DefinedAgencyCategories instead.")]
		public List<CommunicationAgencies> GetAllCommunicationAgencies()
		{
			List<CommunicationAgencies> agencies = new List<CommunicationAgencies>();

            ResetParameters();
            DataTable dt = ExecuteDataTable("GCUSP_GetAllCommunicationAgencies", CommandType.StoredProcedure);

			if (dt != null && dt.Rows.Count > 0)
			{
				foreach (DataRow row in dt.Rows)
				{
					// A DBNull ExpiryDate becomes a null AgencyExpiryDate, and IsActive and
					// IsHidden are true for any value above zero.
					agencies.Add(new CommunicationAgencies()
					{
						Id = Convert.ToInt32(row[MemberId]),
						Agency = Convert.ToString(row["Agency"]),
						AgencyName = Convert.ToString(row["AgencyName"]),
						AgencyDescription = Convert.ToString(row["AgencyDescription"]),
                        AgencyExpiryDate = (DBNull.Value.Equals(row["ExpiryDate"]) ? (DateTime?)null: Convert.ToDateTime(row["ExpiryDate"])),
                        Category = Convert.ToString(row["Category"]),
                        CategoryName = Convert.ToString(row["CategoryName"]),
                        isActive = Convert.ToInt32(row["IsActive"]) > 0,
                        isHidden = Convert.ToInt32(row["IsHidden"]) > 0
					});
				}
			}

			return agencies;
		}
        
        /// <summary>
        /// A new GUID is made on every call, so each call adds another job config. Returns the
        /// first column of the first row the procedure yields, or null when it yields no rows.
        /// </summary>
        internal int? InsertEncryptionJobConfig()
        {
			Guid jobGuid = Guid.NewGuid();
			ResetParameters();

			SetInputParameter("@JobName", SqlDbType.NVarChar, "EncryptMemberCredentials");
			SetInputParameter("@JobGuid", SqlDbType.UniqueIdentifier, jobGuid);
			using (SqlDataReader dataReader = ExecuteStoredProc("BPM_AddJobConfig"))
			{
				if (dataReader.Read())
				{
					return dataReader.GetInt32(0);
				}

				return null;
			}
        }

        /// <summary>
        /// Adds one job step whose XML holds a small query that needs a working database connection
        /// before the job can be scheduled. Returns the new step id from the first row, or null.
        /// </summary>
        internal int? InsertBpmEncryptionJobStep(Constants.Members.CredentialType type, int jobConfigId, DateTime date, string site)
        {
            // DateTime.MinValue is treated as no end date and replaced with DateTime.MaxValue for
            // the endDate attribute.
            if (date == DateTime.MinValue)
            {
                date = DateTime.MaxValue;
            }

            //Get the config entity ID for database to query
            int configId = 0;
            // If no Primary Database entity is found, configId stays 0 and that value goes into
            // configEntityId.
            string sqlQuery = "select ID FROM [dbo].ConfigEntities WHERE Description = 'Primary Database'";
            using (var dataReader = ExecuteCommand(sqlQuery))
            {
                if (dataReader.Read())
                {
                    configId = dataReader.GetInt32(0);
                }
            }

            //Determine the correct utitlity to retrieve the database's time
            var localDateCalc = IsSingleDatabase() ? "Shared.SUDF_GetLocalDate()" : "dbo.SUDF_GetLocalDate()";

            //Create the XML for a very small job to test upfront that there is
            //a valid connection to the database i.e. checked BEFORE the job can be scheduled
            string xml = string.Format("<step><sqlCommand sql=\"SELECT {4}\" hash{0}=\"true\" site=\"{2}\" endDate=\"{1}\" configEntityId=\"{3}\" /></step>",
                type, date, site, configId, localDateCalc);

            // The XML built just above puts the enum name of type after the word hash to form the
            // attribute name, and writes date in its default string form. For example, with
            // configId 3 and site "7" it contains configEntityId="3" and site="7".
            Guid jobStepGuid = Guid.NewGuid();
            ResetParameters();
            SetInputParameter("@JobConfigId", SqlDbType.Int, jobConfigId);
            SetInputParameter("@JobStepGuid", SqlDbType.UniqueIdentifier, jobStepGuid);
            SetInputParameter("@Priority", SqlDbType.Int, 1);
            SetInputParameter("@Name", SqlDbType.NVarChar, "EncryptMemberCredentials");
            SetInputParameter("@BusinessProcessId", SqlDbType.Int, 10);
            SetInputParameter("@Xml", SqlDbType.NVarChar, xml);
            using (SqlDataReader dataReader = ExecuteStoredProc("BPM_AddJobStep"))
            {
                if (dataReader.Read())
                {
                    return dataReader.GetInt32(0);
                }
                return null;
            }
        }

        /// <summary>
        /// Turns the local date into UTC for the schedule and also sends the local time zone and
        /// its daylight saving state for that date. Returns the first column of the first row, or
        /// null.
        /// </summary>
        internal int? AddEncryptionJobSchedule(int jobConfigId, DateTime date)
        {
			bool isDayLight = System.TimeZoneInfo.Local.IsDaylightSavingTime(date);
			DateTime universalDate = date.ToUniversalTime();
			// The standard zone name is sent even for summer dates; daylight saving is passed on
			// its own through @IsDayLight.
			String localTimeZoneName = System.TimeZone.CurrentTimeZone.StandardName;

            ResetParameters();
            SetInputParameter("@JobConfigId", SqlDbType.Int, jobConfigId);
            SetInputParameter("@ScheduleId", SqlDbType.Int, 1);
            SetInputParameter("@ScheduledDateTimeUTC", SqlDbType.DateTime, universalDate);
            SetInputParameter("@JobScheduleRecurrenceId", SqlDbType.Int, -1);
            SetInputParameter("@ClientTimeZoneName", SqlDbType.NVarChar, localTimeZoneName);
            // Convert.ToByte turns the flag into 1 or 0 for the bit parameter.
            SetInputParameter("@IsDayLight", SqlDbType.Bit, Convert.ToByte(isDayLight));
            using (SqlDataReader dataReader = ExecuteStoredProc("BPM_AddJobConfigToSchedule"))
            {
                if (dataReader.Read())
                {
                    return dataReader.GetInt32(0);
                }

                return null;
            }
        }

        /// <summary>
        /// Counts members in total and members with a null Secure_Password_Salt, for one site or
        /// for all sites.
        /// </summary>
        internal EncryptionStats CheckMembersEncryptionStats(string selectedSite)
        {
			EncryptionStats encryptionStats = new EncryptionStats();
			string siteWhereClauseSegment = null;
			string siteAndClauseSegment = null;
			string whereClause = null;

			ResetParameters();

			// A null or empty site, or "-1", means all sites: the filter segments stay null and no
			// @SiteId is added.
			if(!string.IsNullOrEmpty(selectedSite) && selectedSite != "-1")
			{
				siteWhereClauseSegment = " siteid = @SiteId";
				siteAndClauseSegment = " AND ";
				whereClause = " WHERE";
				SetInputParameter("@SiteId", SqlDbType.NVarChar, selectedSite);
			}

			// For site "7" this gives "...Members  WHERE siteid = @SiteId UNION ALL ... IS NULL
			// AND  siteid = @SiteId". For all sites the null segments format as empty text,
			// leaving two unfiltered counts.
			string query = string.Format("select count(*) from [dbo].Members {2}{1} UNION ALL select count(*) from [dbo].Members where Secure_Password_Salt IS NULL {0}{1}", siteAndClauseSegment, siteWhereClauseSegment, whereClause);
			using(var reader = ExecuteCommand(query))
			{
				int count = 0;

				// The first row read is stored as the total and every later row as the unencrypted
				// count.
				while(reader.Read())
				{
					if(count == 0)
					{
						encryptionStats.TotalMembers = reader.GetInt32(0);
					}
					else
					{
						encryptionStats.NonEncryptedMembers = reader.GetInt32(0);
					}

					count++;
				}
			}

			return encryptionStats;
        }

        /// <summary>
        /// Runs both deletes in one batch: job steps whose config is named
        /// EncryptMemberCredentials, and the schedule name rows with that name. The empty using
        /// block disposes the reader straight away.
        /// </summary>
        internal void DeleteEncryptionJobs()
        {
			using(ExecuteCommand(@"DELETE S FROM [dbo].JobStep S 
									INNER JOIN [dbo].JobConfig C ON C.JobConfigId = S.JobConfigId 
									AND C.JobName = 'EncryptMemberCredentials' 
									DELETE FROM [dbo].ScheduleName WHERE ScheduleName = 'EncryptMemberCredentials'"))
			{}
        }

		/// <summary>
		/// Sets the flag for the member id with no further condition; an unknown id changes no row
		/// and raises no error.
		/// </summary>
		public void CanMakeBookingsForOthers(int memberId, bool canBookForOthers)
		{
			ResetParameters();

			SetInputParameter("@MemberId", SqlDbType.Int, memberId);
			SetInputParameter("@CanBookForOthers", SqlDbType.Bit, canBookForOthers);
			using(ExecuteCommand("UPDATE [dbo].Members SET CanBookForOthersInd=@CanBookForOthers WHERE ID=@MemberId")){}
		}
		/// <summary>
		/// Updates only when the member is linked to linkedToMemberID. Returns the rows affected,
		/// so 0 means no matching linked member.
		/// </summary>
		public int SetCanBookForOthersInd(int memberId, bool canBookForOthers, int linkedToMemberID)
		{
			ResetParameters();

			SetInputParameter("@MemberId", SqlDbType.Int, memberId);
			SetInputParameter("@CanBookForOthers", SqlDbType.Bit, canBookForOthers);
			SetInputParameter("@LinkedToMemberID", SqlDbType.Int, linkedToMemberID);
			using (SqlDataReader dr = ExecuteCommand("UPDATE [dbo].Members SET CanBookForOthersInd=@CanBookForOthers WHERE ID=@MemberId AND LinkedTo=@LinkedToMemberID"))
			{
				int rs = dr.RecordsAffected;
				return rs;
			}
		}
		/// <summary>
		/// A null id is sent as DBNull, which clears the stored default.
		/// </summary>
		public void SetDefaultLinkedIDToBookFor(int memberId, int? defaultBookForID)
		{
			ResetParameters();

			SetInputParameter("@MemberId", SqlDbType.Int, memberId);
			if (!defaultBookForID.HasValue)
			{
				SetInputParameter("@DefaultLinkedIDToBookFor", SqlDbType.Int, DBNull.Value);
			}
			else
			{
				SetInputParameter("@DefaultLinkedIDToBookFor", SqlDbType.Int, defaultBookForID);
			}
			using (ExecuteCommand("UPDATE [dbo].Members SET DefaultLinkedIDToBookFor=@DefaultLinkedIDToBookFor WHERE ID=@MemberId")) { }
		}

		/// <summary>
		/// Sets the block flag for the member id alone; no link check applies.
		/// </summary>
		public void SetBlockLinkedBookingsInd(int memberId, Boolean blockLinkedToBook)
		{
			ResetParameters();

			SetInputParameter("@MemberId", SqlDbType.Int, memberId);
			SetInputParameter("@BlockLinkedBookingsInd", SqlDbType.Bit, blockLinkedToBook);
			using (ExecuteCommand("UPDATE [dbo].Members SET BlockLinkedBookingsInd=@BlockLinkedBookingsInd WHERE ID=@MemberId")) { }
		}
   }
}
