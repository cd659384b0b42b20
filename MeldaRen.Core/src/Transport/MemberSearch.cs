/*
 * Defines member search output and input: MemberSearch wraps a list of MemberSearchItem rows, and
 * MemberSearchOptions carries the criteria with blank defaults.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Class that represents the search criteria for core members.
    /// </summary>
    public class MemberSearch
    {
        public List<MemberSearchItem> Results { get; set; }

        /// <summary>
        /// Results starts as an empty list, so a search with no hits yields zero items rather than
        /// null.
        /// </summary>
        public MemberSearch()
        {
            Results = new List<MemberSearchItem>();
        }
    }

    /// <summary>
    /// Represents a search result
    /// </summary>
    public class MemberSearchItem
    {
        public string ID { get; set; }
        public string CardID { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string DOB { get; set; }
        public string HomeTel { get; set; }
    }

    public class MemberSearchOptions
    {
        public int MemberID { get; set; }
        public string CardID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int SearchType { get; set; }

        /// <summary>
        /// The defaults leave every criterion blank: MemberID -1, empty strings for card and names,
        /// and SearchType 0.
        /// </summary>
        public MemberSearchOptions()
        {
            this.MemberID = -1;
            this.CardID = string.Empty;
            this.FirstName = string.Empty;
            this.LastName = string.Empty;
            this.SearchType = 0;
        }
    }
}
