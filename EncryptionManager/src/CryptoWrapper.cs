/*
 * Exposes the static Crypto operations to COM clients as an instance that implements ICrypto. Each
 * call is forwarded unchanged, so results and exceptions match a direct call to Crypto.
 */
using System;
using System.Runtime.InteropServices;

namespace EncryptionManager
{
    /// <summary>
    /// ClassInterfaceType.None exposes only ICrypto to COM, and the Guid sets the COM class
    /// identifier.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), ComVisible(true), Guid("A382C273-5A24-4014-BC79-2E2FBF20A095")]
    public class CryptoWrapper: ICrypto
    {
        /// <summary>
        /// COM activation needs a public parameterless constructor.
        /// </summary>
        public CryptoWrapper() { }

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
