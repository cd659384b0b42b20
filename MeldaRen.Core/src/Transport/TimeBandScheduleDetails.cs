/*
 * A time band schedule's id, description and DataState, with no logic.
 */
namespace MeldaRen.Core.Transport
{
    public class TimeBandScheduleDetails
    {
        public string Description { get; set; }
        public string TimeBandScheduleId { get; set; }
        public DataState DataState { get; set; }
    }
}
