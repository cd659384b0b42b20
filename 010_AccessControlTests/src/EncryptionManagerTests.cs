using EncryptionManager;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    [TestClass]
    public class EncryptionManagerTests
    {
        // Connection reads the database password from the config as this cipher text.
        [TestMethod]
        public void CryptoWrapper_DecryptorGivesBackWhatEncryptorHid()
        {
            CryptoWrapper crypto = new CryptoWrapper();
            string cipher = crypto.Encryptor("s3cret-Pa55", CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);

            Assert.AreNotEqual("s3cret-Pa55", cipher);
            Assert.AreEqual("s3cret-Pa55", crypto.Decryptor(cipher, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128));
        }

        [TestMethod]
        public void CryptoWrapper_TextHiddenWithOneKeyDoesNotOpenWithAnother()
        {
            CryptoWrapper crypto = new CryptoWrapper();
            string cipher = crypto.EncryptorWithKey("member", "key-one", "phrase-one", CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);

            Assert.AreEqual("member", crypto.DecryptorWithKey(cipher, "key-one", "phrase-one", CryptoAlgorithmTypeEnum.Rijndael_SHA1_128));
            string wrong = null;
            try { wrong = crypto.DecryptorWithKey(cipher, "key-two", "phrase-one", CryptoAlgorithmTypeEnum.Rijndael_SHA1_128); }
            catch (System.Security.Cryptography.CryptographicException) { }
            Assert.AreNotEqual("member", wrong);
        }
    }
}
