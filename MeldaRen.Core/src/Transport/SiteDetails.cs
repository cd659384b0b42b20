namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// A site with its descriptions and VIP code.
    /// </summary>
    public class SiteDetails
    {
        public string Description { get; set; }
        public string SiteId { get; set; }
        public string VIPCode { get; set; }
        public string SecondLanguageDescription { get; set; }
        public DataState DataState { get; set; }
    }
}
