/*
 * Exposes the static Crypto encrypt and decrypt operations to COM clients through an instance
 * class that implements ICrypto; each method forwards its arguments unchanged and returns Crypto's
 * result.
 */
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using System;
using System.Runtime.InteropServices;

namespace Meldaren.Cryptography
{
    /// <summary>
    /// COM callers register and create this class by the fixed Guid and ProgId, so changing either
    /// breaks existing clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("33535069-E6B8-4B7C-BEA3-47E22C2C986C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("Meldaren.Cryptography.CryptoWrapper")]
    public class CryptoWrapper : ICrypto
    {
        /// <summary>
        /// COM creation needs this public parameterless constructor.
        /// </summary>
        public CryptoWrapper()
        {
        }

        /// <summary>
        /// Returns the day of the month, 1 to 31, from the local clock.
        /// </summary>
        public int GetDay()
        {
            return DateTime.Today.Day;
        }

        public string Encryptor(string plainText, CryptoAlgorithmTypeEnum algorithmType)
        {
            return Crypto.Encryptor(plainText, algorithmType);
        }

        public string Decryptor(string cipherText, CryptoAlgorithmTypeEnum algorithmType)
        {
            return Crypto.Decryptor(cipherText, algorithmType);
        }

        public string EncryptorWithKey(string plainText, string encryptKey, string encryptPhrase, CryptoAlgorithmTypeEnum algorithmType)
        {
            return Crypto.EncryptorWithKey(plainText, encryptKey, encryptPhrase, algorithmType);
        }

        public string DecryptorWithKey(string cipherText, string decryptKey, string decryptPhrase, CryptoAlgorithmTypeEnum algorithmType)
        {
            return Crypto.DecryptorWithKey(cipherText, decryptKey, decryptPhrase, algorithmType);
        }
    }
}
