/*
 * Plain data holder for one tag and its tag group, each with descriptions and comments in two
 * languages; it has no behaviour, its strings default to null and TagSortCode defaults to 0.
 */
namespace MeldaRen.Core.Buisness
{
    public class Tag
    {
        public Tag()
        {
        }

        public string TagGroupId { get; set; }

        public string TagGroupDescription { get; set; }

        public string TagGroupSecondLanguageDescription { get; set; }

        public string TagGroupComments { get; set; }

        public string TagGroupSecondLanguageComments { get; set; }

        public string TagId { get; set; }

        public string TagDescription { get; set; }

        public string TagSecondLanguageDescription { get; set; }

        public string TagComments { get; set; }

        public string TagSecondLanguageComments { get; set; }

        public int TagSortCode { get; set; }
    }
}
