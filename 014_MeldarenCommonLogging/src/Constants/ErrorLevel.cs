namespace Meldaren.Common.Logging.Constants
{
    /// <summary>
    /// Stored as a byte; Error is 0, Warning 1, Info 2.
    /// </summary>
    public enum ErrorLevel : byte { Error, Warning, Info };
}
