/*
 * Data contract for assigning a subscription type to a member from a start date at a site, with
 * optional end, renewal-stop, fixed-price, collection and payment settings. Validate checks the
 * required fields in a fixed order and returns at the first failure, so the caller gets one error
 * message at a time. ToString gives a one-line text of the key fields.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Transport.QueryObjects
{
    [DataContract]
    public class AssignSubTypeToMemberRequest
    {
        [DataMember]
        public int MemberId { get; set; }
        [DataMember]
        public string SubTypeId { get; set; }
        [DataMember]
        public DateTime StartDate { get; set; }
        [DataMember]
        public string SiteId { get; set; }
        [DataMember]
        public DateTime? EarliestEndDate { get; set; }
        [DataMember]
        public DateTime? RenewalStopDate { get; set; }
        [DataMember]
        public FixedPriceSubscriptionInfo FixedPriceDetails { get; set; }
        [DataMember]
        public bool? UseEFTDateModule { get; set; }
        [DataMember]
        public DateTime? CollectionRunDate { get; set; }
        [DataMember]
        public bool? PrimaryPays { get; set; }
        [DataMember]
        public string PaymentMethodId { get; set; }

        /// <summary>
        /// Has no DataMember attribute, so DataContract serialization leaves it out.
        /// </summary>
        public string PromotionCode { get; set; }

        /// <summary>
        /// Validates this instance for creation of subscription member
        /// </summary>
        /// <param name="errorMessage">If validation fails gets failure message</param>
        /// <returns>true if parameters are valid</returns>
        public bool Validate(out ErrorMessage errorMessage)
        {
            // Zero and negative ids fail here. Each failing check sets the message and returns
            // false at once, so later checks are not reached.
            if (MemberId <= 0)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.CustomErrorMessage, "Provide valid Member Id detail");
                return false;
            }

            if (String.IsNullOrEmpty(SubTypeId))
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.CustomErrorMessage, "Provide Subscription Id detail");
                return false;
            }

            if (String.IsNullOrEmpty(SiteId))
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.CustomErrorMessage, "Provide Site Id detail");
                return false;
            }

            // StartDate is not nullable, so an unset value arrives as DateTime.MinValue and fails
            // the <= comparison; any later date passes.
            if (StartDate == null || StartDate <= DateTime.MinValue)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.CustomErrorMessage, "Provide valid Subscription StartDate detail");
                return false;
            }

            // Parsing with a fixed en-US culture makes the string read as January 1, 1753 whatever
            // the server culture. For example, 31 December 1752 compares below it and fails, while
            // a null EarliestEndDate skips the check entirely.
            if (EarliestEndDate.HasValue && (DateTime.Compare(EarliestEndDate.Value, DateTime.Parse("01/01/1753", new CultureInfo("en-US", false)))) < 0)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.CustomErrorMessage, "Earliest End Date cannot be less that SQL min date i.e; 01/01/1753");
                return false;
            }

            // Only checked when supplied: a null or empty PaymentMethodId passes, otherwise
            // PaymentMethodDetails.CheckPaymentMethod must accept it.
            if (!string.IsNullOrEmpty(PaymentMethodId))
            {
                PaymentMethodDetails details = new PaymentMethodDetails();
                if (!details.CheckPaymentMethod(PaymentMethodId))
                {
                    // Uses InvalidInput with a field label rather than the free-text
                    // CustomErrorMessage used by the earlier checks.
                    errorMessage = new ErrorMessage(Errors.CustomErrorMessages.InvalidInput, "PaymentMethod");
                    return false;
                }
            }

            //return true
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// To String Override
        /// </summary>
        /// <returns>To string of the object</returns>
        public override string ToString()
        {
            // Absent nullable dates print as the word null. FixedPriceDetails and the payment and
            // collection fields are not included.
            return string.Format("MemberId {0}:SubTypeId {1}:StartDate {2}:SiteId {3}:EarliestEndDate {4}:RenewalStopDate {5}",
                    MemberId.ToString(), SubTypeId, StartDate.ToString(), SiteId, (!EarliestEndDate.HasValue) ? "null" : EarliestEndDate.Value.ToString(),
                    (RenewalStopDate.HasValue) ? RenewalStopDate.Value.ToString() : "null");
        }
    }
}
