namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Filter, page and sort order for a search of payment terminals; the procedure decides what the
    /// SortBy and SortOrder codes mean.
    /// </summary>
    public class VerifoneDeviceSearchWithPaging
    {
        public string SiteId { get; set; }
        public string SiteDescription { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public int SortBy { get; set; }
        public int SortOrder { get; set; }
    }
}
