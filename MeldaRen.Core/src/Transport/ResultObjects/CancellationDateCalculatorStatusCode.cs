/*
 * NotSet is -1, so the default value 0 reads as OK, not NotSet.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public enum CancellationDateCalculatorStatusCode
    {
        NotSet = -1,
        OK = 0,
        Failed = 1,        
        DurationTypeMismatched = 2
    }
}
