/*
 * Base for loggers whose public calls return at once. Every overload goes through LogMessageAsync,
 * which starts a background task running the subclass's synchronous LogMessageSync or
 * LogExceptionSync.
 */
using Meldaren.Common.Logging.Constants;
using System;
using System.Threading.Tasks;

namespace Meldaren.Common.Logging.Interfaces
{
	public abstract class BaseLogger : ILogger
	{
		public void LogException(Exception ex)
		{
			// Exceptions are always recorded at Error level; no overload takes a level for them.
			LogMessageAsync(null, ErrorLevel.Error, ex, true, null);
		}

		public void LogException(Exception ex, string hint)
		{
			LogMessageAsync(null, ErrorLevel.Error, ex, true, hint);
		}

		public void LogMessage(string message, ErrorLevel level)
		{
			LogMessageAsync(message, level, null, false, null);
		}

		public void LogMessage(string message, string hint, ErrorLevel level)
		{
			LogMessageAsync(message, level, null, false, hint);
		}

		/// <summary>
		/// The started task is neither awaited nor kept, so entries may finish out of order and
		/// errors inside the subclass never reach the caller.
		/// </summary>
		private void LogMessageAsync(string message, ErrorLevel level, Exception ex, bool isException, string hint)
		{
			if (isException)
			{
				Task.Factory.StartNew(() => LogExceptionSync(ex, hint));
			}
			else
			{
				Task.Factory.StartNew(() => LogMessageSync(message, hint, level));
			}
		}

		protected abstract void LogMessageSync(string message, string hint, ErrorLevel level);
		protected abstract void LogExceptionSync(Exception ex, string hint);

		public string EventSource { get; set; }
	}
}
