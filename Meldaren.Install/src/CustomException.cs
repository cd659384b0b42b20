/*
 * An InstallException that, when built with a message, also writes that message to the event log.
 */
using System.Configuration.Install;

namespace Meldaren.Install
{
    public class CustomException : InstallException
    {
        private ILogger _logger = new CustomActionLogger();
        
        public CustomException() 
		{
		}
		
        public CustomException(string message) : base(message)
		{
			_logger.LogMessage(message);
		}
        }
}
