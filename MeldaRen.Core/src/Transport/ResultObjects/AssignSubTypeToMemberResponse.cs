/*
 * Reports the result of assigning a subscription type to a member: the subscription and invoice
 * created, the amount payable, the end date, auto-renew and a success or failure message.
 */
using System;
using System.Runtime.Serialization;



namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Under DataContract serialization only members marked DataMember are written, so
    /// PromotionCode is not carried.
    /// </summary>
    [DataContract] 
    public class AssignSubTypeToMemberResponse
    {
        public AssignSubTypeToMemberResponse()
        {
            // Both ids start at -1, so -1 marks an id that was never assigned.
            SalesInvoiceId = -1;
            SubscriptionRef = -1;
        }

        [DataMember]
        public int SubscriptionRef { get; set; }

        [DataMember]
        public SuccessFailureWithMessage Message { get; set; }

        [DataMember]
        public decimal AmountPayable { get; set; }

        [DataMember]
        public int SalesInvoiceId { get; set; }

        [DataMember]
        public DateTime EndDate { get; set; }

        [DataMember]
        public bool AutoRenew { get; set; }

        #region gracepay

        public String PromotionCode { get; set; }

        #endregion

        public override string ToString()
        {
            // A null Message concatenates as an empty string, so a response with no message and
            // invoice 12 prints "AssignSubTypeToMemberResponse :  12".
            return "AssignSubTypeToMemberResponse : " + Message + " " + SalesInvoiceId;
        }
    }
}
