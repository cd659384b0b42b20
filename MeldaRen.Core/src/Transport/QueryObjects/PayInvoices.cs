/*
 * Carries a request to pay one or more sales invoices for a member at a payment site, optionally
 * split across several PaymentAmount entries and with loyalty redemption.
 * ValidateRequestParameters runs one chain of exclusive identity checks and then separate
 * split-payment checks. Because of this, several failures can occur in one call, and the message
 * left is from the last one that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;
using MeldaRen.Core.HelperClasses.Enums;
using System.ComponentModel;

namespace MeldaRen.Core.Transport.QueryObjects
{
    /// <summary>
    /// One part of a split payment: an amount with its own payment method, reference and location.
    /// </summary>
    public class PaymentAmount
    {
        public decimal Amount { get; set; }
        public string PaymentMethod { get; set; }
        public string PaymentReference { get; set; }
        public int LocationInd { get; set; }
    }

    public sealed class PayInvoicesRequest : BaseRequestObject
    {
        public bool AllowNonMember { get; set; } = false;
        public List<int> SalesInvoiceIDs { get; set; }
        public int MemberID { get; set; }
        public String PaymentSiteID { get; set; }
        public String Reference { get; set; }
        public List<PaymentAmount> PaymentAmounts { get; set; }
        /// <summary>
        /// DefaultValue does not itself set the property; it starts at default(AccountTypeEnum)
        /// unless it is assigned.
        /// </summary>
        [DefaultValue(AccountTypeEnum.Standard)]
        public AccountTypeEnum AccountType { get; set; }
        public RedeemLoyaltyPoints RedeemLoyalty { get; set; }

        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            bool valid = true;
            // Only the first failing case of this if/else chain sets a message. For example,
            // MemberID -5 gives IdentifierNotFound; -999 skips that branch and gives
            // NonMembersNotAllowed even with AllowNonMember true; and 0 fails only when
            // AllowNonMember is false.
            if ((null == SalesInvoiceIDs) || (0 == SalesInvoiceIDs.Count))
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.NullEmptyValues, "SaleInvoiceIDs");
                valid = false;
            }
            else if (MemberID < 0 && MemberID != -999)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.IdentifierNotFound, "MemberID");
                valid = false;
            }
            else if ((MemberID == 0) && (!AllowNonMember) || (MemberID == -999))
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.NonMembersNotAllowed, "MemberID");
                valid = false;
            }
            else if (String.IsNullOrEmpty(PaymentSiteID))
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.IdentifierNotFound, "PaymentSiteID");
                valid = false;
            }
            // These checks run even after an earlier failure and overwrite its message. With both
            // a non-Standard AccountType and a blank PaymentMethod, the PaymentMethodID message is
            // the one returned.
            if (PaymentAmounts != null && PaymentAmounts.Count > 0)
            {
                if (AccountType != AccountTypeEnum.Standard)
                {
                    errorMessage = new ErrorMessage(Errors.CustomErrorMessages.AccountTypeNotSupportedForSplitPayments, AccountType.ToString());
                    valid = false;
                }

                if (PaymentAmounts.Any(e => string.IsNullOrEmpty(e.PaymentMethod)))
                {
                    errorMessage = new ErrorMessage(Errors.CustomErrorMessages.NullEmptyValues, "PaymentMethodID");
                    valid = false;
                }
            }

            return valid;
        }
    }
}
