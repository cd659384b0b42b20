namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// The change an event log entry records.
    /// </summary>
    public enum EventLogAction
    {
        Create = 1,
        Update = 2,
        Delete = 3
    }
}
