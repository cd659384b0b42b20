namespace MeldaRen.Core.MemberReference
{
    using System;
    using MeldaRen.Core.Buisness;
    using MeldaRen.Core.Transport;
    using MeldaRen.Core.Constants.Members;
    using MeldaRen.Core.Data;
    using MeldaRen.Core.Data.BaseObjects;

    /// <summary>
    /// Pass-through to the Members data layer. Every method creates its own data object and this
    /// class holds no state between calls.
    /// </summary>
    public class MemberReference : IMemberReference
    {
        #region Method - GetMemberReference

        /// <summary>
        /// Method used to get a member reference by member id
        /// </summary>
        /// <param name="memberId">
        /// member id
        /// </param>
        /// <param name="eftSystemId">
        /// eft system id
        /// </param>
        /// <returns>
        /// returns the matching member reference
        /// </returns>
        public string GetMemberReference(int memberId, EFTSystemInd eftSystemId)
        {
            // Convert.ToInt16 takes the enum's underlying value and throws OverflowException if
            // that value falls outside the short range.
            return this.GetMemberReference(memberId, Convert.ToInt16(eftSystemId));
        }

        /// <summary>
        /// Method used to get a member reference by member id
        /// </summary>
        /// <param name="memberId">
        /// member id
        /// </param>
        /// <param name="eftSystemId">
        /// eft system id
        /// </param>
        /// <returns>
        /// returns the matching member reference
        /// </returns>
        public string GetMemberReference(int memberId, short eftSystemId)
        {
            // A new data object is created per call, always against the Members database prefix.
            MeldaRen.Core.Data.MemberReference MemberReferenceData = new MeldaRen.Core.Data.MemberReference(BaseDataObject.DatabasePrefix.Members);

            Object MemberReference = MemberReferenceData.GetMemberReference(memberId, eftSystemId);

            // Convert.ToString turns both null and DBNull into an empty string, so no match
            // returns "" rather than null.
            return Convert.ToString(MemberReference);
        }

        #endregion

        #region Method - GetMemberReferenceFromMemberReference

        /// <summary>
        /// Method to retrieve a member reference by unique member id
        /// </summary>
        /// <param name="memberId">
        /// unique id which is provided
        /// once a member reference has been saved for a member
        /// </param>
        /// <returns>
        /// returns the matching member reference
        /// </returns>
        public string GetMemberReferenceFromMemberReference(int memberId)
        {
            MeldaRen.Core.Data.MemberReference MemberReferenceData = new MeldaRen.Core.Data.MemberReference(BaseDataObject.DatabasePrefix.Members);

            Object MemberReference = MemberReferenceData.GetMemberReferenceFromMemberReference(memberId);

            // As above, a missing reference comes back as an empty string.
            return Convert.ToString(MemberReference);
        }

        /// <summary>
        /// Method to retrieve a member reference by unique member id
        /// </summary>
        /// <param name="memberId">
        /// unique id which is provided
        /// once a member reference has been saved for a member
        /// </param>
        /// <param name="eftSystemId">
        /// eft system id
        /// </param>
        /// <returns>
        /// returns the matching member reference
        /// </returns>
        public string GetMemberReferenceFromMemberReference(int memberId, int eftSystemId)
        {
            MeldaRen.Core.Data.MemberReference MemberReferenceData = new MeldaRen.Core.Data.MemberReference(BaseDataObject.DatabasePrefix.Members);

            Object MemberReference = MemberReferenceData.GetMemberReferenceFromMemberReference(memberId, eftSystemId);

            // As above, a missing reference comes back as an empty string.
            return Convert.ToString(MemberReference);
        }

        #endregion

        #region Method - AddMemberReference

        /// <summary>
        ///Method used to add member reference for a member
        /// </summary>
        /// <param name="memberId">
        /// member id
        /// </param>
        /// <param name="memberReference">
        /// member reference
        /// </param>
        /// <param name="eftSystemId">
        /// eft system id
        /// </param>
        /// <returns>
        /// returns an integer representing records affected
        /// </returns>
        public Int32 AddMemberReference(int memberId, string memberReference, int eftSystemId)
        {
            MeldaRen.Core.Data.MemberReference MemberReferenceData = new MeldaRen.Core.Data.MemberReference(BaseDataObject.DatabasePrefix.Members);

            // The records-affected count from the data layer is returned unchanged.
            return MemberReferenceData.AddMemberReference(memberId, memberReference, eftSystemId);
        }

        #endregion

        #region Method - GetUniqueReferenceNumber

        /// <summary>
        /// Method used to get a unique reference for a member
        /// </summary>
        /// <param name="memberId">
        /// member id
        /// </param>
        /// <param name="siteID">
        /// site id
        /// </param>
        /// <param name="maxLength">
        /// maximum length of unique reference
        /// </param>
        /// <param name="eftSystemId">
        /// eft system id
        /// </param>
        /// <returns>
        /// returns the padded unique reference
        /// </returns>
        public string GetUniqueReferenceNumber(int memberId, string siteID, int maxLength, int eftSystemId)
        {
            MeldaRen.Core.Data.MemberReference MemberReferenceData = new MeldaRen.Core.Data.MemberReference(BaseDataObject.DatabasePrefix.Members);

            return MemberReferenceData.GetUniqueReferenceNumber(memberId, siteID, maxLength, eftSystemId);
        }

        /// <summary>
        /// Method used to get a unique reference for a member
        /// </summary>
        /// <param name="memberId">
        /// member id
        /// </param>
        /// <param name="siteID">
        /// site id
        /// </param>
        /// <param name="maxLength">
        /// maximum length of unique reference
        /// </param>
        /// <returns>
        /// returns the padded unique reference
        /// </returns>
        public string GetUniqueReferenceNumber(int memberId, string siteID, int maxLength)
        {
            MeldaRen.Core.Data.MemberReference MemberReferenceData = new MeldaRen.Core.Data.MemberReference(BaseDataObject.DatabasePrefix.Members);

            // Fixes the EFT system to SmartDebitDD. Calling this is the same as calling the
            // four-argument overload with that value.
            return MemberReferenceData.GetUniqueReferenceNumber(memberId, siteID, maxLength, Convert.ToInt32(EFTSystemInd.SmartDebitDD));
        }

        #endregion

        #region Method - InsertMemberReferenceInBankAccounts

        /// <summary>
        /// Method used to insert a member reference in bank accounts
        /// </summary>
        /// <param name="referenceNo">
        /// reference no
        /// </param>
        /// <param name="eftSystemInd">
        /// eft system ind
        /// </param>
        /// <returns>
        /// returns an integer representing records affected
        /// </returns>
        public int InsertMemberReferenceInBankAccounts(string referenceNo, EFTSystemInd eftSystemInd)
        {
            MeldaRen.Core.Data.MemberReference MemberReferenceData = new MeldaRen.Core.Data.MemberReference(BaseDataObject.DatabasePrefix.Members);

            // Convert.ToInt32 passes the enum's underlying value to the data layer.
            return MemberReferenceData.InsertMemberReferenceInBankAccounts(referenceNo, Convert.ToInt32(eftSystemInd));
        }

        #endregion
    }
}
