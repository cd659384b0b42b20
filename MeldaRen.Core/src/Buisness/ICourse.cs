/*
 * Declares one call returning courses with their sessions for a course request, fully qualifying
 * the transport result Course type.
 */
using System.Collections.Generic;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Buisness
{
    public interface ICourse
    {
       List<MeldaRen.Core.Transport.ResultObjects.Course> GetCourseDetailsWithSessions(GetCourseRequest request); 
    }
}
