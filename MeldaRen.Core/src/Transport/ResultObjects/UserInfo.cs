/*
 * Describes a system user: identity, email, card, user group, site group and job title, with lock
 * and password reset flags, password renewal period, screen orientation and preferred language.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class UserInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string CardId { get; set; }
        public string UserGroupID { get; set; }
        public string UserGroupDesc { get; set; }
        public bool PasswordResetInd { get; set; }
        public bool UserLockedInd { get; set; }
        public int ScreenOrientation { get; set; }
        public int PasswordRenewalPeriod { get; set; }
        public int PreferredLanguage { get; set; }
        public string SiteGroupID { get; set; }
        public string JobTitle { get; set; }
    }
}
