/*
 * Maps the security tables (users, roles, applications, feature sets, features, permissions,
 * preferences, configuration and password history) to plain classes for PetaPoco. TableName and
 * PrimaryKey attributes tell PetaPoco which table and key column each class uses. Rows refer to
 * each other only through integer ID properties, and UserRole and ApplicationRole act as link
 * rows. ResultColumn properties carry names that only a joined query fills, and Ignore lists hold
 * related objects that calling code assembles. The only behaviour is in the constructors that
 * start some of those lists empty.
 */
using System;
using System.Collections.Generic;
using PetaPoco;

namespace Meldaren.Leisure.Security.Entities
{
    /// <summary>
    /// Link row pairing one role with one application; the name properties below stay null unless
    /// the query joins the Roles and Applications tables.
    /// </summary>
    [TableName("ApplicationRoles")]
    [PrimaryKey("ID")]
    public class ApplicationRole
    {
        public int ID { get; set; }

        public int RoleID { get; set; }

        public int ApplicationID { get; set; }


        /// <summary>
        /// Plain column with no attribute, so PetaPoco writes it on both insert and update; an
        /// update sends back whatever value the loaded object holds.
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// PetaPoco compares this column on update, so a row changed since it was read is not
        /// overwritten silently; keep the loaded value.
        /// </summary>
        [ConcurrencyColumn]
        public DateTime DateLastModified { get; set; }

        /// <summary>
        /// ResultColumn values are read from joined queries but never written on insert or update.
        /// </summary>
        [ResultColumn]
        public string RoleName { get; set; }

        [ResultColumn]
        public string ApplicationName { get; set; }
    }


    /// <summary>
    /// Key/value row in which both sides are strings, so any number or flag stored here comes back
    /// as text that the reader must convert.
    /// </summary>
    [TableName("Configuration")]
    [PrimaryKey("ID")]
    public class Configuration
    {
        public int ID { get; set; }

        public string PropertyKey { get; set; }

        public string PropertyValue { get; set; }
    }


    /// <summary>
    /// Carries both the ID primary key and a separate EventTypeID column; updates and deletes by
    /// key go through ID, not EventTypeID.
    /// </summary>
    [TableName("EventType")]
    [PrimaryKey("ID")]
    public class EventType
    {
        public int ID { get; set; }

        public int EventTypeID { get; set; }

        public string EventName { get; set; }

        public int ApplicationID { get; set; }


        public DateTime DateCreated { get; set; }

        [ConcurrencyColumn]
        public DateTime DateLastModified { get; set; }

        [ResultColumn]
        public string ApplicationName { get; set; }
    }


    /// <summary>
    /// History rows are tied to a user by the UserName text rather than a user ID, and DateInserted
    /// is the only field that orders them.
    /// </summary>
    [TableName("PasswordHistory")]
    [PrimaryKey("ID")]
    public class PasswordHistory
    {
        public int ID { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Stores whatever string the caller assigns; this class neither transforms nor checks it.
        /// </summary>
        public string Password { get; set; }


        public DateTime DateInserted { get; set; }

        /// <summary>
        /// Ignore keeps this list out of every PetaPoco read and write, so it is never loaded from
        /// the table.
        /// </summary>
        [Ignore]
        public List<string> HistoricPasswords { get; set; }
    }


    /// <summary>
    /// Property names differ from column names here. Column maps ID to zIdentity and SystemName to
    /// Description, and PrimaryKey names the column, so both must change together.
    /// </summary>
    [TableName("ThirdPartySystems")]
    [PrimaryKey("zIdentity")]
    public class ThirdPartySystem
    {
        [Column("zIdentity")]
        public int ID { get; set; }

        [Column("Description")]
        public string SystemName { get; set; }
    }


    /// <summary>
    /// Combines a lookup value (UserPreferenceValueId) with a free-text value and an IsLookup flag;
    /// nothing in this class keeps the three consistent, so callers must.
    /// </summary>
    [TableName("UserPreferences")]
    [PrimaryKey("ID")]
    public class UserPreference
    {
        public int ID { get; set; }

        public int UserId { get; set; }

