/*
 * Carries a subscription freeze for one member: the subscription or a list of them, the freeze
 * start and end dates, and the status and price level to apply while frozen. It also holds the
 * association type, notes, workflow name and description, and the acting user, site and PC.
 */
using System;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class FreezeContactRequest : BaseRequestObject
  {
    public int MemberId { get; set; }
    public int SubscriptionRef { get; set; }
    public string SubscriptionRefList { get; set; }
    public DateTime FreezeStartDate { get; set; }
    public DateTime FreezeEndDate { get; set; }
    public string StatusOnFreeze { get; set; }
    public string PriceLevelOnFreeze { get; set; }
    public AssociationType AssociationType { get; set; }
    public string AdditionalInfo { get; set; }
    public string UserId { get; set; }
    public string SiteId { get; set; }
    public int PcId { get; set; }
    public string WorkflowName { get; set; }
    public string WorkflowDescription { get; set; }

    /// <summary>
    /// Returns true with a null message for any values.
    /// </summary>
    public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
    {
      errorMessage = null;
      return true;
    }
  }
}
