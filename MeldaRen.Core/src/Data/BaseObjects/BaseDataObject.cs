using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Utilities;
using System.Collections.Generic;

namespace MeldaRen.Core.Data.BaseObjects
{
    /// <summary>
    /// The <see cref="BaseDataObject"/> provide a foundation for the SQL Server database layer.
    /// To request a connection specific for a certain Database, simply flick the enum property.
    /// All required connections are opened and closed prior to and during the different methods.
    /// </summary>
    public abstract class BaseDataObject : IDisposable
    {
        #region Constants

        /// <summary>
        /// These schemas are matched against the text after the last underscore of a catalog, e.g.
        /// "myComp_Members". The comparison is case-sensitive.
        /// </summary>
        private const string SYSTEM_SCHEMA = "System";

        private const string MEMBER_SCHEMA = "Members";

        private const string SHARED_SCHEMA = "Shared";

        private const string STOCK_SCHEMA = "StockControl";
        
        private const string PICTURES_SCHEMA = "Pictures";

        private const string DIRECTDEBIT_SCHEMA = "DirectDebit";

        private const string INTERFACE_SCHEMA = "Interface";

        private const string LINKS_SCHEMA = "Links";

        private const string SIGNALR_SCHEMA = "SignalR";

        #endregion Constants

        #region Fields

        /// <summary>
        /// The date used by VB to represent an empty date.
        /// </summary>
        public static readonly DateTime VbNullDateTime = new DateTime(1899, 12, 30);

        // All instance variables used to execute commands against the existing SQL Server.
        protected List<SqlParameter> _parameterList;

        private DataState _dataState;

        private SqlConnection _connectionObject = null;

        private string _connectionString = string.Empty;

        private System.Configuration.AppSettingsReader appReader = new AppSettingsReader();

        /// <summary>
        /// Flag to indicate whether the connection is shared for Multi Database, if it is then things need doing differently.
        /// </summary>
        protected bool isSharedConnection = false;

        private string _dbSchemaName = string.Empty;

        private string _dbSchemaForTransaction = string.Empty;

        private SqlCommand _commandObject = null;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Setups database connection parameters based on the enum passed in, from the database collection.
        /// </summary>
        public BaseDataObject()
            : this(DatabasePrefix.Members)
        {
        }

        /// <summary>
        /// Setups database connection parameters based on the enum passed in, from the database collection.
        /// </summary>
        /// <param name="databasePrefix">DatabasePrefix Enum: The database prefix is used to grab the database name and
        /// server address of a database connection, as recorded in the connection store in the appsettings file.</param>
        public BaseDataObject(DatabasePrefix databasePrefix)
        {
            bool singleDb = IsSingleDatabase();
            // Both the configuration lookup and the schema come from the enum name, e.g. Members
            // gives schema "Members". Members without a matching schema constant, such as
            // TechnoGym, map to an empty schema.
            _connectionString = Connection.GetConnectionString(databasePrefix.ToString(), singleDb);
            _connectionObject = new SqlConnection(_connectionString);
            _parameterList = new List<SqlParameter>();
            _commandObject = new SqlCommand();
            _dbSchemaName = GetSchemaName(databasePrefix.ToString());
        }

        /// <summary>
        /// This option allows for you to specify both the database and the server to be used - something which isn't possible with the enum route.
        /// </summary>
        /// <param name="dbName">DatabaseName: The database which follows the form of {companyCode}_{ModuleCode}, ie myComp_Members.</param>
        /// <param name="serverName">DomainServerName: The server name being used to handle the connection, over a network this would usually be
        /// a host name or an IP address.</param>
        public BaseDataObject(string dbName, string serverName)
        {
            // For more control you can specify the connection and server names, to override those in the connection string.            
            _connectionString = Connection.GetConnectionString(dbName, serverName);
            _connectionObject = new SqlConnection(_connectionString);
            _parameterList = new List<SqlParameter>();
            _commandObject = new SqlCommand();
            _dbSchemaName = GetSchemaName(dbName);
        }

        /// <summary>
        /// Builds a new connection to the database, but with a non integrated account.
        /// </summary>
        /// <param name="dbName">DatabaseName: The database which follows the form of {companyCode}_{ModuleCode}, ie myComp_Members.</param>
        /// <param name="serverName">DomainServerName: The server name being used to handle the connection, over a network this would usually be
        /// a host name or an IP address.</param>
        /// <param name="userId">Credentials: The credentials of the account being used to connect to the database server.</param>
        /// <param name="password">Credentials: The credentials of the account being used to connect to the database server.</param>
        public BaseDataObject(string dbName, string serverName, string userId, string password)
        {
            _connectionString = Connection.GetConnectionString(dbName, serverName, userId, password);
            _connectionObject = new SqlConnection(_connectionString);
            _parameterList = new List<SqlParameter>();
            _commandObject = new SqlCommand();
            _dbSchemaName = GetSchemaName(dbName);
        }

        /// <summary>
        /// For using a standalone connection string directly.
        /// </summary>
        /// <param name="dbName">DatabaseName: The database which follows the form of {companyCode}_{ModuleCode}, ie myComp_Members.</param>
        /// <param name="serverName">DomainServerName: The server name being used to handle the connection, over a network this would usually be
        /// a host name or an IP address.</param>
        /// <param name="userId">Credentials: The credentials of the account being used to connect to the database server.</param>
        /// <param name="password">Credentials: The credentials of the account being used to connect to the database server.</param>
        /// <param name="useTrustedSecurity">Security: Are we using integrated security or not.</param>
        /// <param name="applicationName">The app to give visibility of which application is connected to the database in question.</param>
        public BaseDataObject(string dbName, string serverName, string userId, string password,
                              bool useTrustedSecurity, string applicationName)
        {
            _connectionString = Connection.GetConnectionString(dbName, serverName, userId, password,
                                                               useTrustedSecurity, applicationName);
            _connectionObject = new SqlConnection(_connectionString);
            _parameterList = new List<SqlParameter>();
            _commandObject = new SqlCommand();
            _dbSchemaName = GetSchemaName(dbName);
        }

        /// <summary>
        /// Allows the developer to use a standalone connection string for a connection object for use in the database layer directly.
        /// </summary>
        /// <param name="connectionString">A connection string which is valid against the target database.</param>
        public BaseDataObject(string connectionString)
        {
            // Null or empty falls back to the Members entry from configuration. This constructor
            // never sets _dbSchemaName, so it stays empty.
            if (!string.IsNullOrEmpty(connectionString))
            {
                _connectionString = connectionString;
            }
            else
            {
                // The single-database flag is passed as false here whatever the configuration
                // says.
                _connectionString = Connection.GetConnectionString(MEMBER_SCHEMA, false);
            }

            _connectionObject = new SqlConnection(_connectionString);

            _parameterList = new List<SqlParameter>();
            _commandObject = new SqlCommand();
        }

