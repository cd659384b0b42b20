/*
 * Declares, for COM clients under a fixed interface Guid, the four operations that CryptoWrapper
 * forwards to Crypto's static methods of the same signatures.
 */
using System;
using System.Runtime.InteropServices;

namespace EncryptionManager
{
    [Guid("14BC455F-B23D-41d8-9934-3E00D51A5B25")]
    public interface ICrypto
    {
        string Encryptor(string plainText, CryptoAlgorithmTypeEnum algorithmType);
        string Decryptor(string cipherText, CryptoAlgorithmTypeEnum algorithmType);
        string EncryptorWithKey(string plainText, string encryptKey, string encryptPhrase, CryptoAlgorithmTypeEnum algorithmType);
        string DecryptorWithKey(string cipherText, string decryptKey, string decryptPhrase, CryptoAlgorithmTypeEnum algorithmType);
    }
}
