/*
 * Asks for freeze start dates for a subscription from a request date, with a count and a notice
 * period in days; its validation accepts any values.
 */
using System;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class GetFreezeDatesRequest : BaseRequestObject
  {
    public int SubscriptionRef { get; set; }
    public DateTime FreezeRequestDate { get; set; }
    public int NumberOfFreezeDates { get; set; }
    public int FreezeNoticeInDays { get; set; }

    public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
    {
      errorMessage = null;
      return true;
    }
  }
}
