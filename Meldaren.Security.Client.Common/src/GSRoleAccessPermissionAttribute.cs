using System;
using System.Security.Permissions;
using System.Security;

namespace Meldaren.Security.Client.Common
{
    [AttributeUsage(AttributeTargets.Method)]
    public class GSRoleAccessPermissionAttribute : CodeAccessSecurityAttribute
    {
        
        /// <summary>
        /// Comma-separated; the principal must hold every listed role, not just one.
        /// </summary>
        public String AllowedRoles { get; set; }
                
        /// <summary>
        /// Initializes a new instance of the GSRoleAccessPermissionAttribute class.
        /// </summary>
        /// <param name="action">One of the System.Permissions.SecurityAction values.</param>
        public GSRoleAccessPermissionAttribute(SecurityAction action) : base(action) { }

        /// <summary>
        /// Creates a permission based on the current state of the attribute.
        /// </summary>
        /// <returns>An instance of the GSRolePermission class.</returns>
        public override IPermission CreatePermission()
        {            
            return new GSRolePermission(this.AllowedRoles);
        }
    }
}
