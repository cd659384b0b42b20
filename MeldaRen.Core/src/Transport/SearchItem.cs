/*
 * One search hit: an id, a description in two languages and an integer Rank that nothing here
 * sorts or interprets.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Transport
{
    public class SearchItem
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDescription { get; set; }
        public int Rank { get; set; }
    }
}
