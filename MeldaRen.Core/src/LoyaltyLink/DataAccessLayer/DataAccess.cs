/*
 * Wraps one SQL Server connection and at most one local transaction, and runs stored procedures on
 * it, turning their results into ints, strings, object arrays, lists or DataTables. A caller opens
 * the connection with credentials or a connection string, may begin a transaction, then calls the
 * Call...StoredProc methods. Each of those builds a new SqlCommand bound to the shared connection
 * and current transaction, fills its parameters from parallel arrays through AddParameters, runs
 * it and checks the shared message buffer. In single-database mode the database name given at open
 * time is split into a database and a schema, and that schema is then put in front of every
 * procedure name. The connection, transaction and message buffer are instance fields that every
 * call reads and writes without locking.
 */
namespace MeldaRen.Core.LoyaltyLink.DataAccessLayer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Data.Sql;
    using System.Security.Cryptography;

    public class DataAccess
    {
        #region Database Names/ProcNames for post installation work

        public const string MEMBERS = "Members";
        public const string PICTURES = "Pictures";
        public const string SYSTEM = "System";

        #endregion

        /// <summary>
        /// Timeout in seconds for every stored-procedure command, read when each command is built,
        /// so a change affects only later calls; QueryDatabase does not apply it and keeps the
        /// command default.
        /// </summary>
        public int SqlCommandTimeout
        {
            get { return _sqlCommandTimeout; }
            set { _sqlCommandTimeout = value; }
        }

        /// <summary>
        /// Set to true only by the credential overload of OpenConnection when opening fails;
        /// nothing in this class reads it.
        /// </summary>
        public bool ConnectionError
        {
            get { return _connectionError; }
            set { _connectionError = value; }
        }

        /// <summary>
        /// Schema taken from the database name in single-database mode; it is assigned only when
        /// FormatConnectionForSingleDb finds a split point, so otherwise any earlier value stays in
        /// place.
        /// </summary>
        private string Schema;

        /// <summary>
        /// The one connection shared by every call; each OpenConnection call replaces it.
        /// </summary>
        private SqlConnection _sqlCon = null;

        /// <summary>
        /// Current local transaction; null means commands run without one. Every command built by
        /// the Call methods is given this value, so they join the transaction automatically.
        /// </summary>
        private SqlTransaction _sqlTrans = null;

        /// <summary>
        /// Text of server messages gathered by _sqlCon_InfoMessage while a command runs; a non-null
        /// value after execution makes the calling method throw, and every method resets it to null
        /// in its finally block.
        /// </summary>
        private string _sqlErrors = null;

        private bool _connectionError = false;

        private int _sqlCommandTimeout = 60;

        public bool IsSingleDb; // in case we zip up as one db, we hook all the procs back together using schema's

        /// <summary>
        /// Set by the message handler the first time any server message arrives and read through
        /// IfErrorWasThrown; no shown method sets it back to false.
        /// </summary>
        private bool errorWasThrown = false;

        public DataAccess(bool isSingleDb = false)
        {
            IsSingleDb = isSingleDb;
        }

        /// <summary>
        /// Only one transaction at a time: a second BeginTransaction without a commit or rollback
        /// in between throws, as does calling it before any OpenConnection has created a
        /// connection.
        /// </summary>
        public void BeginTransaction()
        {
            if (_sqlCon != null)
            {
                if (_sqlTrans == null)
                {
                    _sqlTrans = _sqlCon.BeginTransaction();
                }
                else
                {
                    throw new Exception("Transaction object is already in use, cannot begin another transcation");
                }
            }
            else // if we are not connected throw an error
            {
                throw new Exception("The connection object must be setup before trying to start a transaction");
            }
        }

        /// <summary>
        /// Does nothing when no transaction is active. The finally block clears _sqlTrans even if
        /// Commit fails, so BeginTransaction can be called again afterwards.
        /// </summary>
        public void CommitTransaction()
        {
            if (_sqlTrans != null)
            {
                try
                {
                    _sqlTrans.Commit();
                }
                catch (Exception e)
                {
                    // The rethrown exception keeps the original message but takes the inner
                    // exception of the caught one, not the caught exception itself.
                    throw new Exception(e.Message, e.InnerException);
                }
                finally
                { _sqlTrans = null; }
            }
        }


        /// <summary>
        /// Mirrors CommitTransaction: a no-op without a transaction, and _sqlTrans is cleared
        /// whether or not Rollback succeeds.
        /// </summary>
        public void RollbackTransaction()
        {
            // If we have a transaction we have to roll it back
            if (_sqlTrans != null)
            {
                // Rollback the transaction and reset the transaction flag

                try
                {
                    _sqlTrans.Rollback();
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message, e.InnerException);
                }
                finally
                { _sqlTrans = null; }
            }
        }

        /// <summary>
        /// Open up a connection to a database for user/password and and 
        /// </summary>
        public void OpenConnection(string username, string password, string serverName, string databaseName, bool trapUserErrorsEvent, int sqlConnectionTimeout)
        {
            // On any failure the connection object is closed, ConnectionError is set and a plain
            // Exception with the original message is thrown; _sqlCon keeps pointing at the closed
            // object.
            try
            {
                // if we are connecting to a single db, we have to format the database & schema
                string formattedDatabaseName = FormatConnectionForSingleDb(databaseName);

                // The connection string uses SQL Server login credentials rather than integrated
                // security, and the connect timeout is in seconds.
                _sqlCon = new SqlConnection(BuildConnectionString(username, password, serverName, formattedDatabaseName, sqlConnectionTimeout));

                _sqlCon.Open();

                // With FireInfoMessageEventOnUserErrors set, SqlClient reports low-severity server
                // errors through InfoMessage instead of throwing SqlException, which is why each
                // call method checks _sqlErrors after execution; without the flag those errors
                // surface as exceptions from ExecuteReader or ExecuteNonQuery.
                if (trapUserErrorsEvent)
                {
                    _sqlCon.FireInfoMessageEventOnUserErrors = true;
                    _sqlCon.InfoMessage += new SqlInfoMessageEventHandler(_sqlCon_InfoMessage);
                }
            }
            catch (Exception ex)
            {
                _connectionError = true;

                if (_sqlCon != null)
                {
                    _sqlCon.Close();
                }

                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// Splits at the last underscore only when single-database mode is on. Example:
        /// "Loyalty_Members" becomes database "Loyalty" with Schema "Members"; "A_B_C" becomes
        /// database "A_B" with Schema "C".
        /// </summary>
        private string FormatConnectionForSingleDb(string databaseName)
        {
            if (IsSingleDb && databaseName.Contains("_"))
            {
                int idxSplit = databaseName.LastIndexOf('_');

                // A leading underscore gives index 0, so a name like "_Members" is returned
                // unchanged and Schema is not touched. A trailing underscore, as in "Loyalty_",
                // gives database "Loyalty" and an empty Schema.
                if (idxSplit > 0)
                {
                    Schema = databaseName.Substring(idxSplit + 1, databaseName.Length - idxSplit - 1);
                    databaseName = databaseName.Substring(0, idxSplit);
                }
            }

            return databaseName;
        }

        /// <summary>
        /// Example: with Schema "Members", procedure "GetCard" becomes "Members.GetCard". An empty
        /// or null Schema, or single-database mode being off, leaves the name as given.
        /// </summary>
        private string FormatProcNameForSingleDb(string procName)
        {
            if (IsSingleDb && !string.IsNullOrEmpty(Schema))
            {
                procName = Schema + '.' + procName;
            }

            return procName;
        }

        /// <summary>
        /// Unlike the credential overload, this one does no single-database splitting, so Schema is
        /// not set from it, and a failure does not set ConnectionError.
        /// </summary>
        public void OpenConnection(string connectionstring, bool trapUserErrorsEvent)
        {
            if (connectionstring == null) throw new ArgumentNullException("connectionstring");

            try
            {
                _sqlCon = new SqlConnection(connectionstring);

                _sqlCon.Open();

                if (trapUserErrorsEvent)
                {
                    _sqlCon.FireInfoMessageEventOnUserErrors = true;
                    _sqlCon.InfoMessage += new SqlInfoMessageEventHandler(_sqlCon_InfoMessage);
                }
            }
            catch (Exception ex)
            {
                if (_sqlCon != null)
                {
                    _sqlCon.Close();
                }

                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        /// <summary>
        /// SqlConnectionStringBuilder quotes each value as needed, so characters such as semicolons
        /// in a password do not break the resulting string.
        /// </summary>
        private string BuildConnectionString(string username, string password, string serverName, string databaseName, int sqlConnectionTimeout)
        {
            SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder();

            stringBuilder.UserID = username;
            stringBuilder.Password = password;
            stringBuilder.DataSource = serverName;
            stringBuilder.InitialCatalog = databaseName;
            stringBuilder.ConnectTimeout = sqlConnectionTimeout;

            return stringBuilder.ToString();
        }

        /// <summary>
        /// This function checks to see if a connection object has been created
        /// </summary>
        public bool ISConnected()
        {
            // Reports only that a connection object exists: CloseConnection and a failed open both
            // leave _sqlCon assigned, so this stays true after them and does not look at the
            // connection State.
            if (_sqlCon != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Closes but keeps the connection object; a later OpenConnection replaces it. Calling this
        /// before any open does nothing.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                if (_sqlCon != null)
                {
                    _sqlCon.Close();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error closing connection", e.InnerException);
            }
        } // end closeconnection

        /// <summary>
        /// The four arrays are parallel: element i of each describes one parameter, so types, sizes
        /// and paramVals must be at least as long as parameters. A null parameters array adds
        /// nothing, and a null value is sent as DBNull.
        /// </summary>
        private void AddParameters(string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, ref SqlCommand sqlCommand)
        {
            if (parameters != null)
            {
                // Add appropraite SqlParameter to the collection for the specified query

                for (int i = 0; i < parameters.Length; i++)
                {
                    if (paramVals[i] != null)
                    {
                        // DateTime values are range-checked because SQL Server datetime only
                        // covers 1753-01-01 through 9999-12-31; for example DateTime.MinValue
                        // (year 1) falls outside and is sent as DBNull instead of causing an
                        // overflow error.
                        if (paramVals[i].GetType() != typeof(System.DateTime))
                        {
                            sqlCommand.Parameters.Add(parameters[i], types[i], sizes[i]).Value = paramVals[i];
                        }
                        else
                        {
                            if ((DateTime)paramVals[i] >= (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue &&
                                (DateTime)paramVals[i] <= (DateTime)System.Data.SqlTypes.SqlDateTime.MaxValue)
                            {
                                sqlCommand.Parameters.Add(parameters[i], types[i], sizes[i]).Value = paramVals[i];
                            }
                            else
                            {
                                sqlCommand.Parameters.Add(parameters[i], types[i], sizes[i]).Value = DBNull.Value;
                            }
                        }
                    }
                    else
                    {
                        // we want to bypass being set in sql procs, so set the value to dbnull
                        sqlCommand.Parameters.Add(parameters[i], types[i], sizes[i]).Value = DBNull.Value;
                    }

                }
            }
        }

        /// <summary>
        /// Same parameter rules as the overload above, plus a direction per parameter so output and
        /// return-value parameters can be read back after execution; directions must be as long as
        /// parameters.
        /// </summary>
        private void AddParameters(string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, ref SqlCommand sqlCommand, ParameterDirection[] directions)
        {
            if (parameters != null)
            {
                // Add appropraite SqlParameter to the collection for the specified query, along with the output params

                for (int i = 0; i < parameters.Length; i++)
                {
                    if (paramVals[i] != null)
                    {
                        if (paramVals[i].GetType() != typeof(System.DateTime))
                        {
                            sqlCommand.Parameters.Add(parameters[i], types[i], sizes[i]).Value = paramVals[i];
                        }
                        else
                        {
                            if ((DateTime)paramVals[i] >= (DateTime)System.Data.SqlTypes.SqlDateTime.MinValue &&
                                (DateTime)paramVals[i] <= (DateTime)System.Data.SqlTypes.SqlDateTime.MaxValue)
                            {
                                sqlCommand.Parameters.Add(parameters[i], types[i], sizes[i]).Value = paramVals[i];
                            }
                            else
                            {
                                sqlCommand.Parameters.Add(parameters[i], types[i], sizes[i]).Value = DBNull.Value;
                            }
                        }
                    }
                    else
                    {
                        // we want to bypass being set in sql procs, so set the value to dbnull
                        sqlCommand.Parameters.Add(parameters[i], types[i], sizes[i]).Value = DBNull.Value;
                    }
                    // Parameters[i] is the one just added because the command is new and starts
                    // with an empty parameter collection, so position i matches array index i.
                    sqlCommand.Parameters[i].Direction = directions[i];
                }
            }
        }


        /// <summary>
        /// Runs raw SQL text on the open connection and reads at most the first row, discarding the
        /// data; success means the query executed. The command is built without the current
        /// transaction and without SqlCommandTimeout.
        /// </summary>
        public void QueryDatabase(string SQLquery)  //Used for testing connectivty
        {
            SqlCommand _sqlCom = new SqlCommand(SQLquery, _sqlCon);

            SqlDataReader _sqlDR = null; // defualt set to null

            try
            {
                // Process each of the results in return
                _sqlDR = _sqlCom.ExecuteReader();

                // Only messages that arrive during ExecuteReader are checked here; the finally
                // block then clears the buffer so the next call starts empty.
                if (_sqlErrors == null)
                {
                    if (_sqlDR != null)
                        _sqlDR.Read();
                }
                else
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (_sqlDR != null)
                    _sqlDR.Close();

                _sqlErrors = null;
            }
        }

        /// <summary>
        /// Returns the first column of the last row read, converted with Convert.ToInt32. Example:
        /// rows 5, 7, 9 give 9 when requireSingleResult is false and an exception when it is true.
        /// A single DBNull value fails conversion, and zero rows always throw.
        /// </summary>
        public int CallInt32StoredProc(string procName, string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, bool requireSingleResult)
        {
            string formattedProcName = FormatProcNameForSingleDb(procName);

            // Passing _sqlTrans binds the command to the active transaction, or to none when it is
            // null.
            SqlCommand _sqlCom = new SqlCommand(formattedProcName, _sqlCon, _sqlTrans);
            _sqlCom.CommandType = CommandType.StoredProcedure;
            _sqlCom.CommandTimeout = _sqlCommandTimeout;
            AddParameters(parameters, types, sizes, paramVals, ref _sqlCom);

            SqlDataReader _sqlDR = null; // defualt set to null

            int returnResult = 0;
            int recordCount = 0;

            try
            {
                // Process each of the results in return
                _sqlDR = _sqlCom.ExecuteReader();

                // A message captured by the handler during execution turns into an exception here,
                // with all gathered message text appended.
                if (_sqlErrors == null)
                {
                    while (_sqlDR.Read())
                    {
                        if (_sqlDR.HasRows)
                        {
                            returnResult = Convert.ToInt32(_sqlDR[0]);
                        }
                        recordCount++;
                    }
                }
                else
                {
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
                }
            }
            catch (Exception e)
            {
                // Every failure, including the stored-procedure message above, reaches the caller
                // as a plain Exception carrying the original message.
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (_sqlDR != null)
                    _sqlDR.Close();

                _sqlErrors = null;
            }

            // The row checks run after the reader is closed, so the result is counted in full
            // before deciding; they are outside the try, so their exceptions are not rewrapped.
            if (recordCount == 0)
            {
                throw new Exception("No values returned from stored procedure");
            }

            if (requireSingleResult && recordCount > 1)
            {
                throw new Exception("Multiple results were returned for a stored procedure and a single result was requested");
            }

            return returnResult;
        }

        /// <summary>
        /// Variant that takes parameter directions, lets the caller allow zero rows (returning 0),
        /// and hands back the command's parameter collection so output values can be read.
        /// </summary>
        public int CallInt32StoredProc(string procName, string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, bool requireSingleResult, ParameterDirection[] directions, bool noRowsReturnedThrowsError, ref SqlParameterCollection outputParam)
        {
            string formattedProcName = FormatProcNameForSingleDb(procName);

            SqlCommand _sqlCom = new SqlCommand(formattedProcName, _sqlCon, _sqlTrans);
            _sqlCom.CommandType = CommandType.StoredProcedure;
            _sqlCom.CommandTimeout = _sqlCommandTimeout;
            AddParameters(parameters, types, sizes, paramVals, ref _sqlCom, directions);

            SqlDataReader _sqlDR = null; // defualt set to null

            int returnResult = 0;
            int recordCount = 0;

            try
            {
                // Process each of the results in return
                _sqlDR = _sqlCom.ExecuteReader();

                if (_sqlErrors == null)
                {
                    while (_sqlDR.Read())
                    {
                        if (_sqlDR.HasRows)
                        {
                            returnResult = Convert.ToInt32(_sqlDR[0]);
                        }
                        recordCount++;
                    }
                }
                else
                {
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (_sqlDR != null)
                    _sqlDR.Close();

                _sqlErrors = null;
            }

            // Zero rows throw only when noRowsReturnedThrowsError is true; otherwise the method
            // returns 0 along with the output parameters.
            if ((recordCount == 0) && noRowsReturnedThrowsError)
            {
                throw new Exception("No values returned from stored procedure");
            }

            if (requireSingleResult && recordCount > 1)
            {
                throw new Exception("Multiple results were returned for a stored procedure and a single result was requested");
            }

            // Assigned only after the reader has been closed, which is when SqlClient fills in
            // output and return-value parameters; reading them while the reader is still open
            // would give stale values. It is not assigned when the method throws.
            outputParam = _sqlCom.Parameters;


            return returnResult;
        }

        /// <summary>
        /// Collects the first column of every row in order. The direct cast to string throws for
        /// DBNull or non-string columns, and zero rows always throw.
        /// </summary>
        public string[] CallStringArrayStoredProc(string procName, string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, bool requireSingleResult)
        {
            string formattedProcName = FormatProcNameForSingleDb(procName);

            SqlCommand _sqlCom = new SqlCommand(formattedProcName, _sqlCon, _sqlTrans);
            _sqlCom.CommandType = CommandType.StoredProcedure;
            _sqlCom.CommandTimeout = _sqlCommandTimeout;
            AddParameters(parameters, types, sizes, paramVals, ref _sqlCom);

            SqlDataReader _sqlDR = null; // defualt set to null

            List<string> returnResults = new List<string>();
            int recordCount = 0;

            try
            {
                // Process each of the results in return
                _sqlDR = _sqlCom.ExecuteReader();

                if (_sqlErrors == null)
                {
                    while (_sqlDR.Read())
                    {
                        if (_sqlDR.HasRows)
                        {
                            // This overload casts, while the output-parameter overload below uses
                            // ToString, so there a DBNull becomes an empty string and numbers
                            // become text.
                            returnResults.Add((string)_sqlDR[0]);
                        }
                        recordCount++;
                    }
                }
                else
                {
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (_sqlDR != null)
                    _sqlDR.Close();

                _sqlErrors = null;
            }

            if (recordCount == 0)
            {
                throw new Exception("No values returned from stored procedure");
            }

            if (requireSingleResult && recordCount > 1)
            {
                throw new Exception("Multiple results were returned for a stored procedure and a single result was requested");
            }

            return returnResults.ToArray();

        }

        /// <summary>
        /// Like the overload above, but with parameter directions, an optional zero-row error and
        /// the parameter collection returned for output values.
        /// </summary>
        public string[] CallStringArrayStoredProc(string procName, string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, bool requireSingleResult, ParameterDirection[] directions, bool noRowsReturnedThrowsError, ref SqlParameterCollection outputParam)
        {
            string formattedProcName = FormatProcNameForSingleDb(procName);

            SqlCommand _sqlCom = new SqlCommand(formattedProcName, _sqlCon, _sqlTrans);
            _sqlCom.CommandType = CommandType.StoredProcedure;
            _sqlCom.CommandTimeout = _sqlCommandTimeout;
            AddParameters(parameters, types, sizes, paramVals, ref _sqlCom, directions);

            SqlDataReader _sqlDR = null; // defualt set to null

            List<string> returnResults = new List<string>();
            int recordCount = 0;

            try
            {
                // Process each of the results in return
                _sqlDR = _sqlCom.ExecuteReader();

                if (_sqlErrors == null)
                {
                    while (_sqlDR.Read())
                    {
                        if (_sqlDR.HasRows)
                        {
                            returnResults.Add(_sqlDR[0].ToString());
                        }
                        recordCount++;
                    }
                }
                else
                {
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (_sqlDR != null)
                    _sqlDR.Close();

                _sqlErrors = null;
            }

            // With noRowsReturnedThrowsError false, zero rows give an empty array rather than an
            // exception.
            if ((recordCount == 0) && noRowsReturnedThrowsError)
            {
                throw new Exception("No values returned from stored procedure");
            }

            if (requireSingleResult && recordCount > 1)
            {
                throw new Exception("Multiple results were returned for a stored procedure and a single result was requested");
            }

            outputParam = _sqlCom.Parameters;

            return returnResults.ToArray();
        }

        /// <summary>
        /// Returns one object array per row, each sized to the reader's FieldCount, with DBNull
        /// values kept as DBNull.Value. Example: 2 rows of 3 columns give a list of two 3-element
        /// arrays.
        /// </summary>
        public List<Object[]> CallListOfObjectArraysStoredProc(string procName, string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, bool requireSingleResult, bool noRowsAffectedThrowsError)
        {
            string formattedProcName = FormatProcNameForSingleDb(procName);

            SqlCommand _sqlCom = new SqlCommand(formattedProcName, _sqlCon, _sqlTrans);
            _sqlCom.CommandType = CommandType.StoredProcedure;
            _sqlCom.CommandTimeout = _sqlCommandTimeout;
            AddParameters(parameters, types, sizes, paramVals, ref _sqlCom);

            SqlDataReader _sqlDR = null; // defualt set to null

            List<Object[]> returnResults = new List<Object[]>();
            int recordCount = 0;

            try
            {
                // Process each of the results in return
                _sqlDR = _sqlCom.ExecuteReader();

                if (_sqlErrors == null)
                {
                    while (_sqlDR.Read())
                    {
                        object[] myRecord = new object[_sqlDR.FieldCount];
                        if (_sqlDR.HasRows)
                        {
                            for (int i = 0; i < _sqlDR.FieldCount; i++)
                            {
                                myRecord[i] = _sqlDR[i];
                            }

                        }
                        recordCount++;
                        returnResults.Add(myRecord);

                    }
                }
                else
                {
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (_sqlDR != null)
                    _sqlDR.Close();

                _sqlErrors = null;
            }

            // With no rows and the flag false, an empty list is returned; the single-result check
            // applies only when at least one row came back.
            if (recordCount == 0)
            {
                if (noRowsAffectedThrowsError)
                    throw new Exception("No values returned from stored procedure");
            }
            else
            {
                if (requireSingleResult && recordCount > 1)
                {
                    throw new Exception("Multiple results were returned for a stored procedure and a single result was requested");
                }
            }

            return returnResults;

        }

        /// <summary>
        /// Flattens every row into one array in row order. Example: 2 rows of 3 columns give 6
        /// elements, the first three from row 1, so callers must know the column count to split it
        /// back.
        /// </summary>
        public object[] CallObjectArrayStoredProc(string procName, string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, bool requireSingleResult, bool noRowsAffectedThrowsError)
        {
            string formattedProcName = FormatProcNameForSingleDb(procName);

            SqlCommand _sqlCom = new SqlCommand(formattedProcName, _sqlCon, _sqlTrans);
            _sqlCom.CommandType = CommandType.StoredProcedure;
            _sqlCom.CommandTimeout = _sqlCommandTimeout;
            AddParameters(parameters, types, sizes, paramVals, ref _sqlCom);

            SqlDataReader _sqlDR = null; // defualt set to null

            List<Object> returnResults = new List<object>();
            int recordCount = 0;

            try
            {
                // Process each of the results in return
                _sqlDR = _sqlCom.ExecuteReader();

                if (_sqlErrors == null)
                {
                    while (_sqlDR.Read())
                    {
                        if (_sqlDR.HasRows)
                        {
                            for (int i = 0; i < _sqlDR.FieldCount; i++)
                            {
                                returnResults.Add(_sqlDR[i]);
                            }
                        }
                        recordCount++;

                    }
                }
                else
                {
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (_sqlDR != null)
                    _sqlDR.Close();

                _sqlErrors = null;
            }

            // Same rules as the list variant: zero rows throw only when noRowsAffectedThrowsError
            // is set, and more than one row throws only when requireSingleResult is set.
            if (recordCount == 0)
            {
                if (noRowsAffectedThrowsError)
                    throw new Exception("No values returned from stored procedure");
            }
            else
            {
                if (requireSingleResult && recordCount > 1)
                {
                    throw new Exception("Multiple results were returned for a stored procedure and a single result was requested");
                }
            }

            return returnResults.ToArray();

        }

        /// <summary>
        /// Runs a procedure for its side effects only; no result rows are read.
        /// </summary>
        public void CallStoredProc(string procName, string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, bool noRowsAffectedThrowsError)
        {
            string formattedProcName = FormatProcNameForSingleDb(procName);

            SqlCommand _sqlCom = new SqlCommand(formattedProcName, _sqlCon, _sqlTrans);
            _sqlCom.CommandType = CommandType.StoredProcedure;
            _sqlCom.CommandTimeout = _sqlCommandTimeout;
            AddParameters(parameters, types, sizes, paramVals, ref _sqlCom);

            int returnResult = 0;

            try
            {
                // Process each of the results in return
                returnResult = _sqlCom.ExecuteNonQuery();

                if (_sqlErrors != null)
                {
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                _sqlErrors = null;
            }

            // Only an exact 0 counts as "no rows affected", so a -1 from ExecuteNonQuery never
            // triggers this error.
            if (returnResult == 0)
            {
                if (noRowsAffectedThrowsError)
                    throw new Exception("No rows were affected by the stored procedure");
            }
        }

        /// <summary>
        /// Loads the procedure's result set into a new DataTable. There are no row-count checks: a
        /// procedure that returns no rows gives an empty table.
        /// </summary>
        public DataTable CallDataTableStoredProc(string procName, string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals)
        {
            string formattedProcName = FormatProcNameForSingleDb(procName);

            DataTable returnResult = null;

            SqlCommand _sqlCom = new SqlCommand(formattedProcName, _sqlCon, _sqlTrans);
            SqlDataReader _sqlDR = null; // defualt set to null

            _sqlCom.CommandType = CommandType.StoredProcedure;
            _sqlCom.CommandTimeout = _sqlCommandTimeout;

            AddParameters(parameters, types, sizes, paramVals, ref _sqlCom);

            try
            {
                // Process each of the results in return
                _sqlDR = _sqlCom.ExecuteReader();

                if (_sqlErrors == null)
                {
                    returnResult = new DataTable();
                    // Load consumes the reader, so the later Close in the finally block only
                    // releases it.
                    returnResult.Load(_sqlDR);
                }
                else
                {
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (_sqlDR != null)
                    _sqlDR.Close();

                _sqlErrors = null;
            }

            return returnResult;
        }

        /// <summary>
        /// Same as the overload above, plus parameter directions and the command's parameter
        /// collection handed back for output values.
        /// </summary>
        public DataTable CallDataTableStoredProc(string procName, string[] parameters, SqlDbType[] types, int[] sizes, object[] paramVals, ParameterDirection[] directions, ref SqlParameterCollection outputParam)
        {
            string formattedProcName = FormatProcNameForSingleDb(procName);

            DataTable returnResult = null;

            SqlCommand _sqlCom = new SqlCommand(formattedProcName, _sqlCon, _sqlTrans);
            SqlDataReader _sqlDR = null; // defualt set to null

            _sqlCom.CommandType = CommandType.StoredProcedure;
            _sqlCom.CommandTimeout = _sqlCommandTimeout;
            AddParameters(parameters, types, sizes, paramVals, ref _sqlCom, directions);

            try
            {
                // Process each of the results in return
                _sqlDR = _sqlCom.ExecuteReader();

                if (_sqlErrors == null)
                {
                    returnResult = new DataTable();
                    returnResult.Load(_sqlDR);
                }
                else
                {
                    throw new Exception("Error occured during stored procedure: " + _sqlErrors);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
            finally
            {
                if (_sqlDR != null)
                    _sqlDR.Close();

                _sqlErrors = null;
            }

            // Set after the reader is closed so output and return-value parameters hold their
            // final values; not assigned if the call throws.
            outputParam = _sqlCom.Parameters;

            return returnResult;
        }

        /// <summary>
        /// Reports whether any server message has arrived on this connection since the handler was
        /// attached, across all calls.
        /// </summary>
        public bool IfErrorWasThrown()
        {
            return errorWasThrown;
        }

        /// <summary>
        /// Attached only when OpenConnection was asked to trap user errors. InfoMessage also fires
        /// for plain informational messages such as PRINT output, so any message that arrives
        /// before a call's check makes that call throw.
        /// </summary>
        private void _sqlCon_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // Appending to a null string yields just the new text, so the first message starts the
            // buffer and later ones are joined with no separator.
            _sqlErrors += e.ToString();
            errorWasThrown = true;
        }
    }
}
