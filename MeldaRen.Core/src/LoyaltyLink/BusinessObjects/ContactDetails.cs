/*
 * Abstract serializable base that holds contact and address fields as protected strings, each
 * starting empty. It also gives derived types one email check to run before they store an email
 * address.
 */
using System;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.LoyaltyLink.BusinessObjects
{
    [Serializable]
    public abstract class ContactDetails
    {     
        #region Protected Methods
        /// <summary>
        /// Email may return empty string, or throw exception if not valid
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        protected string VerifyEmail(string email)
        {
            // A null or empty email is returned unchanged, so a blank email is accepted. Any other
            // value must pass Email.IsValid, or an ArgumentException is thrown with the rejected
            // text in its message.
            if (string.IsNullOrEmpty(email) || MeldaRen.Core.Utilities.Email.IsValid(email))
                return email;

            throw new ArgumentException("Email address failed validation. Please ensure it is correct. Value entered: " + email);
        }
        #endregion

        #region Protected Members
        
        /// <summary>
        /// Each field starts as string.Empty rather than null, so derived types read empty text,
        /// not null, from fields that were never set.
        /// </summary>
        protected string _country = string.Empty;
        protected string _email = string.Empty;        
        protected string _fax = string.Empty;
        protected string _locality = string.Empty;
        protected string _postCode = string.Empty;
        protected string _property = string.Empty;
        protected string _region = string.Empty;
        protected string _street = string.Empty;
        protected string _telephone = string.Empty;
        protected string _telephoneTAPI = string.Empty;
        protected string _town = string.Empty;

        #endregion
    }
}