        /// <summary>
        /// Resuses an existing database connection by setting  the object to share a connection.
        /// </summary>
        /// <param name="shareConnectionWithObject">The existing object to pass the database connection and parameters to be shared between objects.</param>
        public BaseDataObject(BaseDataObject shareConnectionWithObject)
        {
            // Both the connection and the command object itself are shared, so a transaction
            // started through either object is seen by both. Each object keeps its own parameter
            // list. Closing or disposing either one closes the connection for both.
            _connectionObject = shareConnectionWithObject.GetConnection();
            // Taken from the parent's connection object, which may already point at the shared
            // catalog. In that case no suffix is found later, and the schema names copied below
            // are used instead.
            _connectionString = _connectionObject.ConnectionString;
            _dbSchemaName = shareConnectionWithObject._dbSchemaName;
            _dbSchemaForTransaction = shareConnectionWithObject._dbSchemaForTransaction;
            _parameterList = new List<SqlParameter>();
            _commandObject = shareConnectionWithObject.GetCommand();
            isSharedConnection = true;

            // ManageSchemaForSp and ManageSchemaForInlineSql never rewrite a shared connection. If
            // the parent has not run anything yet, its catalog still carries the module suffix and
            // is rewritten here instead, e.g. "myComp_Members" to "myComp". An open connection is
            // left as it is.
            SqlConnectionStringBuilder connectionParser = new SqlConnectionStringBuilder(_connectionString);
            string schemaNameConnection;
            if (IsSingleDatabase()
                && ParseConnectionStringForMultiDbPart(connectionParser, out schemaNameConnection))
            {
                if (!_connectionObject.State.Equals(ConnectionState.Open))
                {
                    AppException.LogError("A BaseDataObject connection is trying to be shared, but the shared connection hasn't been modified from it's initial multi-database setup (as the parent class hasn't run anything against the database yet). Going to now attempt changing the connection string to single db compliant to emulate it as if it has already been used. The class that the connection is being shared to is: " + this.GetType().Name);
                    var initialCatalog = connectionParser.InitialCatalog.Replace("_" + schemaNameConnection, string.Empty);
                    connectionParser.PersistSecurityInfo = true;
                    connectionParser.InitialCatalog = initialCatalog;
                    _connectionObject.ConnectionString = connectionParser.ConnectionString;
                    connectionParser.Clear();
                }
            }
        }

        #endregion Constructor

        #region Private Object Get Methods

        private SqlCommand GetCommand()
        {
            return _commandObject;
        }

        private SqlConnection GetConnection()
        {
            return _connectionObject;
        }

        #endregion Private Object Get Methods

        /// <summary>
        /// Used to return the appropriate format for a NullableDate column in SQL.
        /// </summary>
        /// <param name="date">The date to be prepared for a NULLABLE date column in SQL.</param>
        /// <returns>Determines whether the result is Nullable with regard to the SQL Args below.</returns>
        protected DateTime? newDateToNullableDate(DateTime date)
        {
            // default(DateTime) is 0001-01-01, which a SQL datetime column cannot hold, so it is
            // sent as NULL. VbNullDateTime is not treated as empty here.
            if (date == default(DateTime))
                return null;

            return date;
        }

        /// <summary>
        /// Used to return the appropriate format for a NullableDate column in SQL.
        /// </summary>
        /// <param name="dateTime">The date to be prepared for a NULLABLE date column in SQL.</param>
        /// <returns>Determines whether the result is Nullable with regard to the SQL Args below.</returns>
        protected object GetSafeNullableDateTime(DateTime? dateTime)
        {
            // Converting to SqlDateTime throws SqlTypeException for dates outside 1753-01-01 to
            // 9999-12-31, such as DateTime.MinValue. Unset dates need to arrive as null.
            return !dateTime.HasValue ? SqlDateTime.Null : (SqlDateTime)dateTime.Value;
        }

        ///<summary>
        /// Creates a global SQL Transaction
        /// Pass the Connection.CreateCommand of this object to any client class that
        /// comes may take part in the transaction
        ///</summary>
        protected void StartTransaction()
        {
            bool singleDb = this.IsSingleDatabase();
            if (singleDb)
            {
                ManageSchemaForTransaction(_connectionObject.ConnectionString);
            }

            // Open the connection to the Database
            OpenConnection();
            // If the transaction is marked as null, then create a new transaction
            if (_commandObject.Transaction == null)
                _commandObject.Transaction = _connectionObject.BeginTransaction();
        }

        /// <summary>
        ///  Rolls back the current transaction
        /// </summary>
        protected void RollbackSqlTransaction()
        {
            // Does nothing when no transaction is active, so it can be called from any catch
            // block.
            if (_commandObject.Transaction == null)
                return;
            _commandObject.Transaction.Rollback();
            _commandObject.Transaction = null;
            // This also closes the connection for any object sharing it.
            CloseConnection();
        }

        /// <summary>
        ///  Commits the current transaction in action
        /// </summary>
        protected void CommitSqlTransaction()
        {
            // Unlike rollback, committing with no active transaction throws.
            if (_commandObject.Transaction == null)
                throw new Exception("There's no transaction to commit.");
            _commandObject.Transaction.Commit();
            _commandObject.Transaction = null;
            CloseConnection();
        }

        /// <summary>
        /// Resets all the parameters, so that the next time you try and use a recently used connection, you can
        /// add new parameters to execute against your original instantiated connection.
        /// </summary>
        public void ResetParameters()
        {
            _parameterList.Clear();
        }

        /// <summary>
        /// Will set the parameter for input only. This means that they apply only to the SQL command being executed.
        /// </summary>
        /// <param name="name">The name of the parameter must match the relevant SQL code.</param>
        /// <param name="type">The SQL Type being set. So text etc.</param>
        /// <param name="value">The value being inserted against the parameter name.</param>
        protected void SetInputParameter(string name, SqlDbType type, object value)
        {
            SqlParameter param = new SqlParameter(name, type) { Value = value };
            _parameterList.Add(param);
        }

        /// <summary>
        /// Will set the parameter for input only, with a size denigration.
        /// </summary>
        /// <param name="name">The name of the parameter must match the relevant SQL code.</param>
        /// <param name="type">The SQL Type being set. So text etc.</param>
        /// <param name="size">Setting a size just enables the SQL command to predict the expected size of each row.
        /// Approximating where it can save to run into issues. Its best set appropriately.</param>
        /// <param name="value">The value being inserted against the parameter name.</param>
        protected void SetInputParameter(string name, SqlDbType type, int size, object value)
        {
            SqlParameter param = new SqlParameter(name, type, size) { Value = value };
            _parameterList.Add(param);
        }

        /// <summary>
        /// Will set the parameter for input only, with a size denigration.
        /// </summary>
        /// <param name="name">The name of the parameter must match the relevant SQL code.</param>
        /// <param name="type">The SQL Type being set. So text etc.</param>
        /// <param name="size">Setting a size just enables the SQL command to predict the expected size of each row.
        /// Approximating where it can save to run into issues. Its best set appropriately.</param>
        /// <param name="value">The value being inserted against the parameter name.</param>
        /// <param name="precision">Significant digits in parameter.</param>
        /// <param name="scale">Number of decimal places to which the parameter will be resolved.</param>
        protected void SetInputParameter(string name, SqlDbType type, int size, object value, byte precision, byte scale)
        {
            SqlParameter param = new SqlParameter(name, type, size) { Value = value, Precision = precision, Scale = scale };
            _parameterList.Add(param);
        }

