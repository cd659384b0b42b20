using System;
using System.Text;
using System.Runtime.InteropServices;
using Meldaren.Cryptography;

namespace MeldaRen.Cryptography.LoyaltyLink.Cryptography
{
    /// <summary>
    /// This Class encrypts and decrypts text 
    /// depending on what Algorithm is passed in
    /// </summary>
    [ComVisible(false)]
    public class Crypto
    {
        #region Class Properties
        // Default key, used as the pass phrase
        private static readonly byte[] CRYPT_KEY = System.Text.Encoding.UTF8.GetBytes("System.Byte[]");
        private static readonly byte[] CRYPT_EXPONENT = System.Text.Encoding.UTF8.GetBytes("N5G");
        // Default phrase, used as the salt; its first 16 characters form the initialisation vector
        private static readonly string CRYPT_PHRASE = "CRYPT_PASS_PHRASE_PLACEHOLDER_32";
        #endregion

        #region Class Constructors
        public Crypto()
        {
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// The Encryptor method takes a text string 
        /// and return the encrypted version of that text string.
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="algorithmType"></param>
        /// <returns></returns>
        public static string Encryptor(string plainText, CryptoAlgorithmTypeEnum algorithmType)
        {
            string cipherText = string.Empty;

            switch (algorithmType)
            {
                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    // The salt, the hash, the two iterations, the IV taken from the first 16
                    // characters of CRYPT_PHRASE, and the 128 key size must match the Decryptor
                    // calls exactly, or stored ciphertext will not decrypt.
                    cipherText = Rijndael_SHA1_128.Encryptor(plainText, System.Text.Encoding.UTF8.GetString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE), "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                    break;
                // RSA_1024 and AES_256 both need a caller key, so only the WithKey overloads
                // handle them. Here AES_256 falls to the default branch and throws
                // ArgumentException.
                case CryptoAlgorithmTypeEnum.RSA_1024:
                    throw new System.NotImplementedException("Method not implemented for this algorithm");
                case CryptoAlgorithmTypeEnum.RSA_PPK:
                    RSA_PPK rsaPpk = new RSA_PPK();
                    cipherText = rsaPpk.Encryptor(plainText, null);
                    break;
                default:
                    throw new System.ArgumentException("No encryption algorithm selected");
            }
            //Return the Encrypted Crypto Text
            return cipherText;
        }

        /// <summary>
        /// The Decryptor method takes a text string 
        /// and returns the decrypted version of that text string.
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="algorithmType"></param>
        /// <returns></returns>
        public static string Decryptor(string cipherText, CryptoAlgorithmTypeEnum algorithmType)
        {
            string plainText = string.Empty;

            switch (algorithmType)
            {
                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    // These arguments must mirror the Encryptor call one for one.
                    plainText = Rijndael_SHA1_128.Decryptor(cipherText, System.Text.Encoding.UTF8.GetString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE), "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                    break;
                case CryptoAlgorithmTypeEnum.RSA_1024:
                    throw new System.NotImplementedException("Method not implemented for this algorithm");
                case CryptoAlgorithmTypeEnum.RSA_PPK:
                    RSA_PPK rsaPpk = new RSA_PPK();
                    plainText = rsaPpk.Decryptor(cipherText, null);
                    break;
                default:
                    throw new System.ArgumentException("No encryption algorithm selected");
            }
            //Return the Decrypted Plain Text
            return plainText;
        }

        /// <summary>
        /// The Encryptor method takes a text string 
        /// and return the encrypted version of that text string.
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="encryptKey"></param>
        /// <param name="encryptPhrase"></param>
        /// <param name="algorithmType"></param>
        /// <returns></returns>
        public static string EncryptorWithKey(string plainText, string encryptKey, string encryptPhrase, CryptoAlgorithmTypeEnum algorithmType)
        {
            string cipherText = string.Empty;

            // A null or empty key or phrase falls back to the defaults, but only the Rijndael
            // branch reads cryptKey and cryptPhrase. The other branches receive the caller's raw
            // values.
            string cryptKey = string.IsNullOrEmpty(encryptKey) ? System.Text.Encoding.UTF8.GetString(CRYPT_KEY) : encryptKey;
            string cryptPhrase = string.IsNullOrEmpty(encryptPhrase) ? Convert.ToString(CRYPT_PHRASE) : encryptPhrase;

            switch (algorithmType)
            {
                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    // The IV always comes from CRYPT_PHRASE, so a caller's phrase changes the salt
                    // but not the IV.
                    cipherText = Rijndael_SHA1_128.Encryptor(plainText, cryptKey, cryptPhrase, "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                    break;
                case CryptoAlgorithmTypeEnum.RSA_1024:
                    // An empty phrase sends encryptKey to EncryptorByKeyContainer. Otherwise the
                    // phrase goes to EncryptorByKey and encryptKey is not used.
                    if (string.IsNullOrEmpty(encryptPhrase))
                    {
                        cipherText = RSA_1024.EncryptorByKeyContainer(plainText, encryptKey);
                    }
                    else
                    {
                        cipherText = RSA_1024.EncryptorByKey(plainText, encryptPhrase);
                    }
                    break;
                case CryptoAlgorithmTypeEnum.RSA_PPK:
                    RSA_PPK rsaPpk = new RSA_PPK();
                    cipherText = rsaPpk.Encryptor(plainText, encryptKey);
                    break;
                case CryptoAlgorithmTypeEnum.AES_256:
                    // encryptKey must be a wrapped key from GenerateKey, and the phrase is ignored
                    // on this branch.
                    cipherText = AES_256.EncryptData(plainText, encryptKey);
                    break;
                default:
                    throw new System.ArgumentException("No encryption algorithm selected");
            }
            //Return the Encrypted Crypto Text
            return cipherText;
        }

        /// <summary>
        /// The Decryptor method takes a text string 
        /// and returns the decrypted version of that text string.
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="decryptKey"></param>
        /// <param name="decryptPhrase"></param>
        /// <param name="algorithmType"></param>
        /// <returns></returns>
        public static string DecryptorWithKey(string cipherText, string decryptKey, string decryptPhrase, CryptoAlgorithmTypeEnum algorithmType)
        {
            string plainText = string.Empty;
            
            string cryptKey = string.IsNullOrEmpty(decryptKey)? System.Text.Encoding.UTF8.GetString(CRYPT_KEY):decryptKey;
            string cryptPhrase = string.IsNullOrEmpty(decryptPhrase) ? Convert.ToString(CRYPT_PHRASE) : decryptPhrase;

            switch (algorithmType)
            {
                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    plainText = Rijndael_SHA1_128.Decryptor(cipherText, cryptKey, cryptPhrase, "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                    break;
                case CryptoAlgorithmTypeEnum.RSA_1024:
                    // This makes the same choice as EncryptorWithKey, so decryption must pass the
                    // same key-or-phrase combination that encryption used.
                    if (string.IsNullOrEmpty(decryptPhrase))
                    {
                        plainText = RSA_1024.DecryptorByKeyContainer(cipherText, decryptKey);
                    }
                    else
                    {
                        plainText = RSA_1024.DecryptorByKey(cipherText, decryptPhrase);
                    }
                    break;
                case CryptoAlgorithmTypeEnum.RSA_PPK:
                    RSA_PPK rsaPpk = new RSA_PPK();
                    plainText = rsaPpk.Decryptor(cipherText, decryptKey);
                    break;
                case CryptoAlgorithmTypeEnum.AES_256:
                    // decryptKey must be the same wrapped key that encrypted the data, and the
                    // phrase is ignored here.
                    plainText = AES_256.DecryptData(cipherText, decryptKey);
                    break;
                default:
                    throw new System.ArgumentException("No encryption algorithm selected");
            }
            //Return the Decrypted Plain Text
            return plainText;
        }

        /// <summary>
        /// This method will be used in either Generation or the
        /// DB setup scripts. It does not need to be part of the FE.
        /// </summary>
        /// <param name="algorithmType"></param>
        /// <returns></returns>
        public static string GenerateKey(CryptoAlgorithmTypeEnum algorithmType)
        {
            string aesKey = string.Empty;

            // Only AES_256 can generate keys; every other type throws ArgumentException.
            if (algorithmType != CryptoAlgorithmTypeEnum.AES_256)
                throw new System.ArgumentException("No encryption algorithm selected or method not implemented for this algorithm");

            aesKey = AES_256.GenerateKey();

            return aesKey;
        }
        #endregion
    }
}
