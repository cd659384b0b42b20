/*
 * Holds two error types. SqlAppException is an ApplicationException carrying a SqlException's
 * message. ErrorMessage pairs a CustomErrorMessages number with text, which it finds by reflection
 * as the ErrorMessages property named "Error" plus that number, filled with the given parameters.
 */
using System;
using System.Data.SqlClient;

namespace MeldaRen.Core.Errors
{
    public class SqlAppException : ApplicationException
    {
        public SqlAppException(SqlException exception):base(exception.Message)
        {
        }
    }
    
    public class ErrorMessage
    {
		public ErrorMessage() { }
		
		public ErrorMessage(CustomErrorMessages code, params object[] parameters)
        {
            Code = GetErrorNumber(code);
            string formatMessage = GetFormatMessage(Code);

            try
            {
                // Parameters that the format does not fit, such as {2} with only two parameters,
                // throw FormatException, and the unformatted text is kept.
                Message = parameters == null ? formatMessage : string.Format(formatMessage, parameters);
            }
            catch (FormatException)
            {
                Message = formatMessage; 
            }
        }

        private string GetFormatMessage(int errorCode)
        {
			string propertyName = ERROR_PREFIX + errorCode;
			System.Reflection.PropertyInfo propertyInfo = typeof(ErrorMessages).GetProperty(propertyName);

			// With no such property, for example no Error42 for code 42, the text is the name
			// "UnknownError".
			if (propertyInfo != null) return (string)propertyInfo.GetValue(new ErrorMessages(), null);
            else                      return CustomErrorMessages.UnknownError.ToString();
        }

        private int GetErrorNumber(CustomErrorMessages code)
        {
            return (int) Enum.Parse(typeof (CustomErrorMessages), code.ToString());
        }

        public override string ToString()
        {
            // Gives the code, the separator and the message, e.g. "42 : text".
            return string.Format("{0} {2} {1}",
                Code, Message, MESSAGE_SEPERATOR);
        }

        public const char MESSAGE_SEPERATOR = ':';
		public const string ERROR_PREFIX = "Error";

		public const string BankAccountAddedMessage = "{0} : Bank account details for Member ID {1} added successfully." +
										"Sort Code: {2} , Account: {3}";
        public const string BankAccDetailsAdded = "Bank account details added";

        public int Code { get; set; }
        public string Message { get; set; }

    }
}
