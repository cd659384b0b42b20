/*
 * Response to writing an event log entry, carrying a success or failure result with a message.
 */
using System.Runtime.Serialization;
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
	[DataContract]
	public class WriteEventLogResponse : BaseResponseObject
	{
		/// <summary>
		/// A new SuccessFailureWithMessage is assigned, so Result is not null.
		/// </summary>
		public WriteEventLogResponse()
		{
			Result = new SuccessFailureWithMessage();
		}

		/// <summary>
		/// Stores the given result as passed, null included.
		/// </summary>
		public WriteEventLogResponse(SuccessFailureWithMessage successFailureWithMessage)
		{
			Result = successFailureWithMessage;
		}
	}
}
