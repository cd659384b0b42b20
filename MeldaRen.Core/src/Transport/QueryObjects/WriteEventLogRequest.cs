/*
 * Data contract for writing one or more events to a member's event log at a site. Each Event holds
 * a detail text, an event id and a field's before and after values. Validation requires a positive
 * MemberID, a SiteID and at least one event, checked in that order and returning at the first
 * failure.
 */
using System;
using System.Runtime.Serialization;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;

namespace MeldaRen.Core.Transport.QueryObjects
{
    [DataContract]
    public class Event
    {
        [DataMember]
        public string Detail { get; set; }
        [DataMember]
        public Int16 EventID { get; set; }
        [DataMember]
        public string FieldName { get; set; }
        [DataMember]
        public string FieldFrom { get; set; }
        [DataMember]
        public string FieldTo { get; set; }

    }

    [DataContract]
    public class WriteEventLogRequest : BaseRequestObject
    {
        /// <summary>
        /// Nullable, so a request may omit the event time; validation does not check it.
        /// </summary>
        [DataMember]
        public DateTime? EventDateTime { get; set; }
        [DataMember]
        public int MemberID { get; set; }
        [DataMember]
        public string SiteID { get; set; }
        [DataMember]
        public string UserID { get; set; }
        [DataMember]
        public Event[] Events { get; set; }
        /// <summary>
        /// Has no DataMember attribute, so DataContract serialization leaves PCID out of the
        /// message.
        /// </summary>
        public Int16 PCID { get; set; }

        /// <summary>
        /// Validates the parameters
        /// </summary>
        /// <param name="errorMessage">error message</param>
        /// <returns>true if validations are successful, false otherwise</returns>
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {

            // Zero and negative ids fail with ValidationFieldRequired. UserID, EventDateTime and
            // the contents of each Event are not checked.
            if (MemberID <= 0)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.ValidationFieldRequired, "MemberID");
                return false;
            }

            if (String.IsNullOrEmpty(SiteID))
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.ValidationFieldRequired, "SiteID");
                return false;
            }

            if (null == Events || Events.Length < 1)
            {
                errorMessage = new ErrorMessage(Errors.CustomErrorMessages.ValidationFieldRequired, "Events");
                return false;
            }

            errorMessage = null;
            return true;
        }
    }
}
