/*
 * Records one action on a member: its type and chosen option, description, raising site and target
 * site, raised and action dates, user, association type and extra info.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class MemberAction
    {
        public int ActionID { get; set; }

        public int MemberId { get; set; }

        public ActionType ActionType { get; set; }

        public string ActionTypeSelection { get; set; }

        public string Description { get; set; }

        public string RaisedSiteID { get; set; }

        public string SiteID { get; set; }

        public DateTime ActionDate { get; set; }

        public DateTime RaisedDate { get; set; }

        public string UserID { get; set; }

        public AssociationType AssociationType { get; set; }

        public string AdditionalInfo { get; set; }
    }
}
