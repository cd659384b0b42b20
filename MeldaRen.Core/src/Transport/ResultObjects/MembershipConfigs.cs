/*
 * Holds a membership's contract term and cancellation notice, each as a unit count plus a unit
 * type, all as plain ints.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class MembershipConfigs
    {
        public int ContractTermsType { get; set; }
        public int ContractTermUnits { get; set; }
        public int ContractTermsUnitType { get; set; }
        public int CancellationUnits { get; set; }
        public int CancellationUnitType { get; set; }
    }
}
