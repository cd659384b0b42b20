namespace Meldaren.Install
{
    using System;

    /// <summary>
    /// Logging contract for install steps: errors come with their exception, messages carry text
    /// only.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Occurs when [log error].
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="message">The message.</param>
        void LogError(Exception ex, string message);

        /// <summary>
        /// Occurs when [log message].
        /// </summary>
        /// <param name="message">The message.</param>
        void LogMessage(string message);
    }
}
