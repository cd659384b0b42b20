/*
 * Carries the outcome of recording an attendance.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class RecordAttendanceResponse
    {
        public RecordAttendanceResponse()
        {
            // Creating an outcome object here keeps SuccessFailureWithMessage non-null unless a
            // caller passes or assigns null.
            this.SuccessFailureWithMessage = new SuccessFailureWithMessage();
        }

        public RecordAttendanceResponse(SuccessFailureWithMessage successFailureWithMessage)
        {
            this.SuccessFailureWithMessage = successFailureWithMessage;
        }

        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }
    }
}
