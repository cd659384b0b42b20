namespace AccessControl.Core
{
    public class DatabaseContext
    {
        /// <summary>
        /// Gets or Sets the DataBase Prefix of Meldaren DataBase
        //  The Prefix will dynamically change based on the environment
        /// </summary>
        internal string DatabasePrefix { get; set; }

        /// <summary>
        /// Get or Sets the SQL Server Name
        /// </summary>
        internal string ServerName { get; set; }

        /// <summary>
        /// Gets or Sets the User Id 
        /// to connect to the Meldaren DataBase
        /// </summary>
        internal string UserId { get; set; }

        /// <summary>
        /// Gets or Sets the Password 
        /// to connect to the Meldaren DataBase
        /// </summary>
        internal string Password { get; set; }

        /// <summary>
        /// Gets or Sets whether Trusted Security has to be used
        /// i.e. If TRUE, No Login/Password to connect to the DataBase
        /// else send Login/Password to connect to the data base
        /// </summary>
        internal bool UseTrustedSecurity { get; set; }

        /// <summary>
        /// Get or Sets Whether SqlProfiler has to be used to log executed SP
        /// </summary>
        internal string SqlProfilerApplicationName { get; set; }

        /// <summary>
        /// Checks run in order and only the first failure is reported in error. DatabasePrefix and
        /// ServerName are always required.
        /// </summary>
        internal bool IsValid(out string error)
        {
            error = "";
            if (string.IsNullOrEmpty(DatabasePrefix))
            {
                error = "Missing DatabasePrefix";
                return false;
            }
            if (string.IsNullOrEmpty(ServerName))
            {
                error = "Missing ServerName";
                return false;
            }
            // Trusted security needs both UserId and Password empty; a SQL login needs both set.
            // For example, UserId set without Password fails in either mode, with that mode's
            // message.
            if (UseTrustedSecurity)
            {
                if (string.IsNullOrEmpty(UserId) && string.IsNullOrEmpty(Password))
                {
                    return true;
                }
                else
                {
                    // Reached when either credential is set; the method then returns false below.
                    error = "Using TrustedSecurity but UserId/Password are configured";
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(UserId) && !string.IsNullOrEmpty(Password))
                {
                    return true;
                }
                else
                {
                    error = "Not using TrustedSecurity but UserId/Password are not configured";
                }
            }
            return false;
        }
    }
}
