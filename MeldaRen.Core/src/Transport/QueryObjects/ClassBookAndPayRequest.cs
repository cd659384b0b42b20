/*
 * Carries the filters for a class booking-and-payment lookup: member, site, activity group,
 * booking sheet, description, date range, price level, optional activity, advance booking period,
 * and anonymous or party-booking switches.
 */
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class ClassBookAndPayRequest
  {
    public int Memberid { get; set; }
    public bool IsInfringed { get; set; } = false;
    public string SiteID { get; set; }
    public string ActivityTypeGroup { get; set; }
    public string BookingSheetId { get; set; }
    public string ActivityDescription { get; set; }
    public DateTime? DateTime { get; set; }
    public string PriceLevelId { get; set; }
    public string ActivityId { get; set; } = null;
    public int AdvancedBookingPeriod { get; set; }
    public bool IsAnonymousMode { get; set; } = false;
    public DateTime? EndDateTime { get; set; }
    public bool ReturnPartyBookings { get; set; }
  }
}
