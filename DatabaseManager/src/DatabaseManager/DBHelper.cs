/*
 * Forwards queries, return-value lookups and transaction calls to one SqlHelper built from a
 * single connection string, so all calls on one DBHelper share its connection and command. Each
 * List overload converts its list to an array and calls the array overload. The wrapped methods
 * log and swallow exceptions, so DBErrorMessage is the way to see whether the last call failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.SqlClient;

using SqlManager;

namespace DatabaseManager
{
    public class DBHelper : IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Keeps the connection, the reused command with its last parameters, and any active
        /// transaction between calls.
        /// </summary>
        SqlHelper _sqlHelper;

        private string _connectionString;
        #endregion

        #region Properties
        /// <summary>
        /// True for a null or empty string; DataManager uses it to decide whether to build a new
        /// helper.
        /// </summary>
        public bool IsEmptyConnectionString
        {
            get
            {
                if (string.IsNullOrEmpty(_connectionString))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Null after a successful Execute call and set after a failed one, because SqlHelper
        /// resets it at the start of each call.
        /// </summary>
        public ErrorMessage DBErrorMessage
        {
            get { return _sqlHelper.ErrorMessage; }
        }
        #endregion

        #region Constructors
        public DBHelper(string connectionString)
        {
            _connectionString = connectionString;
            _sqlHelper = new SqlHelper(_connectionString);
            // No connection has been created yet at this point, so this Dispose finds nothing to
            // close and the helper stays usable for later calls.
            _sqlHelper.Dispose();
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Tests the argument, not this instance: true for a null helper or one with a null or
        /// empty connection string.
        /// </summary>
        public bool IsNullOrEmpty(DBHelper helper)
        {
            if (helper == null)
            {
                return true;
            }

            if (helper.IsEmptyConnectionString)
            {
                return true;
            }

            return false;
        }
        #endregion

        #region SQLHelper Methods

        public object ExecuteScalar(CommandType sqlCommandType, string commandText, List<SqlParameter> sqlParameters)
        {
            // A null list throws NullReferenceException at ToArray, whereas the array overloads
            // accept null and run the command with no parameters.
            return ExecuteScalar(sqlCommandType, commandText, sqlParameters.ToArray());
        }

        public object ExecuteScalar(CommandType sqlCommandType, string commandText, SqlParameter[] sqlParameters)
        {
            return _sqlHelper.ExecuteScalar(sqlCommandType, commandText, sqlParameters);
        }

        public int ExecuteNonQuery(CommandType sqlCommandType, string commandText, List<SqlParameter> sqlParameters)
        {
            return ExecuteNonQuery(sqlCommandType, commandText, sqlParameters.ToArray());
        }

        public int ExecuteNonQuery(CommandType sqlCommandType, string commandText, SqlParameter[] sqlParameters)
        {
            return _sqlHelper.ExecuteNonQuery(sqlCommandType, commandText, sqlParameters);
        }

        public DataSet ExecuteDataSet(CommandType sqlCommandType, string commandText, List<SqlParameter> sqlParameters)
        {
            return ExecuteDataSet(sqlCommandType, commandText, sqlParameters.ToArray());
        }

        public DataSet ExecuteDataSet(CommandType sqlCommandType, string commandText, SqlParameter[] sqlParameters)
        {
            return _sqlHelper.ExecuteDataSet(sqlCommandType, commandText, sqlParameters);
        }

        public DataTable ExecuteDataTable(CommandType sqlCommandType, string commandText, List<SqlParameter> sqlParameters)
        {
            return ExecuteDataTable(sqlCommandType, commandText, sqlParameters.ToArray());
        }

        public DataTable ExecuteDataTable(CommandType sqlCommandType, string commandText, SqlParameter[] sqlParameters)
        {
            return _sqlHelper.ExecuteDataTable(sqlCommandType, commandText, sqlParameters);
        }
        #endregion

        #region - GetReturnValue methods 

        public object GetReturnValue()
        {
            // An empty name selects the first ReturnValue-direction parameter left on the command
            // by the last call.
            return _sqlHelper.GetReturnValue(string.Empty);
        }

        public object GetReturnValue(string returnParamName)
        {
            if (string.IsNullOrEmpty(returnParamName))
            {
                returnParamName = string.Empty;
            }

            // Null was already turned into "" so Trim cannot throw; " @Result " becomes "@result",
            // which SqlHelper then matches without regard to case.
            returnParamName = returnParamName.Trim().ToLower();
            return _sqlHelper.GetReturnValue(returnParamName);
        }

        #endregion

        #region Transaction Methods

        public void BeginSqlTransaction()
        {
            // The transaction is attached to the shared command, so every later Execute call on
            // this helper runs inside it until commit or rollback.
            _sqlHelper.BeginSqlTransaction();
        }

        /// <summary>
        /// The SavePointSqlTransaction method sets a savepoint to a transaction that has already been started.
        /// </summary>
        /// <param name="savePoint">Name of the save point.</param>
        public void SavePointSqlTransaction(string savePoint)
        {
            _sqlHelper.SavePointSqlTransaction(savePoint);
        }

        public void RollbackSqlTransaction()
        {
            _sqlHelper.RollbackSqlTransaction();
        }

        public void RollbackSqlTransaction(string savePoint)
        {
            _sqlHelper.RollbackSqlTransaction(savePoint);
        }

        public void CommitSqlTransaction()
        {
            _sqlHelper.CommitSqlTransaction();
        }
        #endregion Transaction Methods
        
        #region IDisposable Members

        public void Dispose()
        {
            // Closes and disposes the connection the wrapped helper opened.
            _sqlHelper.Dispose();
        } 

        #endregion        
    }
}
