/*
 * Turns an exception and its chain of inner exceptions into nested ExceptionData objects and
 * serialises the result to XML through MessageHelper. A log invoker can be injected or, by
 * default, a new LogInvoker is created.
 */
using System;
using System.Xml.Serialization;

namespace Meldaren.Common.Logging.Event
{
    public class ExceptionDataManager : IExceptionDataManager
    {
        private ILogInvoker _LogInvoker;

        public ExceptionDataManager()
        {
            _LogInvoker = new LogInvoker();
        }

        public ExceptionDataManager(ILogInvoker logInvoker)
        {
            _LogInvoker = logInvoker;
        }

        public string ConvertExceptionToXml(Exception exception)
        {
            string xmlEncoded = string.Empty;

            var data = GetExceptionData(exception);

            xmlEncoded = MessageHelper.GetXml(data);

            return xmlEncoded;
        }
       
        /// <summary>
        /// Recurses down the inner-exception chain, ending when an exception has no inner one.
        /// Example: A wrapping B gives data(A) whose ExceptionDetail.InnerException is data(B),
        /// with message, type name and stack trace copied at each level.
        /// </summary>
        public ExceptionData GetExceptionData(Exception exception)
        {
            if (exception == null)
            {
                return null;
            }

            var result = new ExceptionData();
            result.ExceptionDetail = result.ExceptionDetail ?? new ExceptionDetail();
            
            result.ExceptionDetail.Message = exception.Message;
            result.ExceptionDetail.Type = exception.GetType().ToString();
            result.ExceptionDetail.StackTrace = exception.StackTrace;

            if (exception.InnerException != null)
            {
                result.ExceptionDetail.InnerException = GetExceptionData(exception.InnerException);
            }

            return result;
        }
    }
}
