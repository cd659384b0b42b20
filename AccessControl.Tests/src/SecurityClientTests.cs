/*
 * Signs in to the security service's AuthenticationService.svc over BasicHttpBinding on loopback
 * and follows one token from sign-in, through an accepted token check, to logout and refusal.
 */
using System;
using System.ServiceModel;
using Meldaren.Leisure.Security.Entities;
using Meldaren.Security.Client.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    /// <summary>
    /// 019's SecurityManager against the security service stand-in (stubs/SecurityService), which must be running:
    /// stubs/SecurityService/start.sh, port SECURITY_STANDIN_PORT (18090), holding its admin user admin/admin.
    /// </summary>
    [TestClass]
    public class SecurityClientTests
    {
        const string App = "Access";

        /// <summary>
        /// Each call builds a new manager. The port comes from SECURITY_STANDIN_PORT, or 18090 when
        /// it is unset.
        /// </summary>
        static SecurityManager NewSecurityManager()
        {
            string port = Environment.GetEnvironmentVariable("SECURITY_STANDIN_PORT") ?? "18090";
            return new SecurityManager(new AuthenticationServiceWrapper
            {
                Binding = new BasicHttpBinding(),
                EndpointAddress = new EndpointAddress("http://127.0.0.1:" + port + "/Services/AuthenticationService.svc"),
            });
        }

        [TestMethod]
        public void SignIn_GivesATokenThatIsAcceptedUntilLogout()
        {
            SecurityManager securityManager = NewSecurityManager();

            LoginWithDetailsResponse login = securityManager.AuthenticateUserWithDetails("admin", "admin", App);
            Assert.IsTrue(login.IsAuthenticated);
            Assert.IsNotNull(login.AuthToken);

            // The token alone is checked here, and the answer carries the user and the global
            // super-admin flag.
            LoginResponse check = securityManager.AuthenticateUser(login.AuthToken, App);
            Assert.IsTrue(check.IsAuthenticated);
            Assert.AreEqual("admin", check.LoggedInUser.UserName);
            Assert.IsTrue(check.IsGlobalSuperAdmin);

            Assert.IsTrue(securityManager.LogoutUser(login.AuthToken.Value));
            // After logout the same token makes AuthenticateUser throw FaultException instead of
            // returning an unauthenticated answer.
            Assert.Throws<FaultException>(() => securityManager.AuthenticateUser(login.AuthToken, App));
        }
    }
}
