/*
 * Exercises parts of the web service in process, with no host: the version endpoint, the prefix
 * parsing of swipe card ids, and feature checks on a sign-in response and on its cached form. Each
 * test builds its objects directly and reads their results.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http;
using AccessControl.Controllers;
using AccessControl.Helpers;
using AccessControl.Models;
using Meldaren.Leisure.Security.Entities;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// The access-control web service (001) through its own controllers and helpers, without a host.
    /// </summary>
    [TestClass]
    public class AccessControlTests
    {
        [TestMethod]
        public void Version_AnswersTheAssemblyVersionUnderTheNameTheHardwareServiceReads()
        {
            var controller = new VersionController { Request = new HttpRequestMessage() };
            // A request made outside any host carries no configuration, so one is attached for the
            // controller to build its response on.
            controller.Request.SetConfiguration(new HttpConfiguration());

            HttpResponseMessage response = controller.Get();

            JObject body = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.AreEqual(typeof(VersionController).Assembly.GetName().Version.ToString(4), (string)body["Version"]);
        }

        [TestMethod]
        public void SwipeType_ComesFromThePrefixAndOnlyItsOwnPrefixIsRemoved()
        {
            var swipeHelper = new SwipeHelper();

            Assert.AreEqual(SwipeTypes.Booking, swipeHelper.GetSwipeType("$t123"));
            // CardIdWithoutPrefix holds the id from the last GetSwipeType call, here "$t123"
            // without its two-character prefix.
            Assert.AreEqual("123", swipeHelper.CardIdWithoutPrefix);
            Assert.AreEqual(SwipeTypes.Subscription, swipeHelper.GetSwipeType("$S45"));
            Assert.AreEqual(SwipeTypes.Product, swipeHelper.GetSwipeType("$P6"));
            Assert.AreEqual(SwipeTypes.Barcode, swipeHelper.GetSwipeType("$X789"));
            // a plain card names no subscription: the Pelnorex handler charges the one the entry check finds
            Assert.AreEqual(SwipeTypes.IntegratedAccess, swipeHelper.GetSwipeType("10042"));
            // Asking RemovePrefix for the Booking prefix on a Subscription id leaves that id
            // untouched.
            Assert.AreEqual("$S45", swipeHelper.RemovePrefix("$S45", SwipeTypes.Booking));
        }

        [TestMethod]
        public void Feature_IsGrantedOnlyByAnAllowPermission_SignedInAndCachedAlike()
        {
            var securityHelper = new SecurityHelper("Access", 0, false);
            var login = new LoginWithDetailsResponse
            {
                IsAuthenticated = true,
                ReconciledPermissions = new List<Permission>
                {
                    new Permission { FeatureSetName = "Access Module Use", FeatureName = "View Access Monitor", PermissionTypeID = 1, PermissionTypeName = "Allow" },
                    new Permission { FeatureSetName = "Turnstile", FeatureName = "Check Member Allowed Entry", PermissionTypeID = 2, PermissionTypeName = "Deny" },
                }
            };
            // The cached response holds only what GetPermittedFeatures kept from the login, so the
            // cached checks below must agree with the live ones.
            var cached = new AuthenticateResponse { PermittedFeatures = securityHelper.GetPermittedFeatures(login) };

            // The names differ in case from the stored permission, so the match on feature and
            // feature set ignores case.
            Assert.IsTrue(securityHelper.ResponseHasFeature(login, "view access monitor", "Access Module Use"));
            Assert.IsTrue(securityHelper.ResponseHasFeatureCached(cached, "View Access Monitor", "access module use"));
            // The Turnstile feature is present but carries a Deny permission, so presence alone
            // must not grant it.
            Assert.IsFalse(securityHelper.ResponseHasFeature(login, "Check Member Allowed Entry", "Turnstile"));
            Assert.IsFalse(securityHelper.ResponseHasFeatureCached(cached, "Check Member Allowed Entry", "Turnstile"));
        }
    }
}
