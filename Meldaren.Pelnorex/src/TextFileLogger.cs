/*
 * Logs to one text file, appending each entry as a line. Error entries are prefixed "Error: " and
 * diagnostics "Diagnostics: ", while plain messages carry no prefix.
 */
using System;
using System.IO;

namespace Meldaren.Pelnorex
{
    public class TextFileLogger : ILogger
    {
        private PelnorexErrorLevels _errorLevel;

        private string _path;

        public TextFileLogger(string path)
        {
            _path = path;
        }

        public void SetErrorLevel(PelnorexErrorLevels errorLevel)
        {
            _errorLevel = errorLevel;
        }

        public void LogDiagnostics(string message)
        {
            // Each call opens the file in append mode, creating it if absent, and closes it when
            // the using block ends, so no handle is held between calls.
            using (var sw = new StreamWriter(_path, true))
            {
                sw.WriteLine("Diagnostics: " + message);
            }
        }

        public void LogError(string message)
        {
            using (var sw = new StreamWriter(_path, true))
            {
                sw.WriteLine("Error: " + message);
            }
        }

        public void LogError(Exception ex, string message)
        {
            using (var sw = new StreamWriter(_path, true))
            {
                // The message and the exception text are joined by CRLF, so one entry can span
                // many lines.
                sw.WriteLine("Error: " + message + "\r\n" + ex.ToString());
            }
        }

        public void LogMessage(string message)
        {
            using (var sw = new StreamWriter(_path, true))
            {
                sw.WriteLine(message);
            }
        }
    }
}
