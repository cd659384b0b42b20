/*
 * Signs in over HTTP as the sample user and follows the token through its life. SignIn posts the
 * user name with a RijndaelSHA-encrypted password, CheckToken asks the authenticate route about a
 * plain token, and logout carries the token TripleDES-encrypted. The first test depends on its
 * call order, since the same token must pass the check before logout and fail it after. The second
 * test shows that a wrong password gives no token.
 */
using System.Net.Http;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Newtonsoft.Json.Linq;

namespace AccessControl.Tests
{
    /// <summary>
    /// 001's security routes as a client signs in through them (the sample user hardware/hardware in the security
    /// stand-in): the password and the logout token go encrypted as SecurityController decrypts them.
    /// </summary>
    [TestClass]
    public class SecurityEndpointTests
    {
        [TestMethod]
        public void SignIn_GivesATokenTheTokenCheckAccepts_UntilLogout()
        {
            JObject signIn = SignIn("hardware");
            string token = (string)signIn["plaintTextToken"];
            Assert.AreEqual(true, (bool)signIn["isAuthenticated"], signIn.ToString());

            Assert.AreEqual(true, (bool)CheckToken(token)["isAuthenticated"]);
            // The encrypted token travels as the last argument of Send, not in the URL, and the
            // route answers with the bare text true.
            HttpResponseMessage logout = AccessControlService.Send(HttpMethod.Get, "security/logout", null, null, null,
                Crypto.Encryptor(token, CryptoAlgorithmTypeEnum.TripleDES));
            Assert.AreEqual("true", logout.Content.ReadAsStringAsync().Result);
            Assert.AreEqual(false, (bool)CheckToken(token)["isAuthenticated"]);
        }

        [TestMethod]
        public void SignIn_WithAWrongPassword_IsRefused()
        {
            JObject signIn = SignIn("wrong");

            Assert.AreEqual(false, (bool)signIn["isAuthenticated"], signIn.ToString());
            // Whether the token field comes back null or absent, the string cast yields null, so
            // either passes.
            Assert.IsNull((string)signIn["plaintTextToken"]);
        }

        private static JObject SignIn(string password)
        {
            return JObject.Parse(AccessControlService.Call(HttpMethod.Post, "security/authenticate/user",
                "{\"UserName\":\"hardware\",\"EncryptedPassword\":\"" + Crypto.Encryptor(password, CryptoAlgorithmTypeEnum.RijndaelSHA) + "\"}"));
        }

        private static JObject CheckToken(string token)
        {
            return JObject.Parse(AccessControlService.Call(HttpMethod.Get, "security/authenticate?authenticationToken=" + token));
        }
    }
}
