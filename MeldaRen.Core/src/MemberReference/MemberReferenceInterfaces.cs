using System;

namespace MeldaRen.Core.MemberReference
{
    public interface IMemberReference
    {
        /// <summary>
        /// maxLength limits the length of the generated reference. This overload also takes the EFT
        /// system as a plain int.
        /// </summary>
        string GetUniqueReferenceNumber(int memberId, string siteID, int maxLength, int eftSystem);
        string GetUniqueReferenceNumber(int memberId, string siteID, int maxLength);

        /// <summary>
        /// The EFT system is passed as an int, so EFTSystemInd values must be cast.
        /// </summary>
        int AddMemberReference(int memberId, string memberReference, int eftSystemId);

        string GetMemberReferenceFromMemberReference(int memberId, int eftSystemId);        
    }

    /// <summary>
    /// Names of the query string keys. Renaming a member changes the key text.
    /// </summary>
    public enum QueryStringParameters
    {
        App,
        MemberID,
        SiteID,
        EFTSystemInd,
        Action
    }

    /// <summary>
    /// DirectDebit has no explicit value, so it is 1. The SmartDebit values are fixed at 21 and 22.
    /// Stored numbers depend on these values, so existing members must not be renumbered.
    /// </summary>
    public enum EFTSystemInd
    {
        None = 0,
        DirectDebit,
        SmartDebitDD = 21,
        SmartDebitUPG = 22
    }

    /// <summary>
    /// Backed by a byte. Values are implicit from 0 to 6, so inserting a member shifts every value
    /// after it.
    /// </summary>
    public enum AuddisAction : byte
    {
        None = 0,

        /// <summary>
        /// Run Auddis code
        /// </summary>
        AuddisRunRequired,

        /// <summary>
        /// DDI Request - set this to the EFTStatus that comes from EFTLookup lookup need to add the DDItrackingCode ( if required ) to the LLUpgradeReq field on EFT]
        /// </summary>
        PendingBankDdiAcceptance,

        /// <summary>
        /// only applies to the old style Auddis processing
        /// </summary>
        DeleteAccount,

        /// <summary>
        /// DDI seen as Approved - create new Auddis record ready for sending off to Auddis
        /// </summary>
        ReadyToSend,
                
        /// <summary>
        /// DDI seen as cancelled by customer with bank
        /// </summary>
        Cancelled,
        
        /// <summary>
        /// DDI seen as otherwise not approved
        /// </summary>
        Rejected
    }
}
