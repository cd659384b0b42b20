
/*
 * Names a member and a relation type for a relation list lookup.
 */
namespace MeldaRen.Core.Transport.QueryObjects
{
    public class GetMemberRelationListByTypeRequest
    {
        public int MemberId { get; set; }
        public RelationTypes RelationType { get; set; }
    }
}
