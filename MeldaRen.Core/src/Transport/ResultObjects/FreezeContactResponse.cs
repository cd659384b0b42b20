/*
 * Adds the new freeze's reference to the shared base response.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class FreezeContactResponse : BaseResponseObject
    {
        public string FreezeReference { get; set; }
    }
}