        [ResultColumn]
        public string UserName { get; set; }

        public int UserPreferenceTypeId { get; set; }

        [ResultColumn]
        public string UserPreferenceTypeName { get; set; }

        /// <summary>
        /// Nullable, so a preference row can exist with no application; ApplicationName is then
        /// null even in a joined query.
        /// </summary>
        public int? ApplicationId { get; set; }

        [ResultColumn]
        public string ApplicationName { get; set; }

        public bool IsLookup { get; set; }

        public string FreeTextValue { get; set; }

        public int? UserPreferenceValueId { get; set; }

        /// <summary>
        /// Unlike the other name properties this is a plain column, so it is written on insert and
        /// update instead of coming only from a join.
        /// </summary>
        public string UserPreferenceValueName { get; set; }


        public DateTime DateCreatedUTC { get; set; }

        [ConcurrencyColumn]
        public DateTime DateLastModifiedUTC { get; set; }
    }


    /// <summary>
    /// Link row pairing one user with one role; UserName and RoleName are filled only by a joined
    /// query.
    /// </summary>
    [TableName("UserRoles")]
    [PrimaryKey("ID")]
    public class UserRole
    {
        public int ID { get; set; }

        public int UserID { get; set; }

        public int RoleID { get; set; }


        public DateTime DateCreated { get; set; }

        [ConcurrencyColumn]
        public DateTime DateLastModified { get; set; }

        [ResultColumn]
        public string UserName { get; set; }

        [ResultColumn]
        public string RoleName { get; set; }
    }

    /// <summary>
    /// Each row gives one role one PermissionTypeID for one feature, feature set and application;
    /// each of the five ResultColumn names matches one of the five ID columns.
    /// </summary>
    [TableName("Permissions")]
    [PrimaryKey("ID")]
    public class Permission
    {
        public int ID { get; set; }

        public int FeatureSetID { get; set; }

        public int FeatureID { get; set; }

        public int ApplicationID { get; set; }

        public int RoleID { get; set; }

        public int PermissionTypeID { get; set; }


        public DateTime DateCreated { get; set; }

        [ConcurrencyColumn]
        public DateTime DateLastModified { get; set; }

        [ResultColumn]
        public string FeatureSetName { get; set; }

        [ResultColumn]
        public string FeatureName { get; set; }

        [ResultColumn]
        public string ApplicationName { get; set; }

        [ResultColumn]
        public string RoleName { get; set; }

        [ResultColumn]
        public string PermissionTypeName { get; set; }
    }


    /// <summary>
    /// User.SiteGroupId points at rows of this table, and User.SiteGroupCode repeats SiteGroupCode
    /// when a query joins them.
    /// </summary>
    [TableName("SiteGroups")]
    [PrimaryKey("ID")]
    public class SiteGroup
    {
        public int ID { get; set; }

