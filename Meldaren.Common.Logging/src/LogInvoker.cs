/*
 * Entry point for logging. Log writes IMessage objects in parallel. LogError, LogInfo and
 * LogWarning go through the shared Log4NetLogger with the stored application name, connection
 * string and prefix. GetEventLogs reads stored events back as a table. Each logging call swallows
 * its own exceptions so that logging never fails the caller; GetEventLogs does not.
 */
using Meldaren.Common.Logging.DataAccess;
using Meldaren.Common.Logging.Interfaces;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Meldaren.Common.Logging
{
	public class LogInvoker : ILogInvoker
	{
		string applicationName;
		string connectionString;
		string dbPrefix;

		[Obsolete("Use LogInvoker(string appName, string connectionString), instead of LogInvoker().")]
		public LogInvoker()
		{ }

		[Obsolete("Use LogInvoker(string appName, string connectionString), instead of LogInvoker(appName).")]
		public LogInvoker(string appName)
		{
			this.applicationName = appName;
		}

		public LogInvoker(string appName, string connectionString, string dbPrefix = null)
		{
			this.applicationName = appName;
			this.connectionString = connectionString;
			// The prefix is stored in upper case, matching the event log name Log4NetLogger builds
			// from it.
			if (!string.IsNullOrEmpty(dbPrefix))
			{
				dbPrefix = dbPrefix.ToUpper();
			}
			this.dbPrefix = dbPrefix;
		}


		public void Log(params IMessage[] messages)
		{
			try
			{
				// Messages are written concurrently, so their order is not kept.
				Parallel.ForEach(messages.Cast<IMessage>(), message => 
				{
					message.LogMessage(); 
				});
			}
			catch (Exception)
			{
			}
		}

		public void LogError(Exception ex, string hint)
		{
			try
			{
				// Log4NetLogger keeps its first instance in a static field, so this invoker's
				// name, connection string and prefix take effect only if this is the first such
				// call in the process.
				Log4NetLogger.GetInstance(applicationName, connectionString, dbPrefix).LogException(ex, hint);
			}
			catch (Exception) { }
		}

		public void LogError(string message, string hint)
		{
			try
			{
				Log4NetLogger.GetInstance(applicationName, connectionString, dbPrefix).LogMessage(message, hint, Constants.ErrorLevel.Error);
			}
			catch (Exception) { }
		}

		public void LogInfo(string message)
		{
			try
			{
				Log4NetLogger.GetInstance(applicationName, connectionString, dbPrefix).LogMessage(message, Constants.ErrorLevel.Info);
			}
			catch (Exception) { }
		}

		public void LogWarning(string message)
		{
			try
			{
				Log4NetLogger.GetInstance(applicationName, connectionString, dbPrefix).LogMessage(message, Constants.ErrorLevel.Warning);
			}
			catch (Exception) { }
		}

		public DataTable GetEventLogs(LogSearchCriteria searchCriteria)
		{
			LoggingDatabase context;
			// Without a connection string the database context is built with its parameterless
			// constructor.
			if (string.IsNullOrEmpty(connectionString))
			{
				context = new LoggingDatabase();
			}
			else
			{
				context = new LoggingDatabase(connectionString);
			}
			DataSet ds = new DataSet();
			// Each parameter named here is filled from the property of the same name on the
			// anonymous object below, so both lists must change together.
			var command = DBHelper.GetSpCommand("GCUSP_GetEventLogs", 
				"ApplicationName", "EventTypeID", "StartEventDateTime", "EndEventDateTime", "DetailSchemaXml", "DetailSearchCriteriaXml", "PageNo", "PageSize", "SortBy", "SortOrder");
			context.Fill(ds, command,
				new
				{
					ApplicationName = searchCriteria.ApplicationName,
					EventTypeID = searchCriteria.EventTypeId,
					StartEventDateTime = searchCriteria.StartEventDateTime,
					EndEventDateTime = searchCriteria.EndEventDateTime,
					DetailSchemaXml = searchCriteria.DetailSchemaXml,
					DetailSearchCriteriaXml = searchCriteria.DetailSearchCriteriaXml,
					PageNo = searchCriteria.PageNo,
					PageSize = searchCriteria.PageSize,
					SortBy = searchCriteria.SortBy,
					SortOrder = searchCriteria.SortOrder
				});
			// Only the first result table is returned, or null when the procedure returns none.
			if (ds.Tables != null && ds.Tables.Count > 0)
			{
				return ds.Tables[0];
			}
			return null;
		}
	}
}
