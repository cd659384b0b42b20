using MeldaRen.Core.Constants.MemberLink;
using System.Linq;

using MeldaRen.Core.Interfaces;
using System.Runtime.Serialization;	//// used by contracts.
using MeldaRen.Core.Transport;	// used for data transfer objects.

namespace MeldaRen.Core.Transport.MemberLink
{
    // reference link details (can be passed into procedures, allowing adding / updating links to existing members)
    public class MemberLinkDetails
    {
        public string LinkID { get; set; }
        public LinkType LinkType { get; set; }
        public LinkStatus LinkStatus { get; set; }
        public bool IsOriginator { get; set; }

        // set the data state on a transport datacontract (passed from/to external systems) in order
        // to control whether links should be added / updated / deleted
        public DataState DataState { get; set; }

    }
}
