/*
 * Holds the identity and authorization data of a caller, built from a request and its login
 * response, for the permission classes to read from the thread principal. Init resets every field
 * first, so missing input leaves an unauthenticated principal with empty permission and role
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using Meldaren.Leisure.Security.Entities;

namespace Meldaren.Security.Client.Common
{
    public class GSPrincipal:IGSSecurityPrincipal
    {
        IIdentity identity;

        public List<Permission> Permissions { get; private set; }
        public bool IsGlobalSuperAdmin { get; private set; }
        public bool IsAuthenticated { get; private set; }
        public string UserName { get; private set; }
        public string IPAddress { get; private set; }
        public string PCID { get; private set; }

        private List<Role> Roles { get; set; }

        public GSPrincipal(IIdentity identity, BaseRequest request, LoginResponse response)
        {
            this.identity = identity;
            this.Init(request, response);
        }



        void Init(BaseRequest request, LoginResponse response)
        {
            this.Permissions = new List<Permission>();
            this.Roles = new List<Role>();
            this.IsGlobalSuperAdmin = false;
            this.IsAuthenticated = false;

            // With no request, the user name, IP address and PCID stay null.
            if (request == null)
                return;

            this.UserName = request.UserName;
            this.IPAddress = request.IPAddress;
            this.PCID = request.PCID;

            // A request without a response keeps the caller details but stays unauthenticated and
            // not a super admin.
            if (response == null)
                return;

            this.LoadPermissions(response.ReconciledPermissions);
            this.LoadRoles(response.LoggedInUser);
            this.IsGlobalSuperAdmin = response.IsGlobalSuperAdmin;
            this.IsAuthenticated = response.IsAuthenticated;

        }

        void LoadPermissions(List<Permission> reconciledPermissions)
        {
            // A null list keeps the empty one from Init, so Permissions is never null after
            // construction.
            if (reconciledPermissions != null)
                this.Permissions = reconciledPermissions;
        }

        void LoadRoles(User user)
        {
            if (user != null && user.Roles != null)
                this.Roles = user.Roles;
        }

        #region IPrincipal Members

        public IIdentity Identity
        {
            get { return this.identity; }
        }

        public bool IsInRole(string role)
        {
            // Both sides are lowercased, so "Admin" matches a role named "admin".
            return Roles.Exists(c => c.RoleName.ToLower() == role.ToLower());
        }

        #endregion
    }
}
