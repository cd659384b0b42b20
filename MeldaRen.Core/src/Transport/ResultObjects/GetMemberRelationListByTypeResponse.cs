/*
 * Returns a member's related members together with a success or failure message.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class GetMemberRelationListByTypeResponse
    {
        public List<MemberRelation> MemberRelations { get; set; }
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }
    }
}