        /// <summary>
        /// Will set the parameter for output only. This means that they are setting up a variable to use the output
        /// from the method which holds the execution of the SQL call.
        /// </summary>
        /// <param name="name">The name of the parameter must match the relevant SQL code.</param>
        /// <param name="type">The SQL Type being set. So text etc.</param>
        protected SqlParameter SetOutputParameter(string name, SqlDbType type)
        {
            SqlParameter param = new SqlParameter(name, type) { Direction = ParameterDirection.Output };
            _parameterList.Add(param);
            return param;
        }

        /// <summary>
        /// Will set the parameter for output only. This means that they are setting up a variable to use the output
        /// from the method which holds the execution of the SQL call, just allows more details relating to the SQL side .
        /// </summary>
        /// <param name="name">The name of the parameter must match the relevant SQL code.</param>
        /// <param name="type">The SQL Type being set. So text etc.</param>
        /// <param name="size">Setting a size just enables the SQL command to predict the expected size of each row.
        /// Approximating where it can save to run into issues. Its best set appropriately.</param>
        protected SqlParameter SetOutputParameter(string name, SqlDbType type, int size)
        {
            SqlParameter param = new SqlParameter(name, type, size) { Direction = ParameterDirection.Output };
            _parameterList.Add(param);
            return param;
        }

        /// <summary>
        /// Sets the parameter as a SQL Return type, ready to be returned through the nature of the Return keyword in T-SQL.
        /// Its wise to note that the name is typically returned as ReturnValue. its used to return all kinds of outputs
        /// in SQL, so anything like @@Identity, exists types and anything you write your self to Return out.
        /// </summary>
        protected SqlParameter SetReturnParameter()
        {
            SqlParameter param = new SqlParameter("ReturnValue", SqlDbType.Int, 4) { Direction = ParameterDirection.ReturnValue };
            _parameterList.Add(param);
            return param;
        }

        /// <summary>
        /// The <see cref="ExecuteStoredProc(string,ref System.Int32)"/> method executes the name SQL stored procedure,
        /// with the assigned parameters based on the method SetInputParameter. This method takes an out parameter of rowsAffected,
        /// which is the default result of a SQL UPDATE, Insert statement. It also returns the ReturnValue as a ReturnValue enum.
        /// </summary>
        /// <returns><see cref="ReturnValue"/> Enum: Returns a ReturnValue Enum, depending on the outcome. Use if IF to check success, and
        /// rowsAffected to validate one row was changed.</returns>
        protected ReturnValue ExecuteStoredProc(string storedProcName, ref int rowsAffected)
        {
            var returnValue = ReturnValue.Failed;
            var newStoredProcName = string.Empty;
            bool singleDb = false;
            try
            {
                // Create our Command Object and passing the connection and store procedure name
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    newStoredProcName = ManageSchemaForSp(storedProcName);
                    BuildReturnValueCommand(newStoredProcName);
                }
                else
                {
                    BuildReturnValueCommand(storedProcName);
                }

                // Open the connection to the Database
                OpenConnection();

                // Execute the Command to the Stored Procedure
                rowsAffected = _commandObject.ExecuteNonQuery();

                // Get the output value
                returnValue = (ReturnValue)_commandObject.Parameters["ReturnValue"].Value;
            }
            catch (SqlException ex)
            {
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteStoredProc(string storedProcName, ref Int32 rowsAffected). Tried to run: "
                    + storedProcName + " but failed with: ", ex);
            }
            finally
            {
                // Outside a transaction each call disposes the command and closes the connection;
                // inside one, both are kept for the calls that follow.
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                    if (_connectionObject != null)
                        _connectionObject.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The <see cref="ExecuteStoredProc(string,ref System.Int32)"/> method executes the name SQL stored procedure,
        /// with the assigned parameters based on the method SetInputParameter. This method takes an out parameter of rowsAffected,
        /// which is the default result of a SQL UPDATE, Insert statement. It also returns the ReturnValue as a ReturnValue enum.
        /// </summary>
        /// <returns><see cref="ReturnValue"/> Enum: Returns a ReturnValue Enum, depending on the outcome. Use if IF to check success, and
        /// rowsAffected to validate one row was changed.</returns>
        protected ReturnValue ExecuteStoredProcWithErrorDetails(string storedProcName, ref int rowsAffected)
        {
            var returnValue = ReturnValue.Failed;
            var newStoredProcName = string.Empty;
            bool singleDb = false;
            try
            {
                // Create our Command Object and passing the connection and store procedure name
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    newStoredProcName = ManageSchemaForSp(storedProcName);
                    BuildReturnValueCommand(newStoredProcName);
                }
                else
                {
                    BuildReturnValueCommand(storedProcName);
                }

                // Open the connection to the Database
                OpenConnection();

                // Execute the Command to the Stored Procedure
                rowsAffected = _commandObject.ExecuteNonQuery();

                // Get the output value
                returnValue = (ReturnValue)_commandObject.Parameters["ReturnValue"].Value;
            }
            catch (SqlException ex)
            {
                // Severity 16 is the level THROW always uses and the usual one for RAISERROR.
                // Those errors come back as SqlAppException carrying the server's message; any
                // other SqlException is wrapped in AppException along with the procedure name.
                if (ex.Class == 16)
                    throw new SqlAppException(ex);
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteStoredProcWithErrorDetails(string storedProcName, ref Int32 rowsAffected). Tried to run: "
                    + storedProcName + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                    if (_connectionObject != null)
                        _connectionObject.Close();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// The <see cref="ExecuteStoredProc(string)"/> method executes the name SQL stored procedure,
        /// with the assigned parameters based on the method SetInputParameter. This method returns a
        /// SqlDataReader object as the output from the query. It also returns the ReturnValue as a ReturnValue enum.
        /// </summary>
        /// <returns><see cref="ReturnValue"/> Enum: Returns a ReturnValue Enum, depending on the outcome. Use if IF to check success.
        /// The output is a SqlDataReader object.</returns>
        protected SqlDataReader ExecuteStoredProc(string storedProcName)
        {
            SqlDataReader reader = null;
            var newStoredProcName = string.Empty;
            bool singleDb = false;

            try
            {
                // Create our Command Object and passing the connection and store procedure name
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    newStoredProcName = ManageSchemaForSp(storedProcName);
                    BuildReturnValueCommand(newStoredProcName);
                }
                else
                {
                    BuildReturnValueCommand(storedProcName);
                }

                // Open the connection to the Database
                OpenConnection();

                // Set the command object's command type to store procedure and then execute it.
                _commandObject.CommandTimeout = 600;
                _commandObject.CommandType = CommandType.StoredProcedure;
                // Outside a transaction the connection closes when the caller closes the returned
                // reader, which is why the finally block does not close it. The caller must close
                // or dispose the reader.
                reader = _commandObject.ExecuteReader(IsTransaction ? CommandBehavior.Default : CommandBehavior.CloseConnection);
            }
            catch (SqlException ex)
            {
                // always close the database connection if we have nothing to return to.
                if (_connectionObject != null)
                    _connectionObject.Close();

                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteStoredProc(string storedProcName). Tried to run: "
                    + storedProcName + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                }

                // The command still holds the parameters, so output values stay readable on the
                // SqlParameter objects after the reader is closed. The next call starts with an
                // empty list.
                ResetParameters();
            }

            return reader;
        }

