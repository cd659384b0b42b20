/*
 * Asks for freeze end dates for a subscription from the request and freeze start dates, a count, a
 * minimum period, and optional MaximumFreezePeriod and GreaterFrom values; its validation accepts
 * any values.
 */
using System;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class GetFreezeEndDatesRequest : BaseRequestObject
  {
    public int SubscriptionRef { get; set; }
    public DateTime FreezeRequestDate { get; set; }
    public int NumberOfFreezeDates { get; set; }
    public int MinimumFreezePeriod { get; set; }
    public int? MaximumFreezePeriod { get; set; }
    public DateTime FreezeStartDate { get; set; }
    public DateTime? GreaterFrom { get; set; }

    public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
    {
      errorMessage = null;
      return true;
    }
  }
}
