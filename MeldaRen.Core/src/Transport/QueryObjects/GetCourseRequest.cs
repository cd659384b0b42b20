/*
 * Filters a course lookup by course ids, activity groups, site and an optional date range, with
 * web-bookable and space-calculation switches.
 */
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class GetCourseRequest
  {
    public string[] CourseIds { get; set; }
    public bool WebBookableOnly { get; set; }
    public bool CalculateSpaces { get; set; }
    public string[] ActivityGroupIds { get; set; }
    public string SiteId { get; set; }
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
  }
}
