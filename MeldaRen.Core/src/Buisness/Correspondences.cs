using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;

namespace MeldaRen.Core.Buisness {
    /// <summary>
    /// The Correspondences Class, A Generic List of Correspondences.
    /// </summary>
    public class Correspondences : List<Correspondence> {

        /// <summary>
        /// May be null. Lookups then fall back to a new data-layer instance.
        /// </summary>
        private ICorrespondencesData CorrespondencesData;

        /// <summary>
        /// Constructor for Correspondences Class
        ///	Default Constructor
        /// </summary>
        /// <param name="correspondencesData">Correspondencs Data object containing the detail attributes to create the item with</param>
        public Correspondences(ICorrespondencesData correspondencesData) {
            this.CorrespondencesData = correspondencesData;
        }

        /// <summary>
        /// Returns the member's correspondence data
        /// </summary>
        /// <param name="memberId">Member Id</param>
        /// <returns>Correspondences object containing list of correspondences and data.</returns> 
        public Correspondences GetMemberCorrespondences(int memberId) {
            // The result is a new list sharing the same data layer. This instance's own contents
            // are not changed.
            var currentObject = new Correspondences(this.CorrespondencesData);
            var correspondencesData = this.CorrespondencesData ?? new Data.Correspondences();
            foreach (var correspondenceDetails in correspondencesData.GetMemberCorrespondence(memberId)) {
                currentObject.Add(new Correspondence(correspondenceDetails));
            }
            return currentObject;
        }

        /// <summary>
        /// Gets the Count of Correspondences for Member basedon Type.
        /// </summary>
        /// <param name="type">Correspondence Type.</param> 
        /// <returns>Count of Correspondence for Member for the given type</returns>
        [Obsolete("Do not use this method. Use GetActiveCount passing in a date to look for active correspondence instead. TWalker 2016-06-03")]
        public int GetCount(CorrespondenceType type) {
            var count = 0;
            // Only these four types are counted. Any other type, None included, gives 0.
            switch (type) {
                case CorrespondenceType.Issue:
                case CorrespondenceType.Documentation:
                case CorrespondenceType.Reminder:
                case CorrespondenceType.System:
                    count = this.Count((corr) => corr.Type == type);
                    break;
                default:
                    count = 0;
                    break;
            }
            return count;
        }

        /// <summary>
        /// Gets the count of correspondence for the member that is still active based upon one of their correct types and against a relevant date range
        /// </summary>
        /// <param name="type">Type of correspondence to check</param>
        /// <param name="dateFrom">Start of data range. When correspondence was still active.</param>
        /// <param name="dateTo">End of data range. When correspondence was still active.</param>
        /// <returns>Count of matching rows</returns>
        internal int GetActiveCount(CorrespondenceType type, DateTime dateFrom, DateTime dateTo) {
            var count = 0;
            switch (type) {
                case CorrespondenceType.Issue:
                case CorrespondenceType.Documentation:
                case CorrespondenceType.Reminder:
                case CorrespondenceType.System:
                    // Both date bounds are inclusive and compared on dates only. Records whose
                    // terminate date is not after their activate date are excluded, so unset
                    // default dates never count. Example: a record active from Jan 5 to Jan 10
                    // counts for a range of Jan 10 to Jan 20.
                    count = this.Count((corr) => corr.Type == type && corr.TerminateDate > corr.ActivateDate && corr.ActivateDate.Date <= dateTo.Date && corr.TerminateDate.Date >= dateFrom.Date);
                    break;
                default:
                    count = 0;
                    break;
            }
            return count;
        }
    }
}
