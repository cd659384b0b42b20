// SAMPLE users for trying the access-control web service (001): saves, through the security service's admin
// service (the stand-in, stubs/SecurityService), the application Access, the feature sets and features that
// 001's [ValidateAuthenticationToken] attributes name (as 012's SecurityData.xml registers them), the role
// "Access Control" allowed all of them, and the user hardware/hardware (the hardware service's sign-in) with
// that role. Signs in as the super admin admin/admin. Built with mcs and run by seed-security.sh; running
// it again saves nothing twice.
using System;
using System.Linq;
using System.ServiceModel;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Security.Client.Common.AuthenticationService;
using Meldaren.Common.Installer.SecurityService;

/// <summary>
/// Each item is looked up first and saved only when missing, taking its ID from the lookup or from
/// the save reply; the user alone is saved on every run, under the ID its search found.
/// </summary>
static class SeedSecurity
{
    static void Main()
    {
        string url = Environment.GetEnvironmentVariable("SECURITY_URL") ?? "http://127.0.0.1:18090/Services";
        // Replies of up to 16 MiB are accepted, far above the binding's 64 KiB default, since
        // lists of feature sets, features and users come back whole.
        var binding = new BasicHttpBinding { MaxReceivedMessageSize = 1 << 24 };
        var auth = new AuthenticationServiceClient(binding, new EndpointAddress(url + "/AuthenticationService.svc"));
        var admin = new SecurityAdminServiceClient(binding, new EndpointAddress(url + "/SecurityAdminService.svc"));
        LoginResponse login = auth.AuthenticateRequest(new LoginRequest("admin", "admin"));
        // Stops before any admin call when the super admin cannot sign in.
        if (!login.IsAuthenticated) throw new Exception("The super admin admin/admin could not sign in: " + login.Message);
        // This token goes on every admin request below.
        Guid? token = login.AuthToken;

        Application application = admin.GetApplicationsByName(new ApplicationsByNameRequest { AuthToken = token, ApplicationName = "Access" }).Application;
        int applicationId = application != null ? application.ID
            : admin.SaveApplication(new SaveApplicationRequest { AuthToken = token, Application = new Application { ApplicationName = "Access" } }).ApplicationID;

        string[][] features = {
            new[] { "Turnstile", "Check Member Allowed Entry" }, new[] { "Application Access", "Get Configuration" },
            new[] { "Heartbeat", "Record Heartbeat" }, new[] { "Access Module Use", "View Access Monitor" } };
        // Permissions are fetched with the role because the loop reads them to skip features the
        // role is already allowed.
        Role role = admin.GetRoles(new RolesRequest { AuthToken = token, RoleName = "Access Control", FetchPermissions = true }).Roles.FirstOrDefault();
        int roleId = role != null ? role.ID
            : admin.SaveRole(new SaveRoleRequest { AuthToken = token, ApplicationId = applicationId, Role = new Role { RoleName = "Access Control" } }).RoleID;
        // Each pair is a feature set name followed by one feature name in that set.
        foreach (string[] f in features)
        {
            // Feature sets are listed again on each pass and matched by exact name.
            FeatureSet set = admin.GetFeatureSets(new FeaturesSetRequest { AuthToken = token, ApplicationName = "Access" }).FeatureSets
                .FirstOrDefault(s => s.FeatureSetName == f[0]);
            int setId = set != null ? set.ID : admin.SaveFeatureSet(new SaveFeatureSetRequest { AuthToken = token,
                FeatureSet = new FeatureSet { ApplicationID = applicationId, FeatureSetName = f[0] } }).FeatureSetID;
            Feature feature = admin.GetFeatures(new FeaturesRequest { AuthToken = token, FeatureSetId = setId }).Features.FirstOrDefault(x => x.FeatureName == f[1]);
            int featureId = feature != null ? feature.ID : admin.SaveFeature(new SaveFeatureRequest { AuthToken = token,
                Feature = new Feature { FeatureSetID = setId, FeatureName = f[1], FeatureTypeName = "Static" } }).FeatureID;
            // A role that was not found has just been saved with no permissions, so every feature
            // gets one; an existing role gets only those it lacks.
            if (role == null || !role.Permissions.Any(p => p.FeatureID == featureId))
                admin.SavePermission(new SavePermissionRequest { AuthToken = token, Permission = new Permission { ApplicationID = applicationId,
                    RoleID = roleId, FeatureSetID = setId, FeatureID = featureId, PermissionTypeName = "Allow" } });
        }

        User user = admin.GetAllUsers(new AllUsersRequest { AuthToken = token, SearchOptions = new SearchOptions { SearchText = "hardware" } }).Users.FirstOrDefault();
        // ID 0 is sent when the search finds no user, the found ID otherwise; the password and
        // role list are sent every time, with the role given by ID only.
        admin.SaveUser(new SaveUserRequest { AuthToken = token, User = new User { ID = user != null ? user.ID : 0, UserName = "hardware",
            Password = "hardware", DisplayName = "Hardware service", IsActive = true, Roles = new System.Collections.Generic.List<Role> { new Role { ID = roleId } } } });
        Console.WriteLine("Security stand-in at " + url + ": application Access, role Access Control, user hardware saved");
    }
}
