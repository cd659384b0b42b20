/*
 * Extends PetaPoco's Database so that every database exception it reports is first written through
 * a LogInvoker built with the same connection string, then handed to base handling. It also adds
 * Fill for loading query results into a DataSet.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using PetaPoco;

namespace Meldaren.Common.Logging.DataAccess
{
    public class LoggingDatabase : Database
    {
        private ILogInvoker _LogInvoker;

        public LoggingDatabase() : base("SharedConnectionString")
        {
            _LogInvoker = new LogInvoker();
        }

        public LoggingDatabase(string connectionString)
            : base(connectionString, "System.Data.SqlClient")
        {
            _LogInvoker = new LogInvoker(null, connectionString);
        }

        public override bool OnException(Exception x)
        {
            _LogInvoker.Log(MessageHelper.GetLocalMessage(x));

            return base.OnException(x);
        }

        /// <summary>
        /// Opens the shared connection, fills the DataSet through a SqlDataAdapter and returns the
        /// adapter's row count. The connection is closed in finally even on failure, and any
        /// exception is logged via OnException and rethrown unchanged.
        /// </summary>
        public int Fill(DataSet dataSet, string queryText, params object[] args)
        {
            try
            {
                OpenSharedConnection();
                try
                {
                    using(var cmd = CreateCommand(_sharedConnection, queryText, args))
                    {
                        var da = new SqlDataAdapter(cmd as SqlCommand);
                        var result = da.Fill(dataSet);
                        OnExecutedCommand(cmd);

                        return result;
                    }
                }
                finally
                {
                    CloseSharedConnection();
                }
            }
            catch (Exception x)
            {
                OnException(x);
                throw;
            }
        }
    }
}
