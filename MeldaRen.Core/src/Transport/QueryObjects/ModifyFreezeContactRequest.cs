/*
 * Carries a change to an existing freeze action of a member: the new freeze dates beside the
 * original end date, an undo switch, price level, payer and location indicator. It also holds
 * notes and the acting user, site and PC.
 */
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.QueryObjects.Base;
using System;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class ModifyFreezeContactRequest : BaseRequestObject
    {
        public int MemberId { get; set; }
        public int MemberActionId { get; set; }
        public string UserId { get; set; }
        public string SiteId { get; set; }
        public int PcId { get; set; }
        public int LocationInd { get; set; }
        public bool IsUndoFreeze { get; set; }
        public string PriceLevelId { get; set; }
        public int PaidBy { get; set; }
        public DateTime? FreezeStartDate { get; set; }
        public DateTime? OriginalFreezeEndDate { get; set; }
        public DateTime? FreezeEndDate { get; set; }
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Sets a null message and returns true for any values.
        /// </summary>
        public override bool ValidateRequestParameters(out ErrorMessage errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
