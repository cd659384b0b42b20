/*
 * Maps an identifier from an outside application, named by OriginatingApp, to an array of entry
 * point ids.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class AccessControlExternalDataEntryPoint
    {
        public int Id { get; set; }
        public string OriginatingApp { get; set; }
        public string ExternalId { get; set; }
        public string[] EntryPointIds { get; set; }
    }
}
