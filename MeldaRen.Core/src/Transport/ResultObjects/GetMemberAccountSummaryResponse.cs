/*
 * Returns the account summaries of a member, one AccountSummary per account.
 */
using System.Collections.Generic;
using MeldaRen.Core.Transport.ResultObjects.Base;



namespace MeldaRen.Core.Transport.ResultObjects
{
    public sealed class GetMemberAccountSummaryResponse : BaseResponseObject
    {
        public List<AccountSummary> Accounts { get; set; }
    }
}
