/*
 * Carries a user name, an encrypted password and a site id for a login request.
 */
using System;

namespace AccessControl.Requests
{
    public class UserRequest
    {
        public String UserName { get; set; }
        public String EncryptedPassword { get; set; }
        public string SiteId { get; set; }
    }
}
