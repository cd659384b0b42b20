/*
 * Carries the filters for a class availability query for one activity, member and price level. It
 * has two parameter sets: a date range with excluded days and a time span, and a current time with
 * midnight offset, forward booking period and an excluded-day list.
 */
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class ClassAvailabilityRequest
  {
    public string ActivityId { get; set; }
    public int MemberId { get; set; }
    public string PriceLevelId { get; set; }
    // LEGACY PARAMETERS - MEMBER APP AVAILABILITY
    public DateTime? StartDateTime { get; set; }
    public DateTime? EndDateTime { get; set; }
    public string ExcludedDays { get; set; }
    public int TimeSpan { get; set; }
    public bool IncludeMemberBooked { get; set; }
    public bool WebBookableOnly { get; set; }
    // NEW PARAMETERS
    public DateTime? CurrentDateTime { get; set; }
    public decimal? MidnightOffset { get; set; }
    public bool ShowBeyondForwardBookingPeriod { get; set; }
    public double? ForwardBookingPeriod { get; set; }
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<int> ExcludedDaysList { get; set; } = new List<int>();
    public bool UseLegacyOutputFormat { get; set; }
    public bool DisplayAllCourseSessions { get; set; } = true; 
  }
}
