namespace Meldaren.Common.Installer
{
    public enum InstallationReturnCode
    {
        /// <summary>
        /// These numeric values are fixed. 2 is not defined, so don't map codes by position. NoData
        /// is -1, which keeps it apart from Success at 0.
        /// </summary>
        NoData = -1,

        /// <summary>
        /// This is the return value on a good outcome.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Used by the SP's to indicate that this value already exists in the database
        /// </summary>
        RecordAlreadyExist = 1,

        /// <summary>
        /// Used to indicate failure of the method
        /// </summary>
        Errors = 3,

        /// <summary>
        /// Used to indicate that the password used was incorrect
        /// </summary>
        AuthenticationFailure = 4,
    }
}
