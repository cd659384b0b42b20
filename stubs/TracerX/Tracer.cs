// Stand-in for the TracerX logging library, which no package registry here serves.
// Only what DatabaseManager calls: Tracer.Log with Error, Info, Verbose and VerboseFormat,
// written to System.Diagnostics.Trace (so a trace listener in the config decides where it goes).
using System;
using System.Diagnostics;

namespace TracerX
{
    public class Tracer
    {
        public static readonly Tracer Log = new Tracer();

        public void Error(string message, Exception ex)
        {
            Trace.TraceError("{0} {1}", message, ex);
        }

        public void Info(string message)
        {
            Trace.TraceInformation(message);
        }

        public void Verbose(string message)
        {
            Trace.WriteLine(message, "Verbose");
        }

        public void VerboseFormat(string format, params object[] args)
        {
            Verbose(string.Format(format, args));
        }
    }
}
