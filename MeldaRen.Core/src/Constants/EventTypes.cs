namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// Event log type ids written by the access-control web service. A refused entry is the same
    /// event that the Pelnorex handler writes as EventLogEvents.InvalidEntry.
    /// </summary>
    public enum EventTypes
    {
        PointAccessDenied = (int)Transport.EntryPoint.EventLogEvents.InvalidEntry
    }
}
