/*
 * Pairs an application name with its version string.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ApplicationVersion
    {
        public string Name { get; set; }
        public string Version { get; set; }
    }
}
