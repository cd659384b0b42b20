/*
 * Declares user operations: credential validation, string encryption and decryption, and
 * permission items for a user and access groups. It also declares user detail searches, where
 * longer overloads add card, email, name and job title.
 */
using System.Collections.Generic;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{
    public interface IUserService
    {
        bool ValidateUser(string username, string password);

        string DecryptString(string input);

        List<PermissionItem> GetUserPermissionItems(string userId, List<string> accessGroupIds);

        string EncryptString(string input);

        UserInfo GetUserDetails(string id);

        List<UserInfo> GetUserDetails(string id, string cardId, string emailAddress, string name);

        List<UserInfo> GetUserDetails(string id, string cardId, string emailAddress, string name, string jobTitle);
    }
}
