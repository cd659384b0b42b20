/*
 * Carries a card id, the validators to apply to it, and an optional list of site ids for a member
 * search.
 */
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.QueryObjects
{
    public class CallMemberSearchByValidatedCardIdRequest
    {
        public string CardId { get; set; }
        public List<SearchValidator> Validators { get; set; }
        public List<String> SiteIds { get; set; } = null;
    }
}
