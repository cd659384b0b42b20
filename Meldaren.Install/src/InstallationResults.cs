/*
 * Outcome of a script install: a return code plus the errors gathered, with the list starting
 * empty.
 */
using System.Collections.Generic;

namespace Meldaren.Install
{
    public class InstallationResults
    {
        public List<InstallationError> Errors { get; set; }
        public InstallationReturnCode Result { get; set; }

        public InstallationResults()
        {
            Errors = new List<InstallationError>();
        }
    }
}
