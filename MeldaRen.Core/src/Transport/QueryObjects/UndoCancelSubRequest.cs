/*
 * Names the member and subscription whose cancellation is undone; its validation sets a null
 * message and returns true for any values.
 */
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class UndoCancelSubRequest : BaseRequestObject
  {
    public int MemberId { get; set; }
    public int SubscriptionRef { get; set; }

    public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
    {
      errorMessage = null;
      return true;
    }
  }
}
