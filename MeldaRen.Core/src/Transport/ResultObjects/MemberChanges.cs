using System;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [Serializable]
    public class MemberChanges
    {
        #region Public Members

        /// <summary>
        /// Public fields rather than properties, so serializers read them directly.
        /// </summary>
        public Member[] Members;

        /// <summary>
        /// list of member Ids
        /// </summary>
        public int[] MemberIdsInError;

        /// <summary>
        /// The counters start at 0 and the result starts null until a fetch fills them.
        /// </summary>
        public int RowsReturned = 0;

        public int totalPendingRows = 0;

        public int runId = 0;

        //Property to determine if all the rows in the schema are already fetched
        public bool furtherRowsPending = false;

        public SuccessFailureWithMessage Result = null;
        #endregion
    }
}