        public string SiteGroupCode { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Both lists are Ignore columns, so loading an Application row through PetaPoco fills neither
    /// list.
    /// </summary>
    [TableName("Applications")]
    [PrimaryKey("ID")]
    public class Application
    {
        /// <summary>
        /// Roles starts empty but FeatureSets stays null, so callers must check FeatureSets before
        /// use.
        /// </summary>
        public Application()
        {
            Roles = new List<Role>();
        }

        public int ID { get; set; }

        public string ApplicationName { get; set; }


        public DateTime DateCreated { get; set; }

        [ConcurrencyColumn]
        public DateTime DateLastModified { get; set; }

        [Ignore]
        public List<Role> Roles { get; set; }

        [Ignore]
        public List<FeatureSet> FeatureSets { get; set; }
    }

    /// <summary>
    /// Features is never initialized here and stays null until code assigns it.
    /// </summary>
    [TableName("FeatureSets")]
    [PrimaryKey("ID")]
    public class FeatureSet
    {
        public int ID { get; set; }

        public int ApplicationID { get; set; }

        public string FeatureSetName { get; set; }


        public DateTime DateCreated { get; set; }

        [ConcurrencyColumn]
        public DateTime DateLastModified { get; set; }

        [ResultColumn]
        public string ApplicationName { get; set; }

        [Ignore]
        public List<Feature> Features { get; set; }
    }

    /// <summary>
    /// FeatureTypeName and FeatureSetName come only from joins on FeatureTypeID and FeatureSetID.
    /// </summary>
    [TableName("Features")]
    [PrimaryKey("ID")]
    public class Feature
    {
        public int ID { get; set; }

        public int FeatureTypeID { get; set; }

        public int FeatureSetID { get; set; }

        public string FeatureName { get; set; }

        public bool IsSiteRestrictedFeature { get; set; }

        public DateTime DateCreated { get; set; }

        [ConcurrencyColumn]
        public DateTime DateLastModified { get; set; }

        [ResultColumn]
        public string FeatureTypeName { get; set; }

        [ResultColumn]
        public string FeatureSetName { get; set; }
    }

    /// <summary>
    /// Users holds User objects and each User has its own Roles list, so code that fills both sides
    /// can build a cycle. A walk that follows both lists must track the objects it has already
    /// visited.
    /// </summary>
    [TableName("Roles")]
    [PrimaryKey("ID")]
    public class Role
    {
        /// <summary>
        /// Lists start empty so callers can add items without null checks; they are Ignore columns
        /// and are filled by code, not by PetaPoco.
        /// </summary>
        public Role()
        {
            Permissions = new List<Permission>();
            Users = new List<User>();
            Applications = new List<Application>();
        }

        public int ID { get; set; }

        public string RoleName { get; set; }

        public bool IsSystemRole { get; set; }

        public bool IsPreDefinedRole { get; set; }


        public DateTime DateCreated { get; set; }

        [ConcurrencyColumn]
        public DateTime DateLastModified { get; set; }

        [Ignore]
        public List<Permission> Permissions { get; set; }

        [Ignore]
        public List<Application> Applications { get; set; }

        [Ignore]
        public List<User> Users { get; set; }
    }


    [TableName("Users")]
    [PrimaryKey("ID")]
    public class User
    {
        /// <summary>
        /// Starts Roles empty so role objects can be added at once, while PetaPoco leaves the list
        /// untouched because it is an Ignore column.
        /// </summary>
        public User()
        {
            Roles = new List<Role>();
        }

        public int ID { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public DateTime DateCreated { get; set; }

        [ConcurrencyColumn]
        public DateTime DateLastModified { get; set; }

        public string Mobile { get; set; }

        public string TelePhone { get; set; }

        public string CardID { get; set; }

        public string Email { get; set; }

        public string DisplayName { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }


        /// <summary>
        /// Nullable, so a user may have no site group; SiteGroupCode is then null even when the
        /// query joins SiteGroups.
        /// </summary>
        public int? SiteGroupId { get; set; }

        [ResultColumn]
        public string SiteGroupCode { get; set; }


        /// <summary>
        /// Deleted, active and locked are three separate flags; nothing in this class combines
        /// them, so each check must read the flag it needs.
        /// </summary>
        public bool IsDeleted { get; set; }

        public bool IsActive { get; set; }

        public bool IsLocked { get; set; }


        /// <summary>
        /// Nullable, so a row can have no recorded attempt; check HasValue before reading the date.
        /// </summary>
        public DateTime? LastLoginAttemptDate { get; set; }

        /// <summary>
        /// Short column; the count must stay within the range of short.
        /// </summary>
        public short FailedLoginAttemptsCount { get; set; }

        /// <summary>
        /// Read-only from queries; setting it on a User never writes it back.
        /// </summary>
        [ResultColumn]
        public string SuperUserPassword { get; set; }

        /// <summary>
        /// A ResultColumn, so it comes only from a query and changing it here is never saved.
        /// </summary>
        [ResultColumn]
        public bool ForcePasswordReset { get; set; }


        /// <summary>
        /// Ignore keeps this list out of PetaPoco reads and writes, so it holds only what code adds
        /// after loading.
        /// </summary>
        [Ignore]
        public List<Role> Roles { get; set; }

        /// <summary>
        /// Read-only column filled by the query; the Roles list is separate and is not built from
        /// it.
        /// </summary>
        [ResultColumn]
        public string RoleNames { get; set; }
    }
}
