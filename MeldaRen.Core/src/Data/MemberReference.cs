/*
 * Reads and stores member reference numbers per EFT system through stored procedures. Each method
 * sets its parameters on the base class's shared list and then executes one procedure. The private
 * helpers fix the name, type and size of the member id and reference number parameters, so every
 * method that uses them sends them the same way.
 */
using System;
using System.Data;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    class MemberReference : BaseDataObject
    {
        public MemberReference(DatabasePrefix databasePrefixName)
            : base(databasePrefixName)
        {
        }

        /// <summary>
        /// Returns the raw scalar object, which callers must cast and check themselves.
        /// </summary>
        public object GetMemberReference(int memberId, int eftSystemId)
        {
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@EFTSystemID", SqlDbType.Int, eftSystemId);

            object outRef = ExecuteScalar("GCUSP_GetMemberReference");

            return outRef;
        }

        public object GetMemberReferenceFromMemberReference(int memberId)
        {
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);

            return ExecuteScalar("GCUSP_GetMemberReferenceFromMemberReference");
        }
        public object GetMemberReferenceFromMemberReference(int memberId, int eftSystemId)
        {
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@EFTSystemId", SqlDbType.Int, eftSystemId);            
            return ExecuteScalar("GCUSP_GetMemberReferenceFromMemberReference");
        }
        private void SetReferenceNumberInputParameter(string number)
        {
            SetInputParameter("@ReferenceNumber", SqlDbType.NVarChar, 100, number);
        }
        /// <summary>
        /// Returns the procedure's ReturnValue cast to int rather than an inserted id; outputValue
        /// is not read afterwards.
        /// </summary>
        public int AddMemberReference(int memberId, string memberReference, int EFTSystemId)
        {
            SetMemberIdInputParameter(memberId);
            SetReferenceNumberInputParameter(memberReference);
            SetInputParameter("@EFTSystemId", SqlDbType.Int, EFTSystemId);
            
            int outputValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_InsertMemberReference", ref outputValue);
            return (int)result;
        }

        /// <summary>
        /// Unlike AddMemberReference, this returns the value written to outputValue by
        /// ExecuteStoredProc and ignores the ReturnValue.
        /// </summary>
        public int InsertMemberReferenceInBankAccounts(string referenceNo, int eftSystemInd)
        {
            SetReferenceNumberInputParameter(referenceNo);
            SetInputParameter("@EftSystemInd", SqlDbType.Int, eftSystemInd);
            int outputValue = -1;
            ExecuteStoredProc("GCUSP_InsertMemberReferenceInBankAccounts", ref outputValue);
            return outputValue;
        }

        public string GetUniqueReferenceNumber(int memberId, string siteID, int maxLength, int EFTSystemId)
        {
            string referenceNumber = string.Empty;
            SetMemberIdInputParameter(memberId);
            SetReferenceNumberOutputParameter();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, siteID);
            SetInputParameter("@MaxLength", SqlDbType.Int, maxLength);
            SetInputParameter("@EFTSystemId", SqlDbType.Int, EFTSystemId);

            ExecuteScalar("GCUSP_GetUniqueReferenceNumber");
            // SqlParameters[1] is the @ReferenceNumber output because it is the second parameter
            // added, after @MemberId. Reordering the setter calls above would make this read the
            // wrong parameter.
            if (SqlParameters[1].Value != DBNull.Value)
                referenceNumber = Convert.ToString(SqlParameters[1].Value);

            // A null or empty result becomes "0", so callers always get a non-empty string.
            referenceNumber = string.IsNullOrEmpty(referenceNumber) ? "0" : referenceNumber;

            return referenceNumber;
        }

        private void SetReferenceNumberOutputParameter()
        {
            SetOutputParameter("@ReferenceNumber", SqlDbType.NVarChar, 100);
        }

        private void SetMemberIdInputParameter(int memberId)
        {
            SetInputParameter("@MemberId", SqlDbType.Int, memberId);
        }
    }
}
