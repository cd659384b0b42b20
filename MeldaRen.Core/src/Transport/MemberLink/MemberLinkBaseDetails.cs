using MeldaRen.Core.Constants.MemberLink;
using System.Linq;

using MeldaRen.Core.Interfaces;
using System.Runtime.Serialization;	//// used by contracts.
using MeldaRen.Core.Transport;	// used for data transfer objects.

namespace MeldaRen.Core.Transport.MemberLink
{
    /// <summary>
    /// Base details shared by the member link contracts.
    /// </summary>
    public class MemberLinkBaseDetails
    {
        public string ID { get; set; }

        // member status of links upon creation.
        // will default to 'Active' on insert of new member status (see data layer).
        // on update, it is your responsibility to set this field - it will update all links for a member.
        public MemberLinkStatus MemberStatus { get; set; }

        // set the data state on a transport datacontract (passed from/to external systems) in order
        // to control whether links should be added / updated / deleted
        public DataState DataState { get; set; }
    }
}
