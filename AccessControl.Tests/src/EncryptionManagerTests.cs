/*
 * Encrypts a word with one key and passphrase and checks that only the same pair opens it again.
 */
using EncryptionManager;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    [TestClass]
    public class EncryptionManagerTests
    {
        [TestMethod]
        public void CryptoWrapper_TextHiddenWithOneKeyDoesNotOpenWithAnother()
        {
            CryptoWrapper crypto = new CryptoWrapper();
            string cipher = crypto.EncryptorWithKey("member", "key-one", "phrase-one", CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);

            Assert.AreEqual("member", crypto.DecryptorWithKey(cipher, "key-one", "phrase-one", CryptoAlgorithmTypeEnum.Rijndael_SHA1_128));
            string wrong = null;
            // A wrong key may throw CryptographicException or yield other text; either way the
            // test requires only that the result is not the original.
            try { wrong = crypto.DecryptorWithKey(cipher, "key-two", "phrase-one", CryptoAlgorithmTypeEnum.Rijndael_SHA1_128); }
            catch (System.Security.Cryptography.CryptographicException) { }
            Assert.AreNotEqual("member", wrong);
        }
    }
}
