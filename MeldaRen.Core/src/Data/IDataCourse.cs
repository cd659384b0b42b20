/*
 * Declares a course detail lookup that returns an untyped DataSet for a course request.
 */
using MeldaRen.Core.Transport.QueryObjects;
using System.Data;

namespace MeldaRen.Core.Data
{
    public interface IDataCourse 
    {            
        DataSet GetDetailsWithCourseId(GetCourseRequest courseRequest);
    }
}
