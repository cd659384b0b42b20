/*
 * Carries a request to add a sub-account holder to a main account holder's billing account. The
 * sub holder is given by member id, account type and an optional credit limit, together with a
 * site and an action.
 */
using System;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;
using MeldaRen.Core.HelperClasses.Enums;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class AddSubHolderBillingAccountRequest : BaseRequestObject
    {
        public SubAccountHolderDetails SubAccountHolderBillingDetails { get; set; }
        public string siteId { get; set; }
        public SubAccountHolderAction Action { get; set; }
        public int MainAccountHolderId { get; set; }
        /// <summary>
        /// Always returns true with a null message, so this method rejects no combination of
        /// values.
        /// </summary>
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }

    public class SubAccountHolderDetails
    {
        public int MemberId { get; set; }
        public AccountTypeEnum AccountType { get; set; }
        /// <summary>
        /// Nullable, so a request may leave the credit limit unset.
        /// </summary>
        public decimal? CreditLimit { get; set; }
    }
}
