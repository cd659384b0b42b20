/*
 * Section kinds of a screen profile: standard, links and corporate links.
 */
namespace MeldaRen.Core.Constants
{
    public enum ScreenProfileSectionTypes
    {
        Standard = 0,
        Links = 1,
        CorporateLinks = 2
    }
}
