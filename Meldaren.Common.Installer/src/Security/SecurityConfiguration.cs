/*
 * Plain data classes that form a tree of security settings: a SecurityConfiguration lists
 * applications, and each ApplicationConfiguration groups an Application entity with its
 * third-party systems, roles and their permissions, users and their role links, feature sets and
 * their features, and event types. Every node except the application and event-type ones carries
 * an IsRemovalRequired flag beside the entity it wraps. The constructors set nothing, so every
 * list starts out null.
 */
using System.Collections.Generic;

namespace Meldaren.Common.Installer.Security
{
    public class SecurityConfiguration
    {
        public SecurityConfiguration()
        {
        }

        /// <summary>
        /// Null until assigned, so code walking the tree needs a null check at each list level.
        /// </summary>
        public List<ApplicationConfiguration> ApplicationConfigurations { get; set; }
    }

    public class ApplicationConfiguration
    {
        public ApplicationConfiguration()
        {
        }

        public List<ThirdPartySystemConfiguration> ThirdPartySystemConfigurations { get; set; }

        public Meldaren.Leisure.Security.Entities.Application Application { get; set; }

        public List<RoleConfiguration> RoleConfigurations { get; set; }

        /// <summary>
        /// Each user's role links wrap Role entities directly rather than pointing at entries in
        /// RoleConfigurations.
        /// </summary>
        public List<UserConfiguration> UserConfigurations { get; set; }

        public List<FeatureSetConfiguration> FeatureSetConfigurations { get; set; }

        public List<EventTypeConfiguration> EventTypeConfigurations { get; set; }
    }

    public class ThirdPartySystemConfiguration
    {
        public ThirdPartySystemConfiguration()
        {
        }

        public Meldaren.Leisure.Security.Entities.ThirdPartySystem System { get; set; }

        /// <summary>
        /// A bool left unset is false, so an entry asks for removal only when the flag is set
        /// explicitly.
        /// </summary>
        public bool IsRemovalRequired { get; set; }
    }

    public class RoleConfiguration
    {
        public RoleConfiguration()
        {
        }

        public Meldaren.Leisure.Security.Entities.Role Role { get; set; }

        public List<PermissionConfiguration> PermissionConfigurations { get; set; }

        public bool IsRemovalRequired { get; set; }
    }

    public class PermissionConfiguration
    {
        public PermissionConfiguration()
        {
        }

        public Meldaren.Leisure.Security.Entities.Permission Permission { get; set; }

        public bool IsRemovalRequired { get; set; }
    }

    public class UserConfiguration
    {
        public UserConfiguration()
        {
        }

        public Meldaren.Leisure.Security.Entities.User User { get; set; }

        public bool IsRemovalRequired { get; set; }

        public List<UserRoleConfiguration> UserRoleConfigurations { get; set; }
    }

    public class UserRoleConfiguration
    {
        public UserRoleConfiguration()
        {
        }

        public Meldaren.Leisure.Security.Entities.Role Role { get; set; }

        public bool IsRemovalRequired { get; set; }
    }

    public class FeatureSetConfiguration
    {
        public FeatureSetConfiguration()
        {
        }

        public Meldaren.Leisure.Security.Entities.FeatureSet FeatureSet { get; set; }

        public bool IsRemovalRequired { get; set; }

        public List<FeatureConfiguration> FeatureConfigurations { get; set; }
    }

    public class FeatureConfiguration
    {
        public FeatureConfiguration()
        {
        }

        public Meldaren.Leisure.Security.Entities.Feature Feature { get; set; }

        public bool IsRemovalRequired { get; set; }
    }

    public class EventTypeConfiguration
    {
        public EventTypeConfiguration()
        {
        }

        /// <summary>
        /// Event types carry no removal flag, unlike the other nested entries.
        /// </summary>
        public Meldaren.Leisure.Security.Entities.EventType EventType { get; set; }
    }
}
