/*
 * A local message or exception that logs itself through a new Log4NetLogger, which relies on the
 * log4net setup the process already has, and that can also render itself as text.
 */
using System;
using Meldaren.Common.Logging.Constants;
using Meldaren.Common.Logging.Interfaces;
using System.Text;

namespace Meldaren.Common.Logging.Local
{
	public class LocalMessage : IMessage
	{
		public string Message { get; set; }

		public ErrorLevel ErrorLevel { get; set; }

		public Exception Exception { get; set; }

		public void LogMessage()
		{
			Log4NetLogger logger =  new Log4NetLogger();
			// An exception takes precedence: when Exception is set, Message and ErrorLevel are not
			// logged.
			if (Exception == null)
			{
				logger.LogMessage(Message, ErrorLevel);
			}
			else
			{
				logger.LogException(Exception);
			}
		}

		public string MessageToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Message : " + Message);
			sb.AppendLine("Stack trace : " + (Exception != null ? Exception.StackTrace : null));
			return sb.ToString();
		}
	}
}
