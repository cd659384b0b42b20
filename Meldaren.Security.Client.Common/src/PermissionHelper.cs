using System;
using System.Collections.Generic;
using System.Linq;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Security.Client.Common.AuthenticationService;
using System.ServiceModel;

namespace Meldaren.Security.Client.Common
{
    public static class PermissionHelper
    {
        internal static Meldaren.Security.Client.Common.AuthenticationService.IAuthenticationService service { get; set; }
     
        public static List<Permission> GetPermissions(User user)
        {
            List<Permission> permissions = new List<Permission>();
            if ((user != null) && (user.Roles != null))
            {
                foreach (Role role in user.Roles)
                {
                    if (role.Permissions != null)
                    {
                        foreach (Permission permission in role.Permissions)
                            permissions.Add(permission);
                    }
                }
            }
            return permissions;
        }

        /// <summary>
        /// Works only when the thread principal is a GSPrincipal; otherwise, or when names are
        /// null, the result is an empty list.
        /// </summary>
        public static List<Permission> GetPermissionsByType(string[] permissionTypeNames)
        {
            List<Permission> perms = new List<Permission>();
            GSPrincipal principal = System.Threading.Thread.CurrentPrincipal as GSPrincipal;
            if (principal != null && principal.Permissions != null && permissionTypeNames != null)
            {
                // Names match exactly, with case and spaces taken into account.
                perms = principal.Permissions.Where(c => permissionTypeNames.Contains(c.PermissionTypeName)).ToList();
            }
            return perms;
        }

        /// <summary>
        /// Run the demand on the comma seprated feature name or/and comma seperated permission type name. At least one of the two parameters should be populated
        /// </summary>
        /// <param name="featureNames">feature name. can pass comma seperated values. e.g "f1,f2,f3"</param>
        /// <param name="permissionNames">permission type name. can pass comma seperated values. e.g "View and modify,Super Admin Access"</param>
        public static bool HasPermission(this string featureNames, string permissionNames)
        {
            try
            {
                GSFeaturePermission permission = new GSFeaturePermission(string.Empty, featureNames, permissionNames);
                permission.Demand();
                return true;
            }
            catch (FaultException<SecurityFault>)
            {
                return false;
            }
        }
    }
}
