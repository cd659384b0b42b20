/*
 * Carries one failure's number, description and exception, set once in the constructor and exposed
 * read-only. The two shorter constructors chain to the full one with number 0 and no exception.
 */
using System;

namespace DatabaseManager
{
    public class ErrorMessage
    {
        private int _number;
        private System.Exception _exceptionRaised;

        public int Number
        {
            get { return _number; }
        }

        public string Description
        {
            get { return _description; }
        }

        public System.Exception ExceptionRaised
        {
            get { return _exceptionRaised; }
        }

        public ErrorMessage(string errorDescription)
            : this(0, errorDescription, null)
        { }

        public ErrorMessage(int errorNumber, string errorDescription)
            : this(errorNumber, errorDescription, null)
        { }

        /// <summary>
        /// The initializer runs before the constructor body, which overwrites it, so Description is
        /// null if null is passed.
        /// </summary>
        private string _description = string.Empty;

        public ErrorMessage(int errorNumber, string errorDescription, System.Exception actualException)
        {
            _number = errorNumber;
            _description = errorDescription;
            _exceptionRaised = actualException;
        }
    }
}
