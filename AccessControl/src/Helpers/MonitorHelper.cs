using System;
using System.Collections.Generic;
using AccessControl.Models;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.ResultObjects;

namespace AccessControl.Helpers
{
	/// <summary>
	/// Wraps the access-control data layer for swipe events, heartbeats and entry overrides; the
	/// data object is created on first use and reused.
	/// </summary>
	public class MonitorHelper
	{
		private MeldaRen.Core.Data.AccessControl _accessControl;
		private LogHelper logHelper { get; set; }

		public MonitorHelper()
		{
			logHelper = logHelper ?? new LogHelper();
		}

		/// <summary>
		/// Returns the highest AccessControlEventId from the database
		/// </summary>
		/// <returns></returns>
		public int GetHighestId()
		{
			_accessControl = _accessControl ?? new MeldaRen.Core.Data.AccessControl();

			return _accessControl.GetLatestEventId();
		}

		/// <summary>
		///  Returns true or false depending on whether or not an entry point can be overridden.
		/// </summary>
		/// <param name="memberId"></param>
		/// <param name="siteId"></param>
		/// <param name="entryPoints"></param>
		/// <returns></returns>
		public bool CanOverride(int memberId, string siteId, MeldaRen.Core.Buisness.EntryPoint.EntryPoints entryPoints)
		{
			// Left at 0 when the settings are missing or unparsable, which makes the count check
			// below refuse every override.
			int overrideDays = 0;
			int overridenumber = 0;
			int overideCount = 0;

			//See if the member has already been overriden today, if so then no more overrides are allowed.
			_accessControl = _accessControl ?? new MeldaRen.Core.Data.AccessControl();

			DateTime? lastOverride = _accessControl.IsOverriden(memberId, DateTime.Today);
			// Any override already recorded today blocks further overrides, whatever the
			// configured limits.
			if (lastOverride != null && lastOverride.HasValue)
			{
				return false;
			}

			ApplicationConfigHelper config = new ApplicationConfigHelper();
			string configValue = config.GetPropertyValue("EntryOverrides", "EntryOverrideDays", siteId);
			Int32.TryParse(configValue, out overrideDays);

			configValue = config.GetPropertyValue("EntryOverrides", "NumberofEntryOverrides", siteId);
			Int32.TryParse(configValue, out overridenumber);

			// The count is only looked up when both limits are positive; otherwise it stays 0 and
			// "0 >= 0" refuses the override.
			if (overrideDays > 0 && overridenumber > 0)
			{
				overideCount = _accessControl.GetOverrideCount(memberId, overrideDays);
			}

			//See if the member has not had too many overrides recently.
			if (overideCount >= overridenumber)
			{
				return false;
			}

			//Now checks whether or not we can overwrite the entrypoint.
			MemberHelper helperMember = new MemberHelper();
			SwipeHelper swipeHelper = new SwipeHelper();

			//Member's settings
			MeldaRen.Core.Buisness.Member member = helperMember.GetMember(memberId);

			//Entry Points Settings
			MeldaRen.Core.Buisness.EntryPoint.EntryPoints entryPoint = helperMember.GetEntryPoint(entryPoints.Entrypoint.EntryPointId);

			//Can't continue with overwriting.
			if (entryPoint == null || member == null)
			{
				return false;
			}

			int? failureIndex;
			// Re-runs the normal member-swipe entry check to get the entry point's current status
			// before deciding.
			bool isEntryAllowed = helperMember.CheckEntryPoint(member, entryPoint, swipeHelper, EntrypointAccessedByType.MemberSwipe, out failureIndex);

			EntrypointResponse responseFailure = entryPoint.EntryStatus;
			bool canOverwrite = false;
			// Override is only offered when the check passes with the red-screen question status;
			// every other outcome returns false.
			if (isEntryAllowed && responseFailure == EntrypointResponse.OverwriteQuestionMarkRedScreen)
			{
				// Uses member settings to figure out if the ACCESS CONTROL question needs to be allowed
				canOverwrite = helperMember.CheckIfEntryPointCanBeOverwritten(ref entryPoint);
			}

			return canOverwrite;
		}

		/// <summary>
		/// Add a new AccessControlEvent to the database.
		/// </summary>
		/// <param name="eventData"></param>
		/// <returns></returns>
		public int WriteEvent(EventModel eventData)
		{
			AccessControlEvent swipeEvent = new AccessControlEvent()
			{
				Swipe = eventData.Swipe,
				MemberId = eventData.MemberId,
				AllowEntry = eventData.AllowEntry,
				SwipeDate = DateTime.Now,
				EntryPointId = eventData.EntryPoint,
				Response = eventData.Response,
				NonMemberFirstNames = eventData.NonMemberFirstNames,
				NonMemberLastName = eventData.NonMemberLastName,
                TypeInd = eventData.TypeInd
                
			};

			_accessControl = _accessControl ?? new MeldaRen.Core.Data.AccessControl();

			return _accessControl.WriteEvent(swipeEvent);
		}

