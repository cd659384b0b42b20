using MeldaRen.Core.Business;
using System.Xml.Serialization;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Pairs a member's details with picture data so both travel in one object.
    /// </summary>
    public class MemberDetailsWithPicture
    {
        public MemberDetails Details { get; set; }
        public string PictureData { get; set; }
    }

    public class MemberBalances
    {
        public int LoyaltyPoints { get; set; }
    }

    public class CorporateMemberDetails
    {
        public int ID { get; set; }
        public string WorkCompany { get; set; }
        public int CorporatePrimaryContactInd { get; set; }
        public int CorporateID { get; set; }
    }

    public class StatusGroupInfo
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// Holds a plain password alongside a secure hash and salt, so callers must decide which form
    /// they read and write.
    /// </summary>
    public class MemberSecurityDetails
    {
        public int MemberId { get; set; }
        public string Pin { get; set; }
        public string Password { get; set; }
        public string SecurePassword { get; set; }
        public string SecureSalt { get; set; }
    }

    /// <summary>
    /// Counts from a bulk credential update; RecordsUpdated can be lower than TotalRecords when
    /// some rows are left unchanged.
    /// </summary>
    public class CredentialsUpdated
    {
        public long TotalRecords { get; set; }
        public long RecordsUpdated { get; set; }
    }
}
