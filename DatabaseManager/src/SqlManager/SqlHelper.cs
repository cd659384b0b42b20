/*
 * Runs SQL text or stored procedures through a single SqlConnection and a single SqlCommand that
 * every call reuses. Each Execute method clears the last error, builds a log description of the
 * call, opens the connection if needed, rebinds the shared command's text, type, connection and
 * parameters, and runs it; any exception is caught, logged and stored in ErrorMessage instead of
 * being thrown, and a default result is returned. Because the command persists, its parameters
 * stay readable by GetReturnValue after a call, and a transaction started by BeginSqlTransaction
 * covers every later call. The connection stays open between calls until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using System.Data.SqlClient;

using TracerX;

using DatabaseManager;

namespace SqlManager
{
    public class SqlHelper : IDisposable
    {
        /// <summary>
        /// Created once and reused by every call; it carries the last call's parameters and the
        /// active transaction, which links the Execute, GetReturnValue and transaction methods.
        /// </summary>
        private SqlCommand _sqlCommand = new SqlCommand();

        private SqlConnection _connection;

        private string _connectionString = string.Empty;

        /// <summary>
        /// Creates the connection on first use, or again when the current one has an empty
        /// connection string; otherwise returns the existing instance, open or not.
        /// </summary>
        private SqlConnection GetConnection
        {
            get
            {
                if (IsNullOrEmpty(_connection))
                {
                    try
                    {
                        _connection = new SqlConnection(_connectionString);
                    }
                    catch (Exception ex)
                    {
                        // If the constructor rejects the connection string, the failure is only
                        // logged and the previous value, possibly null, is returned;
                        // OpenConnection and the Execute call then fail inside their own catch
                        // blocks.
                        Tracer.Log.Error("An error occured while initialising the connection object.", ex);
                    }
                }

                return _connection;
            }
        }

        private ErrorMessage _errorMessage;

        public ErrorMessage ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
        }

        public SqlHelper(string connectionString)
        {
            _connectionString = connectionString;
        }

        #region Stored Procedure Execution Methods

        public object ExecuteScalar(
            CommandType sqlCommandType
            , string commandText
            , SqlParameter[] sqlParameters)
        {
            // Cleared first so ErrorMessage reflects only this call.
            _errorMessage = null;

            object returnScalar = null;

            // Only stored-procedure calls log their name; text commands get a fixed label, so the
            // SQL text itself does not appear in the log.
            string procedureName = CommandType.StoredProcedure == sqlCommandType
                                   ? commandText
                                   : "Non-SQL Procedure";
            // Built before the try so the catch blocks can append it to their error entries.
            string procedureDetails = GetSPDetailsForLog(procedureName, sqlParameters);

            try
            {
                SqlConnection connection = OpenConnection(GetConnection);

                _sqlCommand.CommandText = commandText;
                _sqlCommand.CommandType = sqlCommandType;
                _sqlCommand.Connection = connection;

                // The same command served the previous call, so its old parameters must go;
                // clearing also detaches them, so passing the same SqlParameter objects again does
                // not fail with the error raised for parameters already held by a collection.
                _sqlCommand.Parameters.Clear();

                if (sqlParameters != null 
                    && sqlParameters.Length > 0 )
                {
                    _sqlCommand.Parameters.AddRange(sqlParameters);
                }

                Tracer.Log.VerboseFormat("Executing [{0}]..", procedureName);

                // Returns the first column of the first row, null when there are no rows, and
                // DBNull.Value when that column is SQL NULL.
                returnScalar = _sqlCommand.ExecuteScalar();

                Tracer.Log.Verbose("Executed..");
            }
            catch (System.Data.SqlClient.SqlException ex)
            {
                // Number is always 0 here; the server's error number is reachable through
                // ExceptionRaised.
                _errorMessage = new ErrorMessage(0, ex.Message, ex);

                Tracer.Log.Error("An Sql problem occured trying to command the database." + procedureDetails, ex);
            }
            catch (Exception ex)
            {
                _errorMessage = new ErrorMessage(0, ex.Message, ex);

                Tracer.Log.Error("A problem occured trying to command the database." + procedureDetails, ex);
            }

            if (returnScalar == null)
            {
                Tracer.Log.Info("No result was returned by SP command..");
            }

            // Null means either no row or a failure; only ErrorMessage tells them apart.
            return returnScalar;
        }

        public int ExecuteNonQuery(
            CommandType sqlCommandType
            , string commandText
            , SqlParameter[] sqlParameters)
        {
            _errorMessage = null;

            string procedureName = CommandType.StoredProcedure == sqlCommandType
                                   ? commandText
                                   : "Non-SQL Procedure";
            string procedureDetails = GetSPDetailsForLog(procedureName, sqlParameters);

            // Stays 0 when the call fails, so a 0 result alone does not show whether the command
            // ran.
            int rowsAffected = 0;

            try
            {
                SqlConnection connection = OpenConnection(GetConnection);

                _sqlCommand.CommandText = commandText;
                _sqlCommand.CommandType = sqlCommandType;
                _sqlCommand.Connection = connection;

                _sqlCommand.Parameters.Clear();

                if (sqlParameters != null 
                    && sqlParameters.Length > 0)
                {
                    _sqlCommand.Parameters.AddRange(sqlParameters);
                }

                Tracer.Log.VerboseFormat("Executing [{0}]..", procedureName);

                // Gives the affected row count for INSERT, UPDATE and DELETE and -1 for other
                // statements, so the check below logs both -1 and 0.
                rowsAffected = _sqlCommand.ExecuteNonQuery();

                Tracer.Log.Verbose("Executed..");
            }
            catch (SqlException ex)
            {
                _errorMessage = new ErrorMessage(0, ex.Message, ex);

                Tracer.Log.Error("An Sql problem occured trying to command the database." + procedureDetails, ex);
            }
            catch (Exception ex)
            {
                _errorMessage = new ErrorMessage(0, ex.Message, ex);

                Tracer.Log.Error("A problem occured trying to command the database." + procedureDetails, ex);
            }

            if (rowsAffected <= 0)
            {
                Tracer.Log.Info("No rows were affected by SP command..");
            }

            return rowsAffected;
        }

        public DataSet ExecuteDataSet(
            CommandType sqlCommandType
            , string commandText
            , SqlParameter[] sqlParameters)
        {
            _errorMessage = null;

            string procedureName = CommandType.StoredProcedure == sqlCommandType
                                   ? commandText
                                   : "Non-SQL Procedure";
            string procedureDetails = GetSPDetailsForLog(procedureName, sqlParameters);

            // Created before the try, so callers always get a DataSet, which may be empty after a
            // failure.
            DataSet dataSet = new DataSet();

            try
            {
                SqlConnection connection = OpenConnection(GetConnection);

                _sqlCommand.CommandText = commandText;
                _sqlCommand.CommandType = sqlCommandType;
                _sqlCommand.Connection = connection;

                _sqlCommand.Parameters.Clear();

                if (sqlParameters != null 
                    && sqlParameters.Length > 0)
                {
                    _sqlCommand.Parameters.AddRange(sqlParameters);
                }

                // The adapter uses the shared command, so it runs inside any active transaction
                // and leaves the parameters on the command for GetReturnValue.
                SqlDataAdapter dataAdapter = new SqlDataAdapter(_sqlCommand);

                Tracer.Log.VerboseFormat("Executing [{0}]..", procedureName);

                // Fill adds one table per result set; since the connection is already open, Fill
                // leaves it open.
                dataAdapter.Fill(dataSet);

                Tracer.Log.Verbose("Executed..");
            }
            catch (SqlException ex)
            {
                _errorMessage = new ErrorMessage(0, ex.Message, ex);

                Tracer.Log.Error("An Sql problem occured trying to command the database." + procedureDetails, ex);
            }
            catch (Exception ex)
            {
                _errorMessage = new ErrorMessage(0, ex.Message, ex);

                Tracer.Log.Error("A problem occured trying to command the database." + procedureDetails, ex);
            }

            if (dataSet == null)
            {
                Tracer.Log.Info("No result was returned by SP command..");
            }

            return dataSet;
        }

        public DataTable ExecuteDataTable(
            CommandType sqlCommandType
            , string commandText
            , SqlParameter[] sqlParameters)
        {
            _errorMessage = null;

            string procedureName = CommandType.StoredProcedure == sqlCommandType
                                   ? commandText
                                   : "Non-SQL Procedure";
            string procedureDetails = GetSPDetailsForLog(procedureName, sqlParameters);

            DataTable dataTable = new DataTable();

            try
            {
                SqlConnection connection = OpenConnection(GetConnection);

                _sqlCommand.CommandText = commandText;
                _sqlCommand.CommandType = sqlCommandType;
                _sqlCommand.Connection = connection;

                _sqlCommand.Parameters.Clear();

                if (sqlParameters != null 
                    && sqlParameters.Length > 0)
                {
                    _sqlCommand.Parameters.AddRange(sqlParameters);
                }

                SqlDataAdapter dataAdapter = new SqlDataAdapter(_sqlCommand);

                Tracer.Log.VerboseFormat("Executing [{0}]..", procedureName);

                // Loads only the first result set into the table; any further result sets are
                // ignored.
                dataAdapter.Fill(dataTable);

                Tracer.Log.Verbose("Executed..");
            }
            catch (SqlException ex)
            {
                _errorMessage = new ErrorMessage(0, ex.Message, ex);

                Tracer.Log.Error("An Sql problem occured trying to open a reader to the database." + procedureDetails, ex);
            }
            catch (Exception ex)
            {
                _errorMessage = new ErrorMessage(0, ex.Message, ex);

                Tracer.Log.Error("A problem occured trying to open a reader to the database." + procedureDetails, ex);
            }

            // A failure leaves the table empty, so check ErrorMessage to tell it from an empty
            // result.
            return dataTable;
        }

        #endregion Stored Procedure Execution Methods

        #region Connection Management Methods

        /// <summary>
        /// Opens only a connection that is not already open, so repeated calls reuse one session; a
        /// failed open or a null argument is logged and the connection returned as is, leaving the
        /// next command to fail and record the error.
        /// </summary>
        private SqlConnection OpenConnection(SqlConnection connection)
        {
            try
            {
                if (connection.State != ConnectionState.Open)
                {
                    connection.Open();
                }
            }
            catch (Exception ex)
            {
                Tracer.Log.Error("An error occured while opening a connection to the database.", ex);
            }

            return connection;
        }

        /// <summary>
        /// Close errors are ignored so the connection is still disposed; the field keeps the
        /// disposed object.
        /// </summary>
        private void CloseConnection()
        {
            if (_connection == null)
            {
                return;
            }

            if (_connection.State == ConnectionState.Open)
            {
                try
                {
                    _connection.Close();
                }
                catch (Exception)
                {
                }
            }

            _connection.Dispose();
        }

        /// <summary>
        /// Lets a caller open the connection before any command and learn whether it worked; false
        /// covers both a failed open and a missing connection object.
        /// </summary>
        public bool OpenConnectionObject()
        {
            try
            {
                _connection = OpenConnection(GetConnection);

                if (_connection.State != ConnectionState.Open)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Tracer.Log.Error("An error occured while opening a connection to the database.", ex);
                return false;
            }

            return true;
        } 

        #endregion Connection Management Methods

        #region Stored Procedure Parameters Retrieval

        /// <summary>
        /// Reads a ReturnValue-direction parameter left on the shared command by the last call;
        /// input and output parameters are skipped, and null comes back when none matches or the
        /// command has no parameters. A null name throws at Trim, which DBHelper avoids by passing
        /// "".
        /// </summary>
        public object GetReturnValue(string returnParamName)
        {
            if (_sqlCommand == null
                || _sqlCommand.Parameters.Count <= 0)
            {
                return null;
            }

            object returnValue = null;

            foreach (var param in _sqlCommand.Parameters)
            {
                if (ParameterDirection.ReturnValue == ((SqlParameter)param).Direction)
                {
                    // A blank name takes the first ReturnValue parameter found.
                    if (string.IsNullOrEmpty(returnParamName.Trim()))
                    {
                        returnValue = ((SqlParameter)param).Value;
                        break;
                    }
                    else if (((SqlParameter)param).ParameterName.Trim().ToLower().Equals(returnParamName.Trim().ToLower(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Names are compared trimmed and ignoring case, so "@result" matches a
                        // parameter named "@Result".
                        returnValue = ((SqlParameter)param).Value;
                        break;
                    }
                }
            }

            return returnValue;
        }

        #endregion Stored Procedure Parameters Retrieval 

        #region Helper Methods (
        /// <summary>
        /// A connection whose ConnectionString is empty counts as missing and is replaced by
        /// GetConnection.
        /// </summary>
        private bool IsNullOrEmpty(SqlConnection connection)
        {
            if (connection == null)
            {
                return true;
            }

            if (string.IsNullOrEmpty(connection.ConnectionString))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Produces the multi-line block appended to error log entries: a header, the procedure
        /// name or label, then one line per parameter.
        /// </summary>
        private static string GetSPDetailsForLog(string spName, SqlParameter[] sqlParams)
        {
            StringBuilder spDetails = new StringBuilder();

            spDetails.AppendLine("\nStored Procedure Details: \n");
            spDetails.AppendLine(string.Format("Procedure Name: {0}", spName));
            spDetails.AppendLine(GetParametersString(sqlParams));

            return spDetails.ToString();
        }

        private static string GetParametersString(SqlParameter[] sqlParams)
        {
            StringBuilder parameters = new StringBuilder();

            parameters.AppendLine("\nStored Procedure Parameters: \n");
            if (sqlParams == null 
                || sqlParams.Length <= 0)
            {
                parameters.AppendLine("[Parameters are NULL or empty..]");
                return parameters.ToString();
            }

            string value;

            foreach (var item in sqlParams)
            {
                // Only a CLR null gets the marker; DBNull.Value converts to an empty string, so a
                // SQL NULL parameter prints with no value.
                value = item.Value == null ? "[Value is NULL]" : Convert.ToString(item.Value);
                parameters.AppendLine(string.Format("[{0}]: {1}", item.ParameterName, value));
            }

            return parameters.ToString();
        }

        #endregion Helper Methods 

        #region Transaction Methods

        /// <summary>
        /// The transaction lives on the shared command, so every later Execute call joins it; a
        /// second Begin while one is attached throws.
        /// </summary>
        public void BeginSqlTransaction()
        {
            if (_sqlCommand.Transaction != null)
            {
                throw new Exception("There's already an open transaction.");
            }

            // BeginTransaction needs an open connection, so the connection is opened first.
            _sqlCommand.Transaction = OpenConnection(GetConnection).BeginTransaction();
        }

        /// <summary>
        /// The SavePointSqlTransaction method sets a savepoint to a transaction that has already been started.
        /// </summary>
        /// <param name="savePoint">Name of the save point.</param>
        public void SavePointSqlTransaction(string savePoint)
        {
            // Requires an active transaction and a non-blank name; a null name throws at Trim.
            if (_sqlCommand.Transaction == null)
            {
                throw new Exception("There's no open transaction.");
            }

            if (savePoint.Trim() == string.Empty)
            {
                throw new Exception("Save point can not be empty.");
            }

            _sqlCommand.Transaction.Save(savePoint);
        }

        /// <summary>
        /// Without a transaction this does nothing, unlike the other transaction methods, which
        /// throw.
        /// </summary>
        public void RollbackSqlTransaction()
        {
            if (_sqlCommand.Transaction == null)
            {
                return;
            }

            _sqlCommand.Transaction.Rollback();
        }

        /// <summary>
        /// Undoes work back to the named savepoint; the transaction itself stays open for further
        /// commands or a commit.
        /// </summary>
        public void RollbackSqlTransaction(string savePoint)
        {
            if (_sqlCommand.Transaction == null)
            {
                throw new Exception("There's no transaction to rollback.");
            }

            if (savePoint.Trim() == string.Empty)
            {
                throw new Exception("Save point can not be empty.");
            }

            _sqlCommand.Transaction.Rollback(savePoint);
        }

        /// <summary>
        /// Throws if BeginSqlTransaction was not called first.
        /// </summary>
        public void CommitSqlTransaction()
        {
            if (_sqlCommand.Transaction == null)
            {
                throw new Exception("There's no transaction to commit.");
            }

            _sqlCommand.Transaction.Commit();
        }
        
        #endregion Transaction Methods

        #region IDisposable Members

        /// <summary>
        /// Closes and disposes the connection; the shared command is left as it is.
        /// </summary>
        public void Dispose()
        {
            CloseConnection();
        }
        #endregion        
    }
}