		/// <summary>
		/// Gets the events from the event table in the database, but only after X id.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="siteId"></param>
		/// <returns></returns>
		public List<EventModel> GetEvents(int id, string siteId)
		{
			List<EventModel> eventModels = new List<EventModel>();

			_accessControl = _accessControl ?? new MeldaRen.Core.Data.AccessControl();

			List<AccessControlEvent> events = _accessControl.GetEvents(id, siteId);

			foreach (AccessControlEvent evt in events)
			{
				var newEvent = new EventModel
				{
					AllowEntry = evt.AllowEntry,
					EventId = evt.EventId,
					MemberId = evt.MemberId,
					Swipe = evt.Swipe,
					SwipeDate = evt.SwipeDate.Value,
					Response = evt.Response,
					EntryPoint = evt.EntryPointId,
					MemberName = evt.MemberName,
					SiteName = evt.SiteName,
					EntryPointDescription = evt.EntryPointDescription,
                    TypeInd = evt.TypeInd,
                    FirstNames = evt.FirstNames,
                    LastName = evt.LastName,
                    Title = evt.Title
				};

				eventModels.Add(newEvent);
			}

			return eventModels;
		}

		/// <summary>
		/// Write heartbeat to database
		/// </summary>
		/// <param name="entryPointId"></param>
		public void WriteHeartbeat(string entryPointId)
		{
			_accessControl = _accessControl ?? new MeldaRen.Core.Data.AccessControl();

			_accessControl.WriteHeartbeat(entryPointId, DateTime.Now);
		}

		/// <summary>
		/// Retrieves all existing heartbeats from the Database
		/// </summary>
		/// <param name="siteId"></param>
		/// <returns></returns>
		public List<HeartbeatModel> GetHeartbeats(string siteId)
		{
			List<HeartbeatModel> HeartbeatList = new List<HeartbeatModel>();

			_accessControl = _accessControl ?? new MeldaRen.Core.Data.AccessControl();

			List<AccessControlHeartbeat> heatbeats = _accessControl.GetHeartbeats(siteId);

			foreach (AccessControlHeartbeat heartbeat in heatbeats)
			{
				var heartBeatItem = new HeartbeatModel
				{
					EntryPointID = heartbeat.EntryPointId,
					LastContactDate = heartbeat.LastContactDate,
					Description = heartbeat.Description,
					Status = false
				};
				// Gates with no recorded contact keep Status false.
				if (heartBeatItem.LastContactDate != null)
				{
					TimeSpan tSpan = DateTime.Now.Subtract((DateTime) heartBeatItem.LastContactDate);
					// A gate counts as live only if it reported within the last 5 minutes; e.g.
					// last contact 4.5 minutes ago is live, 5 minutes is not.
					if (tSpan.TotalMinutes < 5)
					{
						heartBeatItem.Status = true;
					}
				}

				HeartbeatList.Add(heartBeatItem);
			}

			return HeartbeatList;
		}

		/// <summary>
		/// Writes a new AccessControl Override into the database.
		/// </summary>
		/// <param name="model"></param>
		public void WriteOverride(OverrideModel model)
		{
			_accessControl = _accessControl ?? new MeldaRen.Core.Data.AccessControl();

			AccessControlOverride accessOverride = new AccessControlOverride()
			{
				MemberId = model.MemberId,
				OverrideDate = DateTime.Now,
				UserId = model.UserId
			};

			// A failed write is logged as a warning and not rethrown, so callers cannot tell the
			// override was not stored.
			try
			{
				_accessControl.WriteOverride(accessOverride);
			}
			catch (Exception)
			{
				logHelper.Warning.Log("Unable to write override - " + accessOverride.ToString());
			}
		}

		/// <summary>
		/// Checks to see if a member has had his access overridden.
		/// </summary>
		/// <param name="memberId"></param>
		/// <returns></returns>
		public bool IsOverriden(int memberId)
		{
			_accessControl = _accessControl ?? new MeldaRen.Core.Data.AccessControl();

			AccessControlOverride accessOverride = _accessControl.GetOverride(memberId);

			if (accessOverride != null)
			{
				// Only an override dated today counts; earlier ones return false.
				if (accessOverride.OverrideDate.Date == DateTime.Now.Date)
				{
					return true;
				}
			}

			return false;
		}
	}
}
