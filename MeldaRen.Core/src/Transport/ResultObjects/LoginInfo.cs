#region Using declarations

using MeldaRen.Core.Constants;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Utilities;

using System;

#endregion Using declarations

namespace MeldaRen.Core.Transport.ResultObjects
{
    /// <summary>
    /// Class used to encapsulate result of member login
    /// </summary>
    public class LoginInfo : ILoginInfo, ITokenInfo
    {
        private Token tokenDetails = null;

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public LoginResult Result { get; set; }

        /// <summary>
        /// Gets or sets the login attempts.
        /// </summary>
        /// <value>
        /// The login attempts.
        /// </value>
        public int LoginAttempts { get; set; }

        /// <summary>
        /// Gets or sets the member identifier.
        /// </summary>
        /// <value>
        /// The member identifier.
        /// </value>
        public int MemberID { get; set; }

        /// <summary>
        /// Gets the token value.
        /// </summary>
        /// <value>
        /// The token value.
        /// </value>
        public string TokenValue
        {
            get
            {
                // The setter discards its value, so this always returns the value held by the
                // wrapped Token, never one assigned from outside.
                return tokenDetails.Value;
            }
            set
            {
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is token valid.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is token valid; otherwise, <c>false</c>.
        /// </value>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsTokenValid
        {
            get
            {
                bool isValid = true;
                // Only Failure and Expired count as invalid here; any other status is treated as
                // valid.
                Token.TokenResultStatus tokenStatus = tokenDetails.Status;

                if (tokenStatus == Token.TokenResultStatus.Failure || tokenStatus == Token.TokenResultStatus.Expired)
                {
                    isValid = false;
                }

                // TokenValue reads straight from tokenDetails.Value, so this comparison always
                // matches; validity rests on the status check above.
                if (!TokenValue.Equals(tokenDetails.Value))
                {
                    isValid = false;
                }

                return isValid;
            }
        }

        /// <summary>
        /// Gets or sets the link identifier.
        /// </summary>
        /// <value>
        /// The link identifier.
        /// </value>
        public string LinkId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is parental consent required.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is parental consent required; otherwise, <c>false</c>.
        /// </value>
        public bool IsParentalConsentRequired { get; set; }

        /// <summary>
        /// Create login result object
        /// </summary>
        public LoginInfo()
        {
            // Defaults describe a failed sign-in until the caller sets the real outcome; -1 marks
            // that no member was matched.
            Result = LoginResult.GeneralFailure;
            LoginAttempts = 0;
            MemberID = -1;
            // Every instance owns a Token from construction, so the token members can dereference
            // tokenDetails without a null check.
            tokenDetails = new Token();
        }

        /// <summary>
        /// Readables the login result based on the LoginResult enum value passed.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public static string GetReadableLoginResult(LoginResult result)
        {
            string output = string.Empty;

            switch (result)
            {
                case LoginResult.MultipleMatch:
                    output = "Login information matches more than one member";
                    break;

                case LoginResult.MemberMissing:
                    output = "Member not found";
                    break;

                case LoginResult.AccountAutoLocked:
                    output = "Account locked by excessive failed logins";
                    break;

                case LoginResult.AccountManuallyLocked:
                    output = "Account manually locked";
                    break;

                case LoginResult.Success:
                    output = "Success";
                    break;

                case LoginResult.NotMatched:
                    output = "Password/PIN is invalid";
                    break;

                case LoginResult.GeneralFailure:
                    output = "General failure";
                    break;

                case LoginResult.PinError:
                    output = "PIN must be numeric and 4 digits long";
                    break;

                // Call-centre failures report the same text as a general failure, so callers
                // cannot tell them apart by message.
                case LoginResult.CallCenterLoginFailure:
                    output = "General failure";
                    break;

                // Results with no case here yield an empty string rather than null.
                default:
                    output = string.Empty;
                    break;
            }

            return output;
        }

        /// <summary>
        /// Creates the token.
        /// </summary>
        /// <returns>The token that is created using member details</returns>
        public bool CreateToken(Buisness.Member memberDetails, int validityMins)
        {
            // The creation time is fixed to minute precision in day-first order, so a token made
            // at 14:05:59 records "14:05" and its validity window counts from the start of that
            // minute.
            bool isSuccess = tokenDetails.Create(DateTime.Now.ToString("dd/MM/yyyy HH:mm"), validityMins.ToString(), memberDetails.MemberId.ToString(), memberDetails.LastName);
            return isSuccess;
        }

        /// <summary>
        /// Creates the token.
        /// </summary>
        /// <param name="memberLastName">Last name of the member.</param>
        /// <param name="memberId">The member id.</param>
        /// <param name="validityMins">The validity mins.</param>
        /// <returns>
        /// The token that is created using member details
        /// </returns>
        public bool CreateToken(string memberLastName, int memberId, int validityMins)
        {
            // Same format and argument order as the member overload, so tokens from either
            // overload are built the same way.
            bool isSuccess = tokenDetails.Create(DateTime.Now.ToString("dd/MM/yyyy HH:mm"), validityMins.ToString(), memberId.ToString(), memberLastName);
            return isSuccess;
        }

        /// <summary>
        /// Parses the token.
        /// </summary>
        /// <returns></returns>
        public bool ParseToken()
        {
            // Parse is attempted only while the status is neither Failure nor Expired; otherwise
            // false is returned without touching the token.
            if (!IsTokenValid)
                return false;
            bool isSuccess = tokenDetails.Parse();
            return isSuccess;
        }
    }
}
