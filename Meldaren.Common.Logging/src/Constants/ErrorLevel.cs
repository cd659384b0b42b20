namespace Meldaren.Common.Logging.Constants
{
    /// <summary>
    /// Stored as a byte; Error is 0, Warning 1, Info 2, DEBUG 3 (the service base's trace of its threads).
    /// </summary>
    public enum ErrorLevel : byte { Error, Warning, Info, DEBUG };
}
