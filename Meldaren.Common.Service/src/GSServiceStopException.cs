/*
 * Signals that the worker loop must end; caught and counted as a worker error.
 */
using System;

namespace Meldaren.Common.Service
{
    public class GSServiceStopException : Exception
    {
        public GSServiceStopException(string message) : base(message) { }
    }
}
