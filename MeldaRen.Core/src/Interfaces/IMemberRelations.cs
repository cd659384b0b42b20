/*
 * Declares a single lookup of a member's relations filtered by relation type.
 */
using System.Collections.Generic;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
namespace MeldaRen.Core.Interfaces
{
    public interface IMemberRelations
    {
        List<MemberRelation> MemberRelations(int memberId, RelationTypes relationType);
    }
}
