/*
 * Holds an installation's outcome: a return code plus the InstallationError entries gathered
 * through AddErrors and read back with GetErrors.
 */
using System.Collections.Generic;

namespace Meldaren.Common.Installer
{
    public class InstallationError
    {
        public string Message { get; set; }

        public InstallationError(string message)
        {
            Message = message;
        }
    }

    public class InstallationResults
    {
        private List<InstallationError> Errors { get; set; }
        public InstallationReturnCode InstallationResult { get; set; }
        public InstallationResults()
        {
            Errors = new List<InstallationError>();
        }

        public void AddErrors(InstallationError error)
        {
            Errors.Add(error);
        }

        public void AddErrors(List<InstallationError> errorList)
        {
            // Replaces the whole list instead of appending, so errors added earlier are dropped.
            Errors = errorList;
        }

        public IList<InstallationError> GetErrors()
        {
            // Returns the internal list itself, so changes made through it show up here.
            return Errors;
        }
    }
}
