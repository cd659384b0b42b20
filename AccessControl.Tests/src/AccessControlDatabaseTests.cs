/*
 * Encrypts a password with the Rijndael_SHA1_128 algorithm and checks that two decryption paths
 * return it: the public Crypting.DecryptMe, and the private static Decrypt of MeldarenCoreFactory
 * reached through reflection.
 */
using System.Reflection;
using AccessControl.Managers;
using MeldaRen.Core.Utilities;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    /// <summary>
    /// The access-control web service's database settings: both readers of the dbPassword setting agree.
    /// </summary>
    [TestClass]
    public class AccessControlDatabaseTests
    {
        [TestMethod]
        public void DbPassword_TheWebServiceFactoryDecryptsItAsMeldaRenCoreConnectionDoes()
        {
            string stored = EncryptionManager.Crypto.Encryptor("leisure", EncryptionManager.CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
            // GetMethod returns null if the name or the binding flags stop matching, and the
            // Invoke below then throws.
            MethodInfo decrypt = typeof(MeldarenCoreFactory).GetMethod("Decrypt", BindingFlags.NonPublic | BindingFlags.Static);

            Assert.AreEqual("leisure", Crypting.DecryptMe(stored).CryptResultData);
            Assert.AreEqual("leisure", (string)decrypt.Invoke(null, new object[] { stored }));
        }
    }
}
