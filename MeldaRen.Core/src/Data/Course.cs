/*
 * Fetches course details for a set of course IDs as a raw DataSet through one stored procedure.
 */
using System.Data;
using System.Linq;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.QueryObjects;

namespace MeldaRen.Core.Data
{
    internal class Course : BaseDataObject, IDataCourse
    {
        internal Course() : base() {}
        
        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through an
        /// IDataCourse reference.
        /// </summary>
        DataSet IDataCourse.GetDetailsWithCourseId(GetCourseRequest courseRequest)
        {
            this.ResetParameters();
            // The IDs are sent as one comma-joined string, sized at 4000 characters. For example,
            // IDs 12 and 57 become "12,57".
            this.SetInputParameter("@CourseIds", SqlDbType.NVarChar, 4000, string.Join(",", courseRequest.CourseIds));
            this.SetInputParameter("@WebBookableOnly", SqlDbType.Bit, courseRequest.WebBookableOnly);
            this.SetInputParameter("@CalculateSpaces", SqlDbType.Bit, courseRequest.CalculateSpaces);
            var ds = ExecuteDataSet("GCUSP_GetCourseDetailsWithCourseId");
            return ds;
    }   
        
    }
}
