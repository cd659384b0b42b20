using System.Linq;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    /// <summary>
    /// Complexity rules a member's strong (secure) password must meet before it is hashed and
    /// stored: at least MIN_LENGTH characters with an upper-case letter, a lower-case letter and a
    /// digit.
    /// </summary>
    public static class SecurePassword
    {
        public const int MIN_LENGTH = 8;

        /// <summary>
        /// True when the password meets every rule. Otherwise false, with errorMessage naming the
        /// first rule broken; on success errorMessage is empty.
        /// </summary>
        public static bool MeetsComplexityRequirements(string password, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (password == null || password.Length < MIN_LENGTH)
                errorMessage = "The password must be at least " + MIN_LENGTH + " characters long";
            else if (!password.Any(char.IsUpper))
                errorMessage = "The password must contain at least one upper case letter";
            else if (!password.Any(char.IsLower))
                errorMessage = "The password must contain at least one lower case letter";
            else if (!password.Any(char.IsDigit))
                errorMessage = "The password must contain at least one digit";

            return errorMessage.Length == 0;
        }
    }
}
