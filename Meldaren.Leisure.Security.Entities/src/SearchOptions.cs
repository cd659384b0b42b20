/*
 * Plain options object with no DataContract attributes. The sort fields are short values that
 * default to 0, while the nullable search field, status filter and site group id can be left
 * unset.
 */
namespace Meldaren.Leisure.Security.Entities
{
    public class SearchOptions
    {
        public short SortOrder { get; set; }

        public short SortBy { get; set; }

        public string SearchText { get; set; }

        public short? SearchField { get; set; }

        public bool? StatusFilter { get; set; }

        public string RoleFilter { get; set; }

        public string RoleGroupFilter { get; set; }

        public string SiteGroupFilter { get; set; }

        public int? SearchSiteGroupId { get; set; }

        public string SearchRole { get; set; }
    }
}
