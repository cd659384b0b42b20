/*
 * XML shape for exception details: a Data root holding type, message and stack trace, nested again
 * for each inner exception.
 */
using System.Xml.Serialization;

namespace Meldaren.Common.Logging.Event
{
	[XmlRoot("Data")]
	public class ExceptionData
	{
		public ExceptionData()
		{
			ExceptionDetail = new ExceptionDetail();
		}

		public ExceptionDetail ExceptionDetail { get; set; }
	}

	public class ExceptionDetail
	{
		public string Type { get; set; }

		public string Message { get; set; }

		public string StackTrace { get; set; }

		public ExceptionData InnerException { get; set; }
	}
}
