// Security service stand-in (see Program.cs): what the service holds, the sign-in and the sessions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Leisure.Security.Entities.Base;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;

namespace SecurityServiceStandIn
{
    /// <summary>The records, as the admin calls saved them; links are (user, role) and (role, application) pairs.</summary>
    [DataContract(Namespace = "urn:security-service-stand-in")]
    public class SecurityData
    {
        [DataMember] public List<Application> Applications = new List<Application>();
        [DataMember] public List<FeatureSet> FeatureSets = new List<FeatureSet>();
        [DataMember] public List<Feature> Features = new List<Feature>();
        [DataMember] public List<Role> Roles = new List<Role>();
        [DataMember] public List<Permission> Permissions = new List<Permission>();
        [DataMember] public List<User> Users = new List<User>();
        [DataMember] public List<Configuration> Configurations = new List<Configuration>();
        [DataMember] public List<EventType> EventTypes = new List<EventType>();
        [DataMember] public List<ThirdPartySystem> ThirdPartySystems = new List<ThirdPartySystem>();
        [DataMember] public List<KeyValuePair<int, int>> UserRoles = new List<KeyValuePair<int, int>>();
        [DataMember] public List<KeyValuePair<int, int>> RoleApplications = new List<KeyValuePair<int, int>>();
    }

    /// <summary>
    /// Holds the data (saved to the data file after each change) and the open sessions (token to user id, in
    /// memory). Callers lock the store around each call.
    /// </summary>
    public class SecurityStore
    {
        public const string IncorrectToken = "Authenticate - Incorrect token";

        // The faults the service sends carry the code "Sender": on Mono a FaultException made without a code has an
        // empty one, which can't be written.
        public static FaultException Fault(string message) => new FaultException(new FaultReason(message), new FaultCode("Sender"));

        public static FaultException Refusal(string message) =>
            new FaultException<SecurityFault>(new SecurityFault(message), new FaultReason(message), new FaultCode("Sender"));

        public readonly SecurityData Data;
        readonly string _dataFile;
        readonly string _adminUserName;
        readonly Dictionary<Guid, int> _sessions = new Dictionary<Guid, int>();

        public SecurityStore(string dataFile, string adminUserName, string adminPassword)
        {
            _dataFile = dataFile;
            _adminUserName = adminUserName;
            Data = dataFile != "" && File.Exists(dataFile) ? Load(dataFile) : new SecurityData();
            if (FindUser(adminUserName) == null)
            {
                Data.Users.Add(new User { ID = NextId(Data.Users, u => u.ID), UserName = adminUserName, Password = adminPassword, DisplayName = adminUserName,
                    IsActive = true, DateCreated = DateTime.Now, DateLastModified = DateTime.Now });
                Save();
            }
        }

        static SecurityData Load(string file)
        {
            using (var stream = File.OpenRead(file))
                return (SecurityData)new DataContractSerializer(typeof(SecurityData)).ReadObject(stream);
        }

        public void Save()
        {
            if (_dataFile == "") return;
            using (var stream = File.Create(_dataFile))
                new DataContractSerializer(typeof(SecurityData)).WriteObject(stream, Data);
        }

        public static int NextId<T>(List<T> list, Func<T, int> id) => list.Count == 0 ? 1 : list.Max(id) + 1;

