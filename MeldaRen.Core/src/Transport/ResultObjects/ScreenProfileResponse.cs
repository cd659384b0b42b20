/*
 * Adds an ordered list of screen profiles to the shared base response.
 */
using MeldaRen.Core.Transport.ResultObjects.Base;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ScreenProfileResponse : BaseResponseObject
    {
        public List<ScreenProfileOrdered> ScreenProfiles { get; set; }
    }
}
