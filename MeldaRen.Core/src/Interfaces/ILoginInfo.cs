/*
 * Carries a login result together with the attempt count, member id, link id and a parental
 * consent flag.
 */
namespace MeldaRen.Core.Interfaces
{
    public interface ILoginInfo
    {
        MeldaRen.Core.Constants.LoginResult Result { get; set; }
        int LoginAttempts { get; set; }
        int MemberID { get; set; }
        string LinkId { get; set; }
        bool IsParentalConsentRequired { get; set; }
    }

}
