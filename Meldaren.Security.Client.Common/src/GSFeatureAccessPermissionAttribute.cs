using System;
using System.Security.Permissions;
using System.Security;

namespace Meldaren.Security.Client.Common
{
    /// <summary>
    /// Each property takes comma-separated names; an empty or null value applies no filter for that
    /// dimension.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class GSFeatureAccessPermissionAttribute : CodeAccessSecurityAttribute
    {
        private bool unrestricted = false;

        public String FeatureName { get; set; }
        public String FeatureSetName { get; set; }
        public String AllowedPermissionTypes { get; set; }
                

        /// <summary>
        /// Initializes a new instance of the GSFeatureAccessPermissionAttribute class.
        /// </summary>
        /// <param name="action">One of the System.Permissions.SecurityAction values.</param>
        public GSFeatureAccessPermissionAttribute(SecurityAction action) : base(action) { }

        /// <summary>
        /// Creates a permission based on the current state of the attribute.
        /// </summary>
        /// <returns>An instance of the GSFeaturePermission class.</returns>
        public override IPermission CreatePermission()
        {            
            // All three filters are passed on; the permission splits them on commas without
            // trimming spaces.
            return new GSFeaturePermission(this.FeatureSetName, this.FeatureName, this.AllowedPermissionTypes);
        }
    }
}
