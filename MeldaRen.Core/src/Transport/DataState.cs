/*
 * Empty is 0, so a default-initialized value of this type reads as Empty.
 */
namespace MeldaRen.Core.Transport
{
    public enum DataState
    {
        Empty = 0,
        Loaded = 1,
        Deleted = 2
    }       
}
