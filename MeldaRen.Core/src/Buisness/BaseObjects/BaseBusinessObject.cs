using MeldaRen.Core.Transport;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness.BaseObjects
{
    /// <summary>
    /// BaseBusinessObject
    /// </summary>
    public abstract class BaseBusinessObject
    {
        /// <summary>
        /// Every constructor starts objects as Empty; subclasses such as Restriction overwrite it
        /// when loading details.
        /// </summary>
        protected DataState _dataState;
        protected string _connectionString = string.Empty;

        /// <summary>
        /// Default constructor
        /// </summary>
        public BaseBusinessObject()
        {
            _dataState = DataState.Empty;
            _connectionString = string.Empty;
        }

        /// <summary>
        /// Long constructor
        /// </summary>
        /// <param name="connectionString">The connection string</param>
        public BaseBusinessObject(string connectionString)
        {
            _dataState = DataState.Empty;
            _connectionString = connectionString;
        }

        /// <summary>
        /// Long constructor
        /// </summary>
        /// <param name="dbName">Database name</param>
        /// <param name="serverName">Database (SQL) Server</param>
        /// <param name="userId">The database (SQL) user ID</param>
        /// <param name="password">The database (SQL) user password</param>
        public BaseBusinessObject(string dbName, string serverName, string userId, string password)
        {
            _dataState = DataState.Empty;
            // Builds the connection string once at construction; later changes to the arguments
            // have no effect.
            _connectionString = Connection.GetConnectionString(dbName, serverName, userId, password);
        }

        /// <summary>
        /// Long constructor
        /// </summary>
        /// <param name="dbName">Database name</param>
        /// <param name="serverName">Database (SQL) Server</param>
        /// <param name="userId">The database (SQL) user ID</param>
        /// <param name="password">The database (SQL) user password</param>
        /// <param name="useTrustedSecurity">To use Windows authentication with SQL Server? (If SQL Server style authentication is to be used, 
        /// this should be false)</param>
        public BaseBusinessObject(string dbName, string serverName, string userId, string password, bool useTrustedSecurity,
                                  string applicationName)
        {
            _dataState = DataState.Empty;
            _connectionString = Connection.GetConnectionString(dbName, serverName, userId, password, useTrustedSecurity, 
                                                               applicationName);
        }

        public DataState DataState
        {
            get { return _dataState; }
            set { _dataState = value; }
        }
    }
}
