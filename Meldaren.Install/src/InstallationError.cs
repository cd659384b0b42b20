/*
 * Wraps one error message reported by a script installation run.
 */
namespace Meldaren.Install
{
    public class InstallationError
    {
        public string Message { get; set; }

        public InstallationError(string message)
        {
            Message = message;
        }
    }
}
