/*
 * Wraps user-login data access for the UI and service layers. Login matching, claim and permission
 * lookups, user searches and string encryption go through UserLoginDetail, UsersInfo, SiteGroup
 * and Crypto, each created anew per call. GetMatchedDetails adds a second path: a date-derived
 * temporary password from GetTodaysTempPassword is compared first, and then the normal username
 * and password match decides whether the caller is flagged as a temporary admin. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel.Dispatcher;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.LoyaltyLink.Cryptography;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// The User class to support the UI layer.
    /// </summary>
	public class User : BaseBusinessObject, IUserService
    { 
        /// <summary>
        /// The member returned to consumer as DataTable.
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <returns>Returns the row in the UserLogins table of 
        /// the system database associated with the specified username and password.</returns>
        public DataTable GetMatchedDetail(string username, string password)
        {
			// Queries the System database, unlike GetAllArchiveJobUsers, which uses the Members
			// database.
			UserLoginDetail userLoginDetail = new UserLoginDetail(BaseDataObject.DatabasePrefix.System);
			DataTable matchedUserDetails = userLoginDetail.GetMatchedDetail(username, password);
			return matchedUserDetails;
        }

        /// <summary>
        /// isAdminUser is always false on return; isTempAdmin is set only on the temporary password
        /// path.
        /// </summary>
        public DataTable GetMatchedDetails(string userName, string password, string tempAdminPassword, out bool isAdminUser, out bool isTempAdmin)
        {
            isAdminUser = false;
            isTempAdmin = false;
            // Turns null into empty, so the check below treats null and empty alike as no
            // temporary password given.
            tempAdminPassword = string.IsNullOrEmpty(tempAdminPassword) ? string.Empty : tempAdminPassword;


            // Computed on every call, even when no temporary password was supplied.
            string serverTempAdminPass = GetTodaysTempPassword();
            // When a temporary password is supplied, the login rows are never returned. The method
            // gives null and reports only through isTempAdmin. That flag becomes true when the
            // password equals today's value and the username and password match at least one row.
            if (string.Empty != tempAdminPassword)
            {
                if (serverTempAdminPass == tempAdminPassword)
                {
                    DataTable tempAdminUserDetails = GetMatchedDetail(userName, password);
                    if (tempAdminUserDetails != null && tempAdminUserDetails.Rows.Count > 0)
                    {
                        isTempAdmin = true;
                    }
                }
                return null;
            }
            else
                return GetMatchedDetail(userName, password);
        }
        /// <summary>
		/// Gets the user claims from the database.
		/// </summary>
        /// <remarks>Supports the WCF service calls to implement the custom access control.</remarks>
        /// <param name="username">The username.</param>
		/// <param name="claimResource">The claim resource used to identify which user claims to retrieve.</param>
		/// <returns></returns>
        public DataTable GetClaimDataTable( string username, string claimResource)
        {
            UserLoginDetail userLoginDetail = new UserLoginDetail(BaseDataObject.DatabasePrefix.System);
            return userLoginDetail.GetClaimSet(claimResource, username);
        }

        public List<PermissionItem> GetUserPermissionItems(string userId, List<string> accessGroupIds)
        {
            UserLoginDetail userLoginDetail = new UserLoginDetail(BaseDataObject.DatabasePrefix.System);
            return userLoginDetail.GetUserPermissionItems(userId, accessGroupIds);
        }

        /// <summary>
        /// Decrypt the input text
        /// </summary>
        /// <param name="input">The encrypted input</param>
        /// <returns>The decrypted data.</returns>
        public string DecryptString(string input)
        {
            // Uses the same algorithm setting as EncryptString.
            string decryptData = Crypto.Decryptor(input, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
           
            return decryptData;
        }

        public DataTable GetAllArchiveJobUsers()
        {
            // Reads from the Members database rather than the System database used by the login
            // methods.
            UserLoginDetail user = new UserLoginDetail(BaseDataObject.DatabasePrefix.Members);
            return user.GetAllArchiveJobUsers();
        }

        public bool ValidateUser(string username, string password)
        {
            UserLoginDetail dbUserLogin = new UserLoginDetail(BaseDataObject.DatabasePrefix.System);
            var result = dbUserLogin.ValidateUser(username, password);

            // Any return value other than Success gives false.
            return result == BaseDataObject.ReturnValue.Success;
        }
        public bool IsModuleInvoked(string id, string siteGroupId)
        {
            return new SiteGroup().IsModuleInvoked(id, siteGroupId);
        }
        public string EncryptString(string input)
        {
            string encryptData = Crypto.Encryptor(input, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);

            return encryptData;
        }

        public UserInfo GetUserDetails(string id)
        {
            return  new UsersInfo().GetUserDetails(id);
        }
 
        public List<UserInfo> GetUserDetails(string id, string cardId, string emailAddress, string name)
        {
            return new UsersInfo().GetUserDetails(id, cardId, emailAddress, name);
        }

        public List<UserInfo> GetUserDetails(string id, string cardId, string emailAddress, string name, string jobTitle)
        {
            return new UsersInfo().GetUserDetails(id, cardId, emailAddress, name, jobTitle);
        }

        public string GetTodaysTempPassword() 
        {
            // Built only from the local DateTime.Now: the year string with its first two
            // characters removed, times 30 minus the month, times the day. The value therefore
            // changes from one day to the next.
            string forGeneratingAdminPassword = (Convert.ToInt32(DateTime.Now.Year.ToString().Remove(0, 2)) * (30 - DateTime.Now.Month) * DateTime.Now.Day).ToString();

            return forGeneratingAdminPassword;
        }

    }
}
