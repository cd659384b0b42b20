/*
 * Adds no members, so it returns only what the shared base response holds.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ModifyFreezeContactResponse : BaseResponseObject
    {

    }
}
