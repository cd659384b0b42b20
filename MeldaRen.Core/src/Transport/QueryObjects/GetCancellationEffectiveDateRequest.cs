/*
 * Asks for candidate cancellation effective dates for one subscription from a request date. It
 * gives a count, a notice period and whether dates before the earliest end date are allowed; its
 * validation accepts any values.
 */
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class GetCancellationEffectiveDateRequest : BaseRequestObject
  {
    public int MemberId { get; set; }
    public int SubscriptionRef { get; set; }
    public DateTime CancellationRequestDate { get; set; }
    public int NumberOfCancellationDates { get; set; }
    public bool AllowDatesBeforeEarliestEndDate { get; set; }
    public NoticePeriod CancellationNoticePeriod { get; set; }

    public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
    {
      errorMessage = null;
      return true;
    }  
  }
}
