/*
 * Checks a feature permission against the principal on the current thread. The constructor splits
 * comma-separated feature set names, feature names and permission type names into arrays. Demand
 * keeps only the principal's permissions that match every non-empty array and throws a
 * SecurityFault unless at least one remains. Global super admins pass without filtering.
 */
using System;
using System.Linq;
using System.Security.Permissions;
using System.Security;
using System.ServiceModel;
using Meldaren.Leisure.Security.Entities;

namespace Meldaren.Security.Client.Common
{
    [Serializable]
    public sealed class GSFeaturePermission : IPermission, ISecurityEncodable
    {

        string[] FeatureName { get; set; }
        string[] FeatureSetName { get; set; }
        string[] AllowedPermissionTypes { get; set; }


        public void Demand()
        {
            var principal = System.Threading.Thread.CurrentPrincipal as IGSSecurityPrincipal;
            // A missing principal, a missing permission list or an unauthenticated principal is
            // denied before any filtering.
            if (principal == null || principal.Permissions == null || !principal.IsAuthenticated)
            {
                throw new FaultException<SecurityFault>(
                   new SecurityFault("Access denied."), new FaultReason("Access Denied."));
            }
            if (principal.IsGlobalSuperAdmin)
            {
                return;
            }

            // The filters chain on one sequence, so a single permission must match each list at
            // once: with features "f1,f2" and type "View", the demand passes only if some
            // permission is for f1 or f2 and has type View.
            var k = principal.Permissions.AsEnumerable();

            if (FeatureSetName != null && FeatureSetName.Length > 0)
            {                
                k = k.Where(c => FeatureSetName.Contains(c.FeatureSetName));
            }

            if (FeatureName != null && FeatureName.Length > 0)
            {                
                k = k.Where(c => FeatureName.Contains(c.FeatureName));
            }

            if (AllowedPermissionTypes != null && AllowedPermissionTypes.Length > 0)
            {
                k = k.Where(c => AllowedPermissionTypes.Contains(c.PermissionTypeName));
            }

            // With every list empty, any single permission passes; a principal with no permissions
            // is denied.
            if (k.Count() == 0)
            {               
                throw new FaultException<SecurityFault>(
                   new SecurityFault("Access denied."), new FaultReason("Access Denied."));
            }
        }

        public GSFeaturePermission(string featureSetName, string featureName, string allowedPermissionTypes)
        {
            if (!String.IsNullOrEmpty(featureSetName))
            {
                // Split does not trim, so "f1, f2" yields " f2", which Contains, comparing exact
                // strings, never matches against a feature named "f2".
                FeatureSetName = featureSetName.Split(',');
            }
            if (!String.IsNullOrEmpty(featureName))
            {
                FeatureName = featureName.Split(',');
            }
            if (!String.IsNullOrEmpty(allowedPermissionTypes))
            {
                AllowedPermissionTypes = allowedPermissionTypes.Split(',');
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
