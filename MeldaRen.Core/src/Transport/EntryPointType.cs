/*
 * Unknown is -1, so the default value 0 is MembersProduct, not Unknown.
 */
namespace MeldaRen.Core.Transport
{
    public enum EntryPointType
    {
        Unknown = -1,
        MembersProduct = 0,
        LockerMan = 1,
        Bookings = 2,
        MRMCallPlus = 3,
        MRMConnect = 4,
        MRMKiosk = 5
    }
}
