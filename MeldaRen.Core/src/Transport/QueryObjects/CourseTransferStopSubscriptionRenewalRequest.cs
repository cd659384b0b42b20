/*
 * Names a member's subscription, an optional renewal stop date and an optional payment method for
 * a course transfer.
 */
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public class CourseTransferStopSubscriptionRenewalRequest
  {
    public int MemberId { get; set; }

    public int SubcriptionRef { get; set; }

    public DateTime? RenewalStopDate { get; set; }

    public string PaymentMethodId { get; set; } = null;
  }
}
