/*
 * Business-layer wrappers that each create a Data.PaymentMethodDetails and turn its answer for a
 * payment method ID into an enum, a yes/no check or a list.
 */
using System.Collections.Generic;
using MeldaRen.Core.Constants;
using MeldaRen.Core.MemberReference;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Constants.Subscriptions;
using CollectionInterfaceInd = MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd;

namespace MeldaRen.Core.Buisness
{
    public class PaymentMethodDetails
    {

        public EFTSystemInd GetEFTSystemInd(string paymentMethodId)
        {

            var clsPayments = new Data.PaymentMethodDetails();
            var objResult = clsPayments.GetEFTSystemInd(paymentMethodId);
            // The raw result is cast directly to EFTSystemInd, and a number that matches no
            // defined member still casts without error.
            return (EFTSystemInd)objResult;
        }

        public CollectionInterfaceInd GetCollectionInterfaceInd(string paymentMethodId)
        {
            var clsPayments = new Data.PaymentMethodDetails();
            var objResult = clsPayments.GetCollectionInterfaceInd(paymentMethodId);
            // Parsed through its text form, so the stored value may be either a member name or its
            // number; text that matches neither makes Enum.Parse throw.
            return (CollectionInterfaceInd)System.Enum.Parse(typeof(CollectionInterfaceInd),objResult.ToString());
        }

        public bool CheckPaymentMethod(string paymentMethodId)
        {

            var clsPayments = new Data.PaymentMethodDetails();
            var objResult = clsPayments.ValidatePaymentMethodsIds(new string[] { paymentMethodId });
            // Returns false when validating the single ID yields any row, and true when the data
            // layer returns null or an empty table.
            if (objResult != null && objResult.Rows.Count > 0)
                return false;
            return true;
        }


        public List<Transport.PaymentMethod> GetPaymentMethodsWithDetails()
        {
            var clsPayments = new Data.PaymentMethodDetails();
            return clsPayments.GetPaymentMethodsWithDetails();
        }
    }
}
