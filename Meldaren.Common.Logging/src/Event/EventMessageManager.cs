/*
 * Saves new event messages to the database and fills in a missing application id from the
 * application name just before the insert. Both public methods create the database layer if none
 * is held. They pass any failure to a local log message and then rethrow it. Saving calls
 * GetApplicationByName, so the name lookup and the save use the same database layer.
 */
using Meldaren.Common.Logging.Interfaces;
using System;
using System.Transactions;

namespace Meldaren.Common.Logging.Event
{
	public class EventMessageManager : IEventMessageManager
	{
		private string connectionString;
		private IEventMessageManagerDB db;
		private ILogInvoker _LogInvoker;

		public EventMessageManager(string connectionString)
		{
			this.connectionString = connectionString;
			db = new EventMessageManagerDB(this.connectionString);
			_LogInvoker = new LogInvoker(null, connectionString);
		}

		/// <summary>
		/// Leaves connectionString unset, so the injected db is the one used.
		/// </summary>
		public EventMessageManager(IEventMessageManagerDB db, ILogInvoker logInvoker)
		{
			this.db = db;
			this._LogInvoker = logInvoker;
		}

		public void SaveEventMessage(EventMessage eventMessage)
		{
			if (db == null)
				db = new EventMessageManagerDB(connectionString);
			try
			{
				// Only messages with Id 0 are written; any other Id returns without touching the
				// database.
				if (eventMessage.Id == 0)
				{
					// Suppress runs the lookup and save outside any ambient transaction, so the
					// event stays written even if the caller's transaction rolls back.
					using (var scope = new TransactionScope(TransactionScopeOption.Suppress))
					{
						if (eventMessage.ApplicationId == 0 && !String.IsNullOrEmpty(eventMessage.ApplicationName))
						{
							var app = GetApplicationByName(eventMessage.ApplicationName);
							// When no application matches the name, ApplicationId stays 0 and the
							// message is saved that way.
							if (app != null)
							{
								eventMessage.ApplicationId = app.ID;
							}
						}
						db.SaveEventMessage(eventMessage);
						scope.Complete();
					}
				}
			}
			catch (NullReferenceException ex)
			{
				_LogInvoker.Log(MessageHelper.GetLocalMessage(ex));
				throw;
			}
			catch (Exception ex)
			{
				_LogInvoker.Log(MessageHelper.GetLocalMessage(ex));
				throw;
			}
		}

		public Application GetApplicationByName(string applicationName)
		{
			if (db == null)
				db = new EventMessageManagerDB(connectionString);
			Application app = null;
			try
			{
				app = db.GetApplicationByName(applicationName);
			}
			catch (Exception ex)
			{
				_LogInvoker.Log(MessageHelper.GetLocalMessage(ex));
				throw;
			}
			return app;
		}
	}
}
