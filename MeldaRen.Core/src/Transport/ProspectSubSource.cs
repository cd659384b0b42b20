/*
 * Holds a prospect subsource with descriptions, an active flag, and its parent source's id and
 * description carried alongside.
 */
namespace MeldaRen.Core.Transport
{
    public class ProspectSubSource
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDescription { get; set; }
        public string SourceId { get; set; }
        public bool IsActive { get; set; }
        public string SourceDescription { get; set; }
    }
}
