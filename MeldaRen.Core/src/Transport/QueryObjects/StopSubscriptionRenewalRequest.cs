/*
 * Data contract for stopping renewal of one member's subscription from a given date, optionally
 * holding to the earliest end date. Validate checks the member id, subscription ref and stop date
 * in order and returns at the first failure. ToString lists all four fields.
 */
using System;
using System.Runtime.Serialization;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Transport.QueryObjects
{
    [DataContract]
    public class StopSubscriptionRenewalRequest
    {
        [DataMember]
        public int MemberId { get; set; }
        [DataMember]
        public int SubcriptionRef { get; set; }
        [DataMember]
        public DateTime RenewalStopDate { get; set; }
        /// <summary>
        /// Validate does not check this flag; both true and false are accepted.
        /// </summary>
        [DataMember]
        public bool AdhereToEarliestEndDate { get; set; }

        /// <summary>
        /// Validates this instance to stop subscription renewal
        /// </summary>
        /// <param name="errorMessage">If validation fails gets failure message</param>
        /// <returns>true if parameters are valid</returns>
        public bool Validate(out ErrorMessage errorMessage)
        {
            // Zero and negative member ids fail with a free-text message; the same rule applies to
            // SubcriptionRef below.
            if (MemberId <= 0)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.CustomErrorMessage, "Provide valid Member Id detail");
                return false;
            }

            if (SubcriptionRef <= 0)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.CustomErrorMessage, "Provide vaild Subscription Ref detail");
                return false;
            }

            // RenewalStopDate is not nullable, so an unset value is DateTime.MinValue and fails
            // here. No 1753 lower bound is applied, unlike EarliestEndDate in
            // AssignSubTypeToMemberRequest.
            if (RenewalStopDate == null || RenewalStopDate <= DateTime.MinValue)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.CustomErrorMessage, "Provide valid Subscription RenewalStopDate detail");
                return false;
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
            return string.Format("MemberId {0}:SubcriptionRef {1}:RenewalStopDate {2}:AdhereToEarliestEndDate {3}",
                    MemberId.ToString(), SubcriptionRef, RenewalStopDate.ToString(), AdhereToEarliestEndDate.ToString());
        }
    }
}
