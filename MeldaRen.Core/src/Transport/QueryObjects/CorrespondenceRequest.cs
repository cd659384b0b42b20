/*
 * Data contract for querying correspondence by member ids and correspondence types, within a date
 * range applied to the field chosen by FieldToSearch.
 */
using System;
using System.Runtime.Serialization;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport.QueryObjects
{
    /// <summary>
    /// Data container (contract) that holds the parameters of correspondence query.
    /// </summary>
    [DataContract]
    public class CorrespondenceRequest
    {
        #region Inner Types

        /// <summary>
        /// Chooses whether the StartDate/EndDate range is matched against the raised date or the
        /// last action date.
        /// </summary>
        public enum DateFieldToSearch
        {
            RaisedDate = 0,
            LastActionDate = 1,
        }

        #endregion

        #region Public Properties

        [DataMember]
        public int[] MemberIDs { get; set; }

        [DataMember]
        public CorrespondenceType[] CorrespondenceTypes { get; set; }

        [DataMember]
        public DateFieldToSearch FieldToSearch { get; set; }

        /// <summary>
        /// Both bounds are nullable, so a caller may give either, both or neither.
        /// </summary>
        [DataMember]
        public DateTime? StartDate { get; set; }

        [DataMember]
        public DateTime? EndDate { get; set; }

        #endregion
    }
}
