/*
 * Defines the account details sent when adding or topping up a member billing account. Both detail
 * classes take member id, payment method and account type from an abstract base.
 * AddBillingAccountRequest wraps MemberAccountDetails with an AccountAction and a site id.
 */
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses.Enums;
using MeldaRen.Core.Transport.QueryObjects.Base;
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
  public abstract class MemberAccountDetailBase
  {
    public int MemberId { get; set; }

    public string PaymentMethodId { get; set; }

    public AccountTypeEnum AccountType { get; set; }
  }

  public sealed class MemberAccountDetails : MemberAccountDetailBase
  {
    public decimal? CreditLimitAmount { get; set; }
  }

  public sealed class TopUpMemberAccountDetail : MemberAccountDetailBase
  {
    public decimal TopUpAmount { get; set; }

    public string Reference { get; set; }

    /// <summary>
    /// Nullable, so it stays null unless a caller sets it; the DefaultValue attribute is metadata
    /// only and assigns nothing.
    /// </summary>
    [System.ComponentModel.DefaultValue(-1)]
    public bool? AllocateAllOutstandingInvoices { get; set; }
  }

  public sealed class AddBillingAccountRequest : BaseRequestObject
  {
    #region Properties

    public MemberAccountDetails AccountDetails { get; set; }

    public AccountAction Action { get; set; }

    public string SiteId { get; set; }

    #endregion

    #region Public Methods

    /// <summary>
    /// Accepts any values: sets errorMessage to null and returns true without reading a property.
    /// </summary>
    public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
    {
      errorMessage = null;
      return true;
    }

    #endregion
  }
}
