/*
 * Adds no data; its empty constructor builds it with only the base response members.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class UndoCancelSubResponse : BaseResponseObject
    {
        public UndoCancelSubResponse()
        {
        }
    }
}
