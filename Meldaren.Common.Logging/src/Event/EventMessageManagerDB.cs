/*
 * Database layer for event messages: it writes an EventMessage through a context from DBHelper and
 * finds an Application by name with the GetApplications stored procedure.
 */
using System.Linq;
using System.Xml.Serialization;
using Meldaren.Common.Logging.DataAccess;
using Meldaren.Common.Logging.Constants;

namespace Meldaren.Common.Logging.Event
{
	public class EventMessageManagerDB : IEventMessageManagerDB
	{
		private string connectionString;

		string sp_GetApplications = "GetApplications";

		public EventMessageManagerDB(string connectionString)
		{
			this.connectionString = connectionString;
		}

		public void SaveEventMessage(EventMessage eventMessage)
		{
			// A null message is ignored, not reported.
			if (eventMessage == null)
				return;
			var context = DBHelper.GetDatabaseContext(this.connectionString);
			context.Save(eventMessage);
		}

		public Application GetApplicationByName(string applicationName)
		{
			// A null or empty name returns null without opening a connection.
			if (string.IsNullOrEmpty(applicationName))
				return null;

			using (var context = DBHelper.GetDatabaseContext(this.connectionString))
			{
				string cmdGetApp = DBHelper.GetSpCommand(sp_GetApplications,"ApplicationName");
				// Returns the first row mapped to Application, or null when the procedure returns
				// no rows.
				var app = context.FirstOrDefault<Application>(cmdGetApp, new { ApplicationName = applicationName });
				return app;
			}
		}
	}
}
