/*
 * Describes moving a member's booking from one course and date-time to another. It includes the
 * paying member, the original booking ids, the acting user and PC, and an unpaid-sales
 * infringement override.
 */
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class CourseTransferRequest
  {
    public int PayingMemberId { get; set; }
    public string PayingMemberSiteId { get; set; }
    public int MemberId { get; set; }
    public string FromCourseId { get; set; }
    public DateTime FromDateTime { get; set; }
    public string OriginalBookingIds { get; set; }
    public string ToCourseId { get; set; }
    public DateTime ToDateTime { get; set; }
    public string UserId { get; set; }
    public short PcIdForLogging { get; set; }
    public bool IgnoreUnpaidSalesInfringement { get; set; }
  }
}
