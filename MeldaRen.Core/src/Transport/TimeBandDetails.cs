/*
 * A time band's id, description, entry-restriction flag and DataState, held as plain settable
 * properties.
 */
namespace MeldaRen.Core.Transport
{
    public class TimeBandDetails
    {
        public string Description { get; set; }
        public string TimeBandId { get; set; }
        public bool RestrictEntryInd { get; set; }
        public DataState DataState { get; set; }
    }
}
