/*
 * Adds a job config id to the shared base response for membership changes.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ChangeMembershipUpdateResponse : BaseResponseObject
    {
        public int BpmJobConfigId { get; set; }
    }
}
