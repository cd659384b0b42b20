using MeldaRen.Core.Constants.MemberLink;
using System.Linq;

using MeldaRen.Core.Interfaces;
using System.Runtime.Serialization;	//// used by contracts.
using MeldaRen.Core.Transport;	// used for data transfer objects.

namespace MeldaRen.Core.Transport.MemberLink
{
    /// <summary>
    /// One restriction on a member link, together with whether it is allowed.
    /// </summary>
    public class MemberLinkRestrictionDetails
    {
        public MemberLinkRestrictionType RestrictionType { get; set; }
        public bool Allowed { get; set; }

        // set the data state on a transport datacontract (passed from/to external systems) in order
        // to control whether links should be added / updated / deleted
        public DataState DataState { get; set; }

        public override string ToString()
        {
            // Formats as "[RestrictionType] : Allowed". For example, a restriction that is allowed
            // reads "[X] : True".
            return string.Format("[{0}] : {1}", RestrictionType, Allowed);
        }
    }
}
