/*
 * Carries two counts: total members and how many are not encrypted.
 */
namespace MeldaRen.Core.Data
{
    public class EncryptionStats
    {
        public int TotalMembers { get; set; }
        public int NonEncryptedMembers { get; set; }
    }
}
