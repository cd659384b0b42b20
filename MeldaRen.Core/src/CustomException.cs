namespace MeldaRen.Core
{
    using System;
    using Errors;

    /// <summary>
    /// CustomException derived from the Exception class for Membership
    /// </summary>
    public class CustomException : Exception
    {
        /// <summary>
        /// property to set custom message errors
        /// </summary>
        public ErrorMessage ErrorMessage { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="errorMessage"> object of custom message attribute</param>
        public CustomException(ErrorMessage errorMessage) : base(errorMessage.Message)
        {
            // Kept so catch blocks can read the structured message rather than only the text
            // passed to the base class.
            this.ErrorMessage = errorMessage;
        }
    }
}
