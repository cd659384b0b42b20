/*
 * Checks that the thread principal holds every role named in a comma-separated list and throws a
 * role SecurityFault otherwise; global super admins pass without the check.
 */
using System;
using System.Security.Permissions;
using System.Security;
using System.ServiceModel;
using Meldaren.Leisure.Security.Entities;

namespace Meldaren.Security.Client.Common
{
    [Serializable]
    public sealed class GSRolePermission : IPermission, ISecurityEncodable
    {

        string[] AllowedRoles { get; set; }


        /// <summary>
        /// Reads Thread.CurrentPrincipal, which AuthenticationOperationInvoker sets for each call.
        /// </summary>
        public void Demand()
        {
            var principal = System.Threading.Thread.CurrentPrincipal as IGSSecurityPrincipal;
            // Unlike the feature check, IsAuthenticated is not tested here; only a missing
            // principal or a missing permission list is denied up front.
            if (principal == null || principal.Permissions == null)
            {
                throw new FaultException<SecurityFault>(new SecurityFault("Role access denied."), new FaultReason("Role access Denied."));
            }
            if (principal.IsGlobalSuperAdmin)
            {
                return;
            }
            // Roles are required together, not as alternatives: with "Admin,Editor", a principal
            // holding only Admin is denied.
            foreach (string s in AllowedRoles)
            {
                if (!principal.IsInRole(s))
                {
                    throw new FaultException<SecurityFault>(
                   new SecurityFault("Role access denied."), new FaultReason("Role access Denied."));
                }
            }
        }

        public GSRolePermission(string allowedRoles)
        {
            if (!String.IsNullOrEmpty(allowedRoles))
            {
                // Split does not trim and IsInRole only lowercases, so "Admin, Editor" demands a
                // role whose lowercased name is " editor".
                AllowedRoles = allowedRoles.Split(',');
            }
        }

        public IPermission Union(IPermission target)
        {
            throw new NotImplementedException();
        }

        public IPermission Copy()
        {
            throw new NotImplementedException();
        }

        public IPermission Intersect(IPermission target)
        {
            throw new NotImplementedException();
        }

        public bool IsSubsetOf(IPermission target)
        {
            return false;
        }

        public void FromXml(SecurityElement e)
        {
            throw new NotImplementedException();
        }

        public SecurityElement ToXml()
        {
            throw new NotImplementedException();
        }
    }
}
