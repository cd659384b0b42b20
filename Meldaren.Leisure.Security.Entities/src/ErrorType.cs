namespace Meldaren.Leisure.Security.Entities
{
    /// <summary>
    /// Enumeration defining the types of service response errors that can occur.
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// No errors occured on the response.
        /// </summary>
        None = 0,

        /// <summary>
        /// An exceptional event occurred during the execution of a response.
        /// </summary>
        Exception = 1,

        /// <summary>
        /// A warning occurred during the execution of a response.
        /// </summary>
        Warning = 2,

        /// <summary>
        /// An attempt to access a restricted resource occurred.
        /// </summary>
        SecurityBreach = 3,

        /// <summary>
        /// An attempt to access a restricted resource occurred with an invalid authentication token.
        /// </summary>
        InvalidToken = 4,

        /// <summary>
        /// Insufficient rights to process the requested request.
        /// </summary>
        UnAuthorised = 5,

        /// <summary>
        /// Attempted to access a feature not licenced on current server.
        /// </summary>
        InvalidLicence = 6,

        /// <summary>
        /// User is required to reset their password.
        /// </summary>
        PasswordReset = 7,

        /// <summary>
        /// The request failed; the client's ConfigurationManager raises this one as an exception.
        /// </summary>
        Error = 8,

        /// <summary>
        /// The user signed in but does not hold the feature asked for.
        /// </summary>
        NoPermissions = UnAuthorised,

        /// <summary>
        /// No licence is free for another sign-in.
        /// </summary>
        NoneAvailable = 9,
    }
}
