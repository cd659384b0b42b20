using MeldaRen.Core.LoyaltyLink.Cryptography;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AccessControl.Tests
{
    [TestClass]
    public class CoreCryptoTests
    {
        // 001 hands out the sign-in token encrypted with Rijndael (SecurityHelper) and reads it back
        // with the one-argument Decryptor (ValidateAuthenticationTokenAttribute).
        [TestMethod]
        public void Crypto_TokenEncryptedWithRijndaelOpensWithTheDefaultDecryptor()
        {
            string token = "6f1c2a7e-0b9d-4c55-9a3e-2f7d1e8b4c10";
            string cipher = Crypto.Encryptor(token, CryptoAlgorithmTypeEnum.Rijndael);

            Assert.AreNotEqual(token, cipher);
            Assert.AreNotEqual(cipher, Crypto.Encryptor(token, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128));
            Assert.AreEqual(token, Crypto.Decryptor(cipher));
        }
    }
}
