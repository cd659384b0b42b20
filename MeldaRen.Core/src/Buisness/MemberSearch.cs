using System.Collections.Generic;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness {
    /// <summary>
    /// The MemberSearch Class, A Generic List of MemberSearches.
    /// </summary>
    public class MemberSearch : List<Transport.MemberSearch> {

        /// <summary>
        /// Gets/Search a list of members
        /// </summary>
        /// <param name="memberSearchOptions"> member search options</param>
        /// <returns> MemberSearch List</returns> 
        public List<Transport.MemberSearch> GetMembersDataList(MemberSearchOptions memberSearchOptions) {
            // Always queries through a new data-layer instance. This list's own contents are
            // neither used nor filled.
            var memberSearchData = new Data.MemberSearch();
            return memberSearchData.GetMembersDataList(memberSearchOptions);
        }
    }
}
