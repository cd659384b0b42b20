/*
 * Gives an activity's maximum and current number of bookees.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ActivityWaitingList
    {
        public string ActivityId { get; set; }
        public int MaxBookees { get; set; }
        public int TotalBookees { get; set; }
    }
}