        static bool SameName(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        public User FindUser(string userName) => Data.Users.FirstOrDefault(u => SameName(u.UserName, userName));

        #region Sign-in and sessions

        /// <summary>A user whose name and password match one held gets a new token; anyone else is refused.</summary>
        public LoginResponse SignIn(string userName, string password, string applicationName, bool ignoreApplication)
        {
            User user = FindUser(userName);
            if (user == null || !PasswordsMatch(user.Password, password))
                return new LoginResponse(false, ErrorType.UnAuthorised, "Incorrect user name or password.");
            return LoggedIn(user, OpenSession(user.ID), applicationName, ignoreApplication);
        }

        /// <summary>A token of an open session stands for its user; any other token is refused with a fault.</summary>
        public LoginResponse CheckToken(Guid token, string applicationName, bool ignoreApplication)
        {
            User user = SessionUser(token);
            if (user == null)
                throw Fault(IncorrectToken);
            return LoggedIn(user, token, applicationName, ignoreApplication);
        }

        /// <summary>The user of the token's open session, or null.</summary>
        public User SessionUser(Guid? token)
        {
            int userId;
            return token.HasValue && _sessions.TryGetValue(token.Value, out userId) ? Data.Users.FirstOrDefault(u => u.ID == userId) : null;
        }

        public Guid OpenSession(int userId)
        {
            Guid token = Guid.NewGuid();
            _sessions[token] = userId;
            return token;
        }

        public Guid OpenAdminSession() => OpenSession(FindUser(_adminUserName).ID);

        public bool Logout(Guid token) => _sessions.Remove(token);

        public void EndSessionsOf(int userId)
        {
            foreach (Guid token in _sessions.Where(s => s.Value == userId).Select(s => s.Key).ToList())
                _sessions.Remove(token);
        }

        /// <summary>
        /// Passwords match as given, or once decrypted: the installers store them encrypted with the product's
        /// Rijndael helper, while a sign-in may send them plain (or the other way round).
        /// </summary>
        public static bool PasswordsMatch(string held, string given)
        {
            if (string.IsNullOrEmpty(held) || string.IsNullOrEmpty(given)) return false;
            return held == given || Decrypted(held) == given || held == Decrypted(given);
        }

        static string Decrypted(string text)
        {
            try { return Crypto.Decryptor(text, CryptoAlgorithmTypeEnum.Rijndael); }
            catch (Exception) { return null; }
        }

        LoginResponse LoggedIn(User user, Guid token, string applicationName, bool ignoreApplication)
        {
            return new LoginResponse(true, ErrorType.None, null)
            {
                AuthToken = token,
                LoggedInUser = UserOut(user, true, false),
                IsGlobalSuperAdmin = SameName(user.UserName, _adminUserName),
                ApplicationName = applicationName,
                ReconciledPermissions = ReconciledPermissions(user.ID, ignoreApplication ? null : applicationName),
            };
        }

        /// <summary>
        /// The permissions of the user's roles (those of the named application only, when one is named), one per
        /// feature set and feature: the most permissive type (Allow is the lowest) wins.
        /// </summary>
        List<Permission> ReconciledPermissions(int userId, string applicationName)
        {
            var roleIds = Data.UserRoles.Where(l => l.Key == userId).Select(l => l.Value).ToList();
            Application application = Data.Applications.FirstOrDefault(a => SameName(a.ApplicationName, applicationName));
            return Data.Permissions
                .Where(p => roleIds.Contains(p.RoleID) && (string.IsNullOrEmpty(applicationName) || (application != null && p.ApplicationID == application.ID)))
                .GroupBy(p => new { p.FeatureSetID, p.FeatureID })
                .Select(g => PermissionOut(g.OrderBy(p => p.PermissionTypeID).First()))
                .ToList();
        }

        #endregion

        #region Records as the gets give them (copies with the names filled in; no password leaves)

        public static T Copy<T>(T item) => (T)typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(item, null);

        public Permission PermissionOut(Permission p)
        {
            Permission copy = Copy(p);
            copy.FeatureSetName = Data.FeatureSets.Where(f => f.ID == p.FeatureSetID).Select(f => f.FeatureSetName).FirstOrDefault();
            copy.FeatureName = Data.Features.Where(f => f.ID == p.FeatureID).Select(f => f.FeatureName).FirstOrDefault();
            copy.ApplicationName = Data.Applications.Where(a => a.ID == p.ApplicationID).Select(a => a.ApplicationName).FirstOrDefault();
            copy.RoleName = Data.Roles.Where(r => r.ID == p.RoleID).Select(r => r.RoleName).FirstOrDefault();
            copy.PermissionTypeName = ((PermissionType)p.PermissionTypeID).ToString();
            return copy;
        }

        public Role RoleOut(Role role, bool permissions, bool users, bool applications)
        {
            Role copy = Copy(role);
            copy.Permissions = permissions ? Data.Permissions.Where(p => p.RoleID == role.ID).Select(PermissionOut).ToList() : new List<Permission>();
            copy.Users = users ? Data.UserRoles.Where(l => l.Value == role.ID).Select(l => Data.Users.FirstOrDefault(u => u.ID == l.Key))
                .Where(u => u != null).Select(u => UserOut(u, false, false)).ToList() : new List<User>();
            copy.Applications = applications ? Data.RoleApplications.Where(l => l.Key == role.ID).Select(l => Data.Applications.FirstOrDefault(a => a.ID == l.Value))
                .Where(a => a != null).Select(a => ApplicationOut(a, false, false)).ToList() : new List<Application>();
            return copy;
        }

        public User UserOut(User user, bool roles, bool permissions)
        {
            User copy = Copy(user);
            copy.Password = null;
            copy.Roles = roles ? RolesOfUser(user.ID).Select(r => RoleOut(r, permissions, false, false)).ToList() : new List<Role>();
            copy.RoleNames = string.Join(",", RolesOfUser(user.ID).Select(r => r.RoleName));
            return copy;
        }

        public IEnumerable<Role> RolesOfUser(int userId) =>
            Data.UserRoles.Where(l => l.Key == userId).Select(l => Data.Roles.FirstOrDefault(r => r.ID == l.Value)).Where(r => r != null);

        public Application ApplicationOut(Application application, bool roles, bool permissions)
        {
            Application copy = Copy(application);
            copy.Roles = roles ? Data.RoleApplications.Where(l => l.Value == application.ID).Select(l => Data.Roles.FirstOrDefault(r => r.ID == l.Key))
                .Where(r => r != null).Select(r => RoleOut(r, permissions, false, false)).ToList() : new List<Role>();
            copy.FeatureSets = null;
            return copy;
        }

        public FeatureSet FeatureSetOut(FeatureSet set)
        {
            FeatureSet copy = Copy(set);
            copy.ApplicationName = Data.Applications.Where(a => a.ID == set.ApplicationID).Select(a => a.ApplicationName).FirstOrDefault();
            copy.Features = null;
            return copy;
        }

        public Feature FeatureOut(Feature feature)
        {
            Feature copy = Copy(feature);
            copy.FeatureSetName = Data.FeatureSets.Where(f => f.ID == feature.FeatureSetID).Select(f => f.FeatureSetName).FirstOrDefault();
            copy.FeatureTypeName = ((FeatureType)feature.FeatureTypeID).ToString();
            return copy;
        }

        public EventType EventTypeOut(EventType eventType)
        {
            EventType copy = Copy(eventType);
            copy.ApplicationName = Data.Applications.Where(a => a.ID == eventType.ApplicationID).Select(a => a.ApplicationName).FirstOrDefault();
            return copy;
        }

        /// <summary>
        /// Keeps a record as saved: one with the ID of a held record replaces it, any other gets the next ID. Lists a record carries are not kept with it. Returns the record's ID.
        /// </summary>
        public int Keep<T>(List<T> list, T item, Func<T, int> id, Action<T, int> setId)
        {
            T copy = Copy(item);
            int index = list.FindIndex(x => id(x) == id(item) && id(item) > 0);
            if (index < 0)
            {
                setId(copy, NextId(list, id));
                list.Add(copy);
            }
            else
            {
                list[index] = copy;
            }
            foreach (var property in typeof(T).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>)))
                property.SetValue(copy, null);
            var modified = typeof(T).GetProperty("DateLastModified");
            if (modified != null) modified.SetValue(copy, DateTime.Now);
            return id(copy);
        }

        #endregion
    }
}
