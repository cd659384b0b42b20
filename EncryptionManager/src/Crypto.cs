/*
 * Routes string encryption and decryption to the Rijndael_SHA1_128 cipher according to an
 * algorithm enum value, and fixes the cipher settings: SHA1 key derivation with 2 iterations, a
 * 128-bit key, and an initialization vector taken from the first 16 characters of CRYPT_PHRASE.
 * Encryptor and Decryptor always use the built-in values. The WithKey methods let callers supply
 * their own key and phrase, and fall back to the built-in values when either is null or empty. A
 * string encrypted here decrypts only through a call that resolves to the same key and phrase,
 * because the vector and the other settings never change.
 */
using System;
using System.Text;

namespace EncryptionManager
{
    public enum CryptoAlgorithmTypeEnum : int
    {
        Rijndael_SHA1_128 = 0,
        /// <summary>
        /// Alias with the same value 0, so either name reaches the same switch case. Any other
        /// integer cast to this enum falls to the default branch and throws ArgumentException.
        /// </summary>
        Rijndael = Rijndael_SHA1_128
    }

    /// <summary>
    /// Rijndael_SHA1_128 implements this interface and reads the salt and vector strings as ASCII
    /// bytes.
    /// </summary>
    public interface ICryptoBase
    {
        string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);
        string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);
    }

    public class Crypto
    {
        private static readonly byte[] CRYPT_KEY = System.Text.Encoding.UTF8.GetBytes("CRYPT_KEY_PLACEHOLDER");

        private static readonly byte[] CRYPT_EXPONENT = System.Text.Encoding.UTF8.GetBytes("CRYPT_EXPONENT_PLACEHOLDER");

        /// <summary>
        /// Serves as the salt, and its first 16 characters serve as the vector. It must be at least
        /// 16 characters long, or Substring throws ArgumentOutOfRangeException.
        /// </summary>
        private static readonly string CRYPT_PHRASE = "CRYPT_PHRASE_PLACEHOLDER";

        public static string Encryptor(string plainText, CryptoAlgorithmTypeEnum algorithmType)
        {
            string strReturnString = string.Empty;
            switch (algorithmType)
            {
                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    // A keySize of 128 gives 128 / 8 = 16 key bytes, and the 16-character prefix
                    // gives the 16-byte vector that a 128-bit block needs.
                    strReturnString = Rijndael_SHA1_128.Encryptor(plainText, Convert.ToString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE), "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                    break;
                default:
                    throw new ArgumentException("No encryption algorithm selected");
            }
            return strReturnString;
        }

        public static string Decryptor(string cipherText, CryptoAlgorithmTypeEnum algorithmType)
        {
            string strReturnString = string.Empty;
            switch (algorithmType)
            {
                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    strReturnString = Rijndael_SHA1_128.Decryptor(cipherText, Convert.ToString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE), "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                    break;
                default:
                    throw new ArgumentException("No encryption algorithm selected");
            }
            return strReturnString;
        }

        public static string EncryptorWithKey(string plainText, string encryptKey, string encryptPhrase, CryptoAlgorithmTypeEnum algorithmType)
        {
            string strReturnString = string.Empty;
            // Each argument falls back on its own, so a custom phrase with an empty key still uses
            // the built-in key.
            string strEncryptKey = string.IsNullOrEmpty(encryptKey) ? Convert.ToString(CRYPT_KEY) : encryptKey;
            string strEncryptPhrase = string.IsNullOrEmpty(encryptPhrase) ? Convert.ToString(CRYPT_PHRASE) : encryptPhrase;
            switch (algorithmType)
            {
                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    // The vector still comes from CRYPT_PHRASE even when the caller supplies a
                    // phrase, so decryption must use this same derivation.
                    strReturnString = Rijndael_SHA1_128.Encryptor(plainText, strEncryptKey, strEncryptPhrase, "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                    break;
                default:
                    throw new ArgumentException("No encryption algorithm selected");
            }
            return strReturnString;
        }

        public static string DecryptorWithKey(string cipherText, string decryptKey, string decryptPhrase, CryptoAlgorithmTypeEnum algorithmType)
        {
            string strReturnString = string.Empty;
            string strdecryptKey = string.IsNullOrEmpty(decryptKey) ? Convert.ToString(CRYPT_KEY) : decryptKey;
            string strdecryptPhrase = string.IsNullOrEmpty(decryptPhrase) ? Convert.ToString(CRYPT_PHRASE) : decryptPhrase;
            switch (algorithmType)
            {
                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    if (!string.IsNullOrEmpty(decryptKey))
                    {
                        strReturnString = Rijndael_SHA1_128.Decryptor(cipherText, strdecryptKey, strdecryptPhrase, "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                    }
                    else
                    {
                        strReturnString = Rijndael_SHA1_128.Decryptor(cipherText, strdecryptKey, strdecryptPhrase, "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                    }
                    break;
                default:
                    throw new ArgumentException("No encryption algorithm selected");
            }
            return strReturnString;
        }
    }
}
