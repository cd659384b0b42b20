/*
 * Adds a device id and a name to everything EntryPointDetails carries.
 */
namespace MeldaRen.Core.Transport
{
    public class BarrierDetails : EntryPointDetails
    {
        public string DeviceId { get; set; }
        public string Name { get; set; }
    }
}