        /// <summary>
        /// The <see cref="ExecuteStoredProc(string)"/> method executes the name SQL stored procedure,
        /// with the assigned parameters based on the method SetInputParameter. This method returns a
        /// SqlDataReader object as the output from the query. It also returns the ReturnValue as a ReturnValue enum.
        /// </summary>
        /// <returns><see cref="ReturnValue"/> Enum: Returns a ReturnValue Enum, depending on the outcome. Use if IF to check success.
        /// The output is a SqlDataReader object.</returns>
        protected SqlDataReader ExecuteStoredProcWithErrorDetails(string storedProcName)
        {
            SqlDataReader reader = null;
            var newStoredProcName = string.Empty;
            bool singleDb = false;

            try
            {
                // Create our Command Object and passing the connection and store procedure name
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    newStoredProcName = ManageSchemaForSp(storedProcName);
                    BuildReturnValueCommand(newStoredProcName);
                }
                else
                {
                    BuildReturnValueCommand(storedProcName);
                }

                // Open the connection to the Database
                OpenConnection();

                // Set the command object's command type to store procedure and then execute it.
                _commandObject.CommandTimeout = 600;
                _commandObject.CommandType = CommandType.StoredProcedure;
                reader = _commandObject.ExecuteReader(IsTransaction ? CommandBehavior.Default : CommandBehavior.CloseConnection);
            }
            catch (SqlException ex)
            {
                // always close the database connection if we have nothing to return to.
                if (_connectionObject != null)
                    _connectionObject.Close();

                if (ex.Class == 16)
                    throw new SqlAppException(ex);
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteStoredProcWithErrorDetails(string storedProcName). Tried to run: "
                    + storedProcName + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                }
            }

            return reader;
        }

        protected DataTable ExecuteDataTable(string storedProcName, CommandType commandType = CommandType.StoredProcedure)
        {
            DataTable dt = new DataTable();
            var newStoredProcName = string.Empty;
            bool singleDb = false;

            try
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    // Procedure names get a schema prefix, while inline text has its [dbo] token
                    // rewritten.
                    if (commandType.Equals(CommandType.StoredProcedure))
                    {
                        newStoredProcName = ManageSchemaForSp(storedProcName);
                        BuildReturnValueCommand(newStoredProcName);
                    }
                    else if (commandType.Equals(CommandType.Text))
                    {
                        newStoredProcName = ManageSchemaForInlineSql(storedProcName);
                        BuildReturnValueCommand(newStoredProcName);
                    }
                }
                else
                {
                    BuildReturnValueCommand(storedProcName);
                }
                // Set after building because BuildQueryCommand always sets StoredProcedure. This
                // is what lets inline text run here.
                _commandObject.CommandType = commandType;
                adapter.SelectCommand = _commandObject;
                // Fill opens a closed connection and closes it again afterwards, so no
                // OpenConnection call is needed. A connection that is already open for a
                // transaction is left open.
                adapter.Fill(dt);

                adapter.Dispose();
            }
            catch (SqlException ex)
            {
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteDataTable(string storedProcName, CommandType commandType = CommandType.StoredProcedure). Tried to run: "
                    + storedProcName + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                    if (_connectionObject != null)
                        _connectionObject.Close();
                }
            }

            // Empty when the query returns no rows; callers read the outcome through DataState.
            if (dt == null || !(dt.Rows.Count > 0)) _dataState = DataState.Empty; else _dataState = DataState.Loaded;
            return dt;
        }

        /// <summary>
        /// The <see cref="ExecuteDataTable"/> method executes the same type of query as the
        /// <see cref="ExecuteStoredProcWithErrorDetails(string)"/> method, but returns a DataTable object instead.
        /// </summary>
        /// <returns></returns>
        protected DataTable ExecuteDataTableWithErrorDetails(string storedProcName)
        {
            DataTable dt = new DataTable();
            var newStoredProcName = string.Empty;
            bool singleDb = false;

            try
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    newStoredProcName = ManageSchemaForSp(storedProcName);
                    BuildReturnValueCommand(newStoredProcName);
                }
                else
                {
                    BuildReturnValueCommand(storedProcName);
                }
                _commandObject.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand = _commandObject;
                adapter.Fill(dt);

                adapter.Dispose();
            }
            catch (SqlException ex)
            {
                if (ex.Class == 16)
                    throw new SqlAppException(ex);
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteDataTableWithErrorDetails(string storedProcName). Tried to run: "
                    + storedProcName + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                    if (_connectionObject != null)
                        _connectionObject.Close();
                }
            }

            if (dt == null || !(dt.Rows.Count > 0)) _dataState = DataState.Empty; else _dataState = DataState.Loaded;
            return dt;
        }

        /// <summary>
        /// The <see cref="ExecuteDataSet"/> method executes the same type of query as the
        /// <see cref="ExecuteStoredProc(string)"/> method, but returns a DataSet object instead.
        /// </summary>
        /// <returns></returns>
        protected DataSet ExecuteDataSet(string storedProcName)
        {
            DataSet ds = new DataSet();
            var newStoredProcName = string.Empty;
            bool singleDb = false;

            try
            {
                SqlDataAdapter adapter = new SqlDataAdapter();
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    newStoredProcName = ManageSchemaForSp(storedProcName);
                    BuildReturnValueCommand(newStoredProcName);
                }
                else
                {
                    BuildReturnValueCommand(storedProcName);
                }
                _commandObject.CommandType = CommandType.StoredProcedure;
                adapter.SelectCommand = _commandObject;
                adapter.Fill(ds);

                adapter.Dispose();
            }
            catch (SqlException ex)
            {
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteDataSet(string storedProcName). Tried to run: "
                    + storedProcName + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                    if (_connectionObject != null)
                        _connectionObject.Close();
                }
            }

            // ds is never null here, so DataState is Loaded after every successful call, even when
            // the procedure returns no result sets.
            if (ds == null) _dataState = DataState.Empty; else _dataState = DataState.Loaded;

            return ds;
        }

        /// <summary>
        /// Marked as Obsolete, please use <see cref="ExecuteScalar(string)"/> instead.
        /// The <see cref="ExecuteScaler(string)"/> method executes the same type of query as the
        /// <see cref="ExecuteDataTable"/> method, but returns an object type instead.
        /// </summary>
        /// <returns></returns>
        [Obsolete("ExecuteScaler has been deprecated, please use ExecuteScalar instead.")]
        protected object ExecuteScaler(string storedProcName)
        {
            return ExecuteScalar(storedProcName);
        }

        /// <summary>
        /// The <see cref="ExecuteScalar(string)"/> method executes the same type of query as the
        /// <see cref="ExecuteDataTable"/> method, but returns an object type instead.
        /// </summary>
        /// <returns></returns>
        protected object ExecuteScalar(string storedProcName)
        {
            return ExecuteScalar(storedProcName, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Marked as Obsolete, please use <see cref="ExecuteScalar(string,CommandType)"/> instead.
        /// The <see cref="ExecuteScalar(string,System.Data.CommandType)"/> method executes the same type of query as the
        /// <see cref="ExecuteDataTable"/> method, but returns an object type instead. It takes an additional parameter which
        /// allows users to decide whether to use StoredProc or any other provider type. Further providers elements should not use this server type,
        /// they should definitely create a database wrapper class of their own for the technology type, this is for Ad-Hoc SQL usage only!.
        /// </summary>
        /// <returns></returns>
        [Obsolete("ExecuteScaler has been deprecated, please use ExecuteScalar instead.")]
        protected object ExecuteScaler(string CommandText, CommandType commandType)
        {
            return ExecuteScalar(CommandText, commandType);
        }

        /// <summary>
        /// The <see cref="ExecuteScalar(string,System.Data.CommandType)"/> method executes the same type of query as the
        /// <see cref="ExecuteScalar(string)"/> method, but returns an object type instead. It takes an additional parameter which
        /// allows users to decide whether to use StoredProc or any other provider type. Further providers elements should not use this server type,
        /// they should definitely create a database wrapper class of their own for the technology type, this is for Ad-Hoc SQL usage only!.
        /// </summary>
        /// <param name="CommandText">The command text being passed into the query object.</param>
        /// <param name="commandType">The command type determines whether it is a: StoredProcedure, Inline SQL or other.</param>
        /// <returns></returns>
        protected object ExecuteScalar(string CommandText, CommandType commandType)
        {
            object result = null;
            var procName = string.Empty;
            bool singleDb = false;

            try
            {
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    if (commandType.Equals(CommandType.StoredProcedure))
                    {
                        procName = ManageSchemaForSp(CommandText);
                        BuildReturnValueCommand(procName);
                    }
                    else if (commandType.Equals(CommandType.Text))
                    {
                        procName = ManageSchemaForInlineSql(CommandText);
                        BuildReturnValueCommand(procName);
                    }
                }
                else
                {
                    BuildReturnValueCommand(CommandText);
                }
                OpenConnection();
                _commandObject.CommandType = commandType;
                result = _commandObject.ExecuteScalar();
            }
            catch (SqlException ex)
            {
                // always close the database connection if we have nothing to return to.
                if (_connectionObject != null)
                    _connectionObject.Close();
                
                if (ex.Class == 16)
                    throw new SqlAppException(ex);
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteScalar(string CommandText, CommandType commandType). Tried to run this SQL: "
                    + CommandText + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                    if (_connectionObject != null)
                        _connectionObject.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Does the same as <see cref="ExecuteScalar(string,System.Data.CommandType)"/> but is wrapped with a Try Catch for return the error to the developer.
        /// </summary>
        /// <param name="CommandText">The command text being passed into the query object.</param>
        /// <param name="commandType">The command type determines whether it is a: StoredProcedure, Inline SQL or other.</param>
        /// <returns></returns>
        protected object ExecuteScalarWithErrorDetails(string CommandText, CommandType commandType)
        {
            object result = null;
            var sprocName = string.Empty;
            var inlineSql = string.Empty;
            bool singleDb = false;

            try
            {
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    // This variant builds the command without a ReturnValue parameter. Every
                    // SqlException, including severity 16, comes back as AppException.
                    if (commandType.Equals(CommandType.StoredProcedure))
                    {
                        sprocName = ManageSchemaForSp(CommandText);
                        BuildQueryCommand(sprocName);
                    }
                    if (commandType.Equals(CommandType.Text))
                    {
                        inlineSql = ManageSchemaForInlineSql(CommandText);
                        BuildQueryCommand(inlineSql); 
                    }
                }
                else
                {
                    BuildQueryCommand(CommandText);
                }
                OpenConnection();
                _commandObject.CommandType = commandType;
                result = _commandObject.ExecuteScalar();
            }
            catch (SqlException ex)
            {
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteScalarWithErrorDetails(string CommandText, CommandType commandType). Tried to run this SQL: "
                    + CommandText + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                    if (_connectionObject != null)
                        _connectionObject.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Will run the command text given, against the connection which has been instantiated on creation of the parent database class.
        /// </summary>
        /// <param name="commandText">SQL to run against the database.</param>
        /// <returns></returns>
        protected int ExecuteNonQuery(string commandText)
        {
            var rowsEffected = 0;
            var newStoredProcName = string.Empty;
            bool singleDb = false;

            try
            {
                // Create our Command Object and passing the connection and store procedure name
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    // The text is always treated as a procedure name: it gets a schema prefix and
                    // runs with CommandType.StoredProcedure.
                    newStoredProcName = ManageSchemaForSp(commandText);
                    BuildReturnValueCommand(newStoredProcName);
                }
                else
                {
                    BuildReturnValueCommand(commandText);
                }
                // Open the connection to the Database
                OpenConnection();
                _commandObject.CommandType = CommandType.StoredProcedure;

                // Execute the Command to the Stored Procedure
                rowsEffected = _commandObject.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteNonQuery(string commandText). Tried to run this SQL: "
                    + commandText + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                    if (_connectionObject != null)
                        _connectionObject.Close();
                }
            }

            return rowsEffected;
        }

        /// <summary>
        /// Will run the command text given, against the connection which has been instantiated on creation of the parent database class.
        /// Provides details on a failure.
        /// </summary>
        /// <param name="commandText">SQL to run against the database.</param>
        /// <returns></returns>
        protected int ExecuteNonQueryWithErrorDetails(string commandText)
        {
            var rowsEffected = 0;
            var newStoredProcName = string.Empty;
            bool singleDb = false;

            try
            {
                // Create our Command Object and passing the connection and store procedure name
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    newStoredProcName = ManageSchemaForSp(commandText);
                    BuildReturnValueCommand(newStoredProcName);
                }
                else
                {
                    BuildReturnValueCommand(commandText);
                }
                // Open the connection to the Database
                OpenConnection();
                _commandObject.CommandType = CommandType.StoredProcedure;

                // Execute the Command to the Stored Procedure
                rowsEffected = _commandObject.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                if (ex.Class == 16)
                {
                    var extraDetails = new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteNonQueryWithErrorDetails(string commandText). Tried to run this SQL: "
                        + commandText + " but failed with: ", ex);
                    throw new SqlAppException(ex);
                }
                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteNonQueryWithErrorDetails(string commandText). Tried to run this SQL: "
                    + commandText + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                    if (_connectionObject != null)
                        _connectionObject.Close();
                }
            }

            return rowsEffected;
        }

        /// <summary>
        /// Will run a text, inline query against the given connection without doing anything further than this.
        /// </summary>
        /// <param name="commandText">SQL to run, this is always of the Text CommandType.</param>
        /// <returns></returns>
        protected SqlDataReader ExecuteCommand(string commandText)
        {
            SqlDataReader reader = null;
            var newStoredProcName = string.Empty;
            bool singleDb = false;

            try
            {
                singleDb = IsSingleDatabase();
                if (singleDb)
                {
                    // Text commands go through the inline-SQL mapping, so tables must be written
                    // as [dbo].[Name] to be redirected in single-database mode.
                    newStoredProcName = ManageSchemaForInlineSql(commandText);
                    BuildReturnValueCommand(newStoredProcName);
                }
                else
                {
                    BuildReturnValueCommand(commandText);
                }
                OpenConnection();
                _commandObject.CommandTimeout = 600;
                _commandObject.CommandType = CommandType.Text;
                // Same ten-minute timeout and reader-owned connection outside a transaction as
                // ExecuteStoredProc(string).
                reader = _commandObject.ExecuteReader(IsTransaction ? CommandBehavior.Default : CommandBehavior.CloseConnection);
            }
            catch (SqlException ex)
            {
                // always close the database connection if we have nothing to return to.
                if (_connectionObject != null)
                    _connectionObject.Close();

                throw new AppException("SingleDB: " + singleDb.ToString() + " Unexpected error occurred in BaseDataObject::ExecuteCommand(string commandText). Tried to run this SQL: "
                    + commandText + " but failed with: ", ex);
            }
            finally
            {
                if (!IsTransaction)
                {
                    if (_commandObject != null)
                        _commandObject.Dispose();
                }
            }

            return reader;
        }

        protected void CloseConnection()
        {
            if (_connectionObject != null)
            {
                if (!(_connectionObject.State == ConnectionState.Closed))
                {
                    _connectionObject.Close();
                }
            }
        }

        /// <summary>
        /// This is <see cref="protected"/> so the parent and upstream objects can view the Connection string being used.
        /// </summary>
        /// <returns>The value being used by the database object itself from the connection store configured</returns>
        protected string CheckConnectionString()
        {
            return _connectionString;
        }

        /// <summary>
        /// This is very important, used to open every instance of a database connection. To this end internal objects
        /// also need to use it, that's why its <see cref="protected"/> so it can be wrapped in individual object layers.
        /// </summary>
        protected void OpenConnection()
        {
            if (_connectionObject != null)
            {
                // == is not available in .NET 1.1 for enums.
                if (!(_connectionObject.State == ConnectionState.Open))
                {
                    // Opens only when not already Open, so calls inside a transaction reuse the
                    // live connection.
                    _connectionObject.Open();
                }
            }
        }

        /// <summary>
        /// The <see cref="DbName"/> property allows upstream objects to view the Database value set in the SQL connection
        /// object instance. The DomainUser is <see cref="public"/>.
        /// </summary>
        public string DbName
        {
            get
            {
                string dbName = null;

                if (_connectionObject != null)
                {
                    // Before opening, this is the Initial Catalog of the connection string. After
                    // a single-database rewrite it shows the shared database, not the module one.
                    dbName = _connectionObject.Database;
                }

                return dbName;
            }
        }

        /// <summary>
        /// The <see cref="ServerName"/> property allows upstream objects to view the Server value set in the SQL connection
        /// object instance. The Server is <see cref="public"/>.
        /// </summary>
        public string ServerName
        {
            get
            {
                string serverName = null;

                if (_connectionObject != null)
                {
                    serverName = _connectionObject.DataSource;
                }

                return serverName;
            }
        }

        /// <summary>
        /// The <see cref="ConnectionString"/> property allows upstream objects to view the Connection string value set in the SQL connection
        /// object instance. The Server is <see cref="protected"/> as in rare circumstances this needs overriding in certain objects.
        /// </summary>
        protected string ConnectionString
        {
            get
            {
                string connectionString = null;

                if (_connectionObject != null)
                {
                    connectionString = _connectionObject.ConnectionString;
                }

                return connectionString;
            }
        }

        /// <summary>
        /// This private method ensures that the ReturnValue of type int. Always gets provided. Used in almost all queries and is a mandatory requirement.
        /// </summary>
        /// <param name="storedProcName">The name of the procedure being called.</param>
        private void BuildReturnValueCommand(string storedProcName)
        {
            // The procedure's RETURN value lands in this "ReturnValue" parameter. A procedure that
            // ends without RETURN yields 0, which maps to ReturnValue.Success.
            BuildQueryCommand(storedProcName);

            var returnValue = new SqlParameter();
            returnValue.ParameterName = "ReturnValue";
            returnValue.SqlDbType = SqlDbType.Int;
            returnValue.Size = 4;
            returnValue.Direction = ParameterDirection.ReturnValue;
            returnValue.IsNullable = false;
            returnValue.Precision = 0;
            returnValue.Scale = 0;
            returnValue.SourceColumn = string.Empty;
            returnValue.SourceVersion = DataRowVersion.Default;
            returnValue.Value = null;

            _commandObject.Parameters.Add(returnValue);
        }

        /// <summary>
        /// Used by all methods to setup the database connection object to a database for executing the SQL given in <see cref="protected"/> methods.
        /// </summary>
        /// <param name="storedProcName">The name of the procedure being called.</param>
        private void BuildQueryCommand(string storedProcName)
        {
            // The one command object is reused for every call, so its connection, text, type and
            // parameters are replaced each time.
            _commandObject.Connection = _connectionObject;
            _commandObject.CommandText = storedProcName;
            _commandObject.CommandType = CommandType.StoredProcedure;
            // Clearing first drops the previous call's parameters, including its ReturnValue. A
            // SqlParameter can belong to only one collection at a time, and the whole list is
            // added again on every call.
            _commandObject.Parameters.Clear();

            // Add all the parameters to the collection
            foreach (SqlParameter param in _parameterList)
            {
                _commandObject.Parameters.Add(param);
            }
        }

        /// <summary>
        /// Used by all methods to setup the database connection object to a database for executing the SQL given in <see cref="protected"/> methods.
        /// </summary>
        /// <param name="CommandText">SQL to run, this is always of the Text CommandType.</param>
        private void BuildTextCommand(string CommandText)
        {
            _commandObject.Connection = _connectionObject;
            _commandObject.CommandText = CommandText;
            _commandObject.CommandType = CommandType.Text;
            _commandObject.Parameters.Clear();

            // Add all the parameters to the collection
            foreach (SqlParameter param in _parameterList)
            {
                _commandObject.Parameters.Add(param);
            }
        }

        /// <summary>
        /// The cast is an unbox, so T must be the column's exact CLR type; an int column read as
        /// long throws InvalidCastException. DBNull gives default(T), e.g. 0 or null.
        /// </summary>
        protected T GetValue<T>(int ordinal, SqlDataReader dr)
        {
            if (!dr.IsDBNull(ordinal))
            {
                return ((T)dr[ordinal]);
            }
            return default(T);
        }

        protected T GetValue<T>(string columnName, SqlDataReader dr)
        {
            try
            {
                // GetOrdinal throws IndexOutOfRangeException for an unknown name. It is rethrown
                // with a plain message, and the original exception is not attached.
                var ordinal = dr.GetOrdinal(columnName);
                return GetValue<T>(ordinal, dr);
            }
            catch (IndexOutOfRangeException)
            {
                throw new Exception("Column name does not exist");
            }   
        }

        protected bool ColumnExists(string columnName, SqlDataReader reader)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                // An exact, case-sensitive comparison. GetOrdinal also accepts a case-insensitive
                // match, so this can return false for a name GetValue would still find.
                if (reader.GetName(i) == columnName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Implementation of the <see cref="IDisposable"/> interface.
        /// </summary>
        public void Dispose()
        {
            // The connection is closed, not disposed. On a shared connection this closes it for
            // the other objects too.
            if (_commandObject != null)  _commandObject.Dispose();

            if (_connectionObject != null)
            {
                // Removes the handler added by EnableExceptionOnInfoMessages. Removing a handler
                // that was never added does nothing.
                _connectionObject.InfoMessage -= _connectionObject_InfoMessage;
                _connectionObject.Close();
            }
        }

        /// <summary>
        /// Returns any message which is sent back from the connection info, only catches info messages up until the message
        /// is returned. Such as connection information that is not outputted by select statements.
        /// </summary>
        public String InfoMessage
        {
            get
            {
                return _infoMessage;
            }
        }

        /// <summary>
        /// Enables the Info Message which is sent back from the sql connection, if not processed by a result set is accessible with InfoMessage attribute of this object &lt;&lt;!&gt;&gt;
        /// </summary>
        public void EnableExceptionOnInfoMessages()
        {
            // Each call adds the handler again, so calling this twice runs it twice per message.
            _connectionObject.InfoMessage += _connectionObject_InfoMessage;
        }

        private string _infoMessage;

        private void _connectionObject_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // Only the latest message is kept; each new one overwrites the last.
            _infoMessage = e.Message;
        }

        /// <summary>
        /// Same mapping as ManageSchemaForSp, but for inline SQL. Only the literal, case-matched
        /// token "[dbo]" is rewritten, e.g. "SELECT * FROM [dbo].[Member]" becomes "SELECT * FROM
        /// [Members].[Member]". Other spellings such as dbo. or [DBO] pass through unchanged.
        /// </summary>
        private string ManageSchemaForInlineSql(string inlineSql)
        {
            SqlConnectionStringBuilder connectionParser = new SqlConnectionStringBuilder(_connectionString);
            string initialCatalog;
            var multiDb = ParseConnectionStringForMultiDbPart(connectionParser, out initialCatalog);
            if(multiDb)
            { 
                // With a suffixed catalog, [dbo] becomes the suffix schema and the catalog loses
                // its suffix, e.g. "myComp_Members" becomes "myComp".
                inlineSql = inlineSql.Replace("[dbo]", string.Format("[{0}]",initialCatalog));
                initialCatalog = connectionParser.InitialCatalog.Replace("_" + initialCatalog, string.Empty);
            }
            else
            {
                if (IsTransaction)
                {
                    // Same fallback as in ManageSchemaForSp: the object's own schema becomes the
                    // transaction schema.
                    if (IsSingleDatabase() && string.IsNullOrEmpty(_dbSchemaForTransaction))
                    {
                        AppException.LogError("A BaseDataObject connection is trying to execute under transaction but the shared connection hasn't been given a _dbSchemaForTransaction. This is most likely because the constructor of the BaseDataObject was called before StartTransaction was. Going to set the _dbSchemaName as the _dbSchemaForTransaction in an attempt to fix the problem. The class that the connection is being shared to is: " + this.GetType().Name);
                        _dbSchemaForTransaction = _dbSchemaName;
                    }
                    inlineSql = inlineSql.Replace("[dbo]", string.Format("[{0}]", _dbSchemaForTransaction));
                }
                else
                {
                    inlineSql = inlineSql.Replace("[dbo]", string.Format("[{0}]", _dbSchemaName));
                }

                initialCatalog = connectionParser.InitialCatalog;
            }
            // don't want to change the initial catalog if we are using a shared connection, and we are using shared connection if isSharedConnection is true.
            if (!_connectionObject.State.Equals(ConnectionState.Open)
                && !IsTransaction 
                && !isSharedConnection)
            {
                connectionParser.PersistSecurityInfo = true;
                connectionParser.InitialCatalog = initialCatalog;
                _connectionObject.ConnectionString = connectionParser.ConnectionString;
                connectionParser.Clear();
            }
            return inlineSql;
        }

        /// <summary>
        /// In single-database mode this turns a bare procedure name into a schema-qualified one
        /// and, when allowed, points the connection at the shared database. Parsing always starts
        /// from _connectionString, which is never rewritten, so a module suffix given at
        /// construction is still found on every later call.
        /// </summary>
        private string ManageSchemaForSp(string storedProcName)
        {
            SqlConnectionStringBuilder connectionParser = new SqlConnectionStringBuilder(_connectionString);
            string initialCatalog;
            var multiDb = ParseConnectionStringForMultiDbPart(connectionParser, out initialCatalog);
            if (multiDb)
            { 
                // Example: catalog "myComp_Members" and "GetMember" give "Members.GetMember", and
                // the catalog becomes "myComp". Replace removes every occurrence of "_Members",
                // not only the trailing one.
                storedProcName = string.Format("{0}.{1}", initialCatalog, storedProcName);
                initialCatalog = connectionParser.InitialCatalog.Replace("_" + initialCatalog, string.Empty);
            }
            else
            {
                // Inside a transaction the schema fixed when the transaction started wins over
                // this object's own schema, so every object sharing the command runs against the
                // same schema.
                if (IsTransaction)
                {
                    // Fallback for an object that joined the shared command without a transaction
                    // schema. Its own schema is used from then on, and the event is logged.
                    if (IsSingleDatabase() && string.IsNullOrEmpty(_dbSchemaForTransaction))
                    {
                        AppException.LogError("A BaseDataObject connection is trying to execute under transaction but the shared connection hasn't been given a _dbSchemaForTransaction. This is most likely because the constructor of the BaseDataObject was called before StartTransaction was. Going to set the _dbSchemaName as the _dbSchemaForTransaction in an attempt to fix the problem. The stored procedure trying to be run is: " + storedProcName + " The class that the connection is being shared to is: " + this.GetType().Name);
                        _dbSchemaForTransaction = _dbSchemaName;
                    }
                    storedProcName = string.Format("{0}.{1}", _dbSchemaForTransaction, storedProcName);
                }
                else
                {
                    storedProcName = string.Format("{0}.{1}", _dbSchemaName, storedProcName);
                }

                initialCatalog = connectionParser.InitialCatalog;
            }
            // ConnectionString may only be replaced while the connection is closed, because
            // SqlConnection throws when it is set on an open connection. Inside a transaction or
            // on a shared connection it is left alone, because whoever owns the connection has
            // already set it.
            if (!_connectionObject.State.Equals(ConnectionState.Open) 
                && !IsTransaction
                && !isSharedConnection)
            {
                // With Persist Security Info on, the password stays in ConnectionString after the
                // connection opens. The sharing constructor and StartTransaction read that string
                // back to build new ones.
                connectionParser.PersistSecurityInfo = true;
                connectionParser.InitialCatalog = initialCatalog;
                _connectionObject.ConnectionString = connectionParser.ConnectionString;
                connectionParser.Clear();
            }
            return storedProcName;
        }

        /// <summary>
        /// Fixes the schema for the whole transaction and strips the module suffix from the
        /// catalog. It reads the connection's current string, not _connectionString. A string
        /// already rewritten by an earlier call therefore yields no suffix, and the catalog is kept
        /// as it is.
        /// </summary>
        protected void ManageSchemaForTransaction(string connectionString)
        {
            SqlConnectionStringBuilder connectionParser = new SqlConnectionStringBuilder(connectionString);
            string schemaNameConnection;
            var multiDb = ParseConnectionStringForMultiDbPart(connectionParser, out schemaNameConnection);            
            if (multiDb)
            {
                _dbSchemaForTransaction = schemaNameConnection;
            }
            else if (_dbSchemaForTransaction.Equals(string.Empty) && !isSharedConnection)
            { 
                _dbSchemaForTransaction = _dbSchemaName;
            }
            // This always assigns ConnectionString, so it has to run while the connection is
            // closed.
            var initialCatalog = connectionParser.InitialCatalog.Replace("_" + schemaNameConnection, string.Empty);
            connectionParser.PersistSecurityInfo = true;
            connectionParser.InitialCatalog = initialCatalog;
            _connectionObject.ConnectionString = connectionParser.ConnectionString;
            connectionParser.Clear();
        }

        /// <summary>
        /// Takes the text after the last underscore of Initial Catalog and reports whether it names
        /// one of the module schemas. For example, "myComp_StockControl" gives "StockControl" and
        /// true, while "myComp" gives "myComp" and false. The match is case-sensitive, and an empty
        /// catalog gives an empty segment and false. The out value is set on both paths, so callers
        /// also use it when the result is false.
        /// </summary>
        private static bool ParseConnectionStringForMultiDbPart(SqlConnectionStringBuilder connectionParser, out string schemaNameConnection)
        {
            var initialCatalogArray = connectionParser.InitialCatalog.Split('_');
            var arrayLength = initialCatalogArray.Length;
            schemaNameConnection = initialCatalogArray[arrayLength - 1];

            return schemaNameConnection.Equals(MEMBER_SCHEMA)
                   || schemaNameConnection.Equals(SYSTEM_SCHEMA)
                   || schemaNameConnection.Equals(SHARED_SCHEMA)
                   || schemaNameConnection.Equals(STOCK_SCHEMA)
                   || schemaNameConnection.Equals(PICTURES_SCHEMA)
                   || schemaNameConnection.Equals(DIRECTDEBIT_SCHEMA)
                   || schemaNameConnection.Equals(INTERFACE_SCHEMA)
                   || schemaNameConnection.Equals(LINKS_SCHEMA)
                   || schemaNameConnection.Equals(SIGNALR_SCHEMA);
        }

        /// <summary>
        /// Maps a database name to its module schema using only the text after the last underscore.
        /// "myComp_DirectDebit" gives "DirectDebit", while "myComp_Sales" or "Sales" gives an empty
        /// string. Throws on a null name.
        /// </summary>
        private string GetSchemaName(string dbName)
        {
            if (dbName.Contains("_"))
            {
                var initialCatalogArray = dbName.Split('_');
                var arrayLength = initialCatalogArray.Length;
                var schemaNameConnection = initialCatalogArray[arrayLength - 1];
                return GetSchemaName(schemaNameConnection);
            }

            // This list must stay in step with the one in ParseConnectionStringForMultiDbPart.
            if (dbName.Equals(MEMBER_SCHEMA)
                   || dbName.Equals(SYSTEM_SCHEMA)
                   || dbName.Equals(SHARED_SCHEMA)
                   || dbName.Equals(STOCK_SCHEMA)
                   || dbName.Equals(PICTURES_SCHEMA)
                   || dbName.Equals(INTERFACE_SCHEMA)
                   || dbName.Equals(DIRECTDEBIT_SCHEMA)
                   || dbName.Equals(LINKS_SCHEMA)
                   || dbName.Equals(SIGNALR_SCHEMA))
            {
                return dbName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Read from app settings on every call rather than cached. A missing or empty
        /// "dbIsSingleDatabase" means false; any other text must parse as a Boolean, or
        /// AppSettingsReader throws.
        /// </summary>
        internal bool IsSingleDatabase()
        {
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["dbIsSingleDatabase"]))
            {
                return (Boolean)appReader.GetValue("dbIsSingleDatabase", typeof(Boolean));
            }
            return false;
        }

        #region Exteded Properties

        public List<SqlParameter> SqlParameters
        {
            get { return _parameterList; }
        }

        /// <summary>
        /// While this is true, the Execute methods skip disposing the command and closing the
        /// connection in their finally blocks. The transaction's connection therefore stays open
        /// between calls until commit or rollback.
        /// </summary>
        private bool IsTransaction
        {
            get { return _commandObject.Transaction != null; }
        }

        public DataState DataState
        {
            get { return _dataState; }
        }

        public string Database
        {
            // Reads the string given at construction, so it still shows the module database after
            // the connection has been pointed at the shared one.
            get { return Connection.GetDatabaseFromConnection(_connectionString); }
        }

        #endregion

        #region Enums

        /// <summary>
        /// The databases a connection can be requested for.
        /// </summary>
        public enum DatabasePrefix
        {
            /// <summary>
            /// Member names are passed as text to the configuration lookup and to GetSchemaName.
            /// Renaming a member changes which entry and schema it maps to.
            /// </summary>
            Members = 0,
            System = 1,
            Pictures = 2,
            StockControl = 3,
            TechnoGym = 4,
            Links = 5,
            Shared = 6,
            SignalR = 7,
            // the access-control (CRC door controller) database, and the one read-only lookups such as pictures are served from
            CRC = 8,
            Read = 9
        }

        /// <summary>
        /// The values returned by the stored procedures.
        /// </summary>
        public enum ReturnValue
        {
            /// <summary>
            /// These must match the integers the stored procedures RETURN, since the ReturnValue
            /// parameter is converted to this enum directly.
            /// </summary>
            Failed = -1,
            Success = 0,
            RecordNotFound = 1,
            RecordAlreadyExists = 2,
            RecordLimitReached = 3,
            RecordsDoNotMatch = 4,
            AuthenticationFailed = 5
        }

        #endregion Enums
    }
}
