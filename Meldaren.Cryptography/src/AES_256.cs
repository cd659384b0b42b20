using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Meldaren.Cryptography
{
    /// <summary>
    /// Two-level keys: a fixed key wraps each generated data key. Callers hold only the wrapped
    /// form, and each EncryptData or DecryptData call unwraps it before use.
    /// </summary>
    internal class AES_256
    {
        // AES VALUES: DON'T NEED TO MODIFY THESE, AS CAN BE KEPT CONSTANT
        // IV - to ensure more secure encryption. Dynamically generating IV's could present problems when decrypting. 
        // The IV and key size are constant across all Meldaren products.
        // IV must be a 16 character string.
        private static readonly string AES_IV = "MELDARENIVECTOR";
        /// <summary>
        /// In bits; GenerateBaseKey allocates 256 / 8 = 32 random bytes for each data key.
        /// </summary>
        private static readonly int AES_KEY_SIZE = 256;
        /// <summary>
        /// In bits, so the IV must supply exactly 16 bytes.
        /// </summary>
        private static readonly int AES_BLOCK_SIZE = 128;
        // Enter the encryption key as a base64 string. This key used to encrypt other AES keys.
        // This hard-coded key will not change. Even if it becomes compromised, a new exe with a new key can be created quickly and easily.
        // All the secret AES keys it encrypts out in the wild can remain safe as they'll be encrypted with this new, secure key and won't
        // be vulnerable to existing hacks.
        private static readonly string MELDAREN_AES_KEY = "ReplaceWithYourBase64EncodedKey0";

        /// <summary>
        /// Generates an AES key to encrypt and decrypt data and returns it as an encrypted string.
        /// This method will be used in either Generation or the DB setup scripts. 
        /// It does not need to be part of the FE.
        /// </summary>
        /// <returns>AES secret key</returns>
        public static string GenerateKey()
        {
            // The raw data key is wrapped before it is returned, so GenerateKey never hands out
            // the unencrypted key.
            string baseKey = GenerateBaseKey();
            string encryptedKey = EncryptBaseKey(baseKey);
            return encryptedKey;
        }

        /// <summary>
        /// Generates a secret key for encrypting and decrypting data.
        /// </summary>
        /// <returns></returns>
        private static string GenerateBaseKey()
        {
            // The 256 bit key we're generating
            byte[] baseKeyBytes = new byte[AES_KEY_SIZE / 8];
            RNGCryptoServiceProvider RNG = new RNGCryptoServiceProvider();
            // Generate the key from a random # generator to make it unique - as unique as possible.
            RNG.GetBytes(baseKeyBytes);
            // 32 bytes encode to 44 base64 characters. Encrypt then treats those 44 characters as
            // text, zero-pads them to 48 bytes and returns 64 base64 characters.
            string baseKey = Convert.ToBase64String(baseKeyBytes);
            return baseKey;
        }

        /// <summary>
        /// Takes a secret key for encrypting and decrypting data and encrypts it using 
        /// a constant key which never changes.
        /// </summary>
        /// <param name="baseKey"></param>
        /// <returns></returns>
        private static string EncryptBaseKey(string baseKey)
        {
            // We now have a generated a secret key used to encrypt data in applications.
            // Convert it to base64 for storage, which does not suffer from corruption the way binary does.
            return Encrypt(baseKey, MELDAREN_AES_KEY);
        }

        /// <summary>
        /// Takes an encrypted secret key which is used to encrypt and decrypt data, decrypts it
        /// and returns it in raw form we can use to decrypt the actual data we mean to encrypt.
        /// </summary>
        /// <param name="encryptedKey"></param>
        /// <returns></returns>
        private static string GetBaseKey(string encryptedKey)
        {
            // Decrypt strips the zero padding, leaving the 44-character base64 text that Encrypt
            // decodes back into a 32-byte key.
            return Decrypt(encryptedKey, MELDAREN_AES_KEY);
        }

        /// <summary>
        /// Takes data to encrypt and encrypts it using an encrypted key that will
        /// be decrypted and used to encrypt the data.
        /// </summary>
        /// <param name="plainText"></param>
        /// <param name="encryptedKey"></param>
        /// <returns></returns>
        public static string EncryptData(string plainText, string encryptedKey)
        {
            // encryptedKey must be a value returned by GenerateKey. The unwrap runs again on every
            // call and nothing is cached.
            string baseKey = GetBaseKey(encryptedKey);
            return Encrypt(plainText, baseKey);
        }

        /// <summary>
        /// Takes encrypted data and the encrypted key and decrypts the data.
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="encryptedKey"></param>
        /// <returns></returns>
        public static string DecryptData(string cipherText, string encryptedKey)
        {
            string baseKey = GetBaseKey(encryptedKey);
            return Decrypt(cipherText, baseKey);
        }

        /// <summary>
        /// Output is the UTF-8 byte count rounded up to a multiple of 16, then base64-encoded: 20
        /// bytes become 32, shown as 44 characters.
        /// </summary>
        private static string Encrypt(string plainText, string key)
        {
            // First convert the string to byte array
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // Every setting in this block must match Decrypt exactly, or existing ciphertext stops
            // decrypting, so change both methods together.
            using (AesCryptoServiceProvider AES = new AesCryptoServiceProvider())
            {
                // Set all values
                AES.BlockSize = AES_BLOCK_SIZE;
                AES.KeySize = AES_KEY_SIZE;

                // Set IV
                AES.IV = Encoding.UTF8.GetBytes(AES_IV);

                // Set the key
                AES.Key = Convert.FromBase64String(key);

                // Set the standard mode, which is not ECB or similar.
                AES.Mode = CipherMode.CBC;

                // Pad with zeros
                AES.Padding = PaddingMode.Zeros;

                // Initiate the encryptor
                using (ICryptoTransform transform = AES.CreateEncryptor(AES.Key, AES.IV))
                {
                    // Transform the input
                    return Convert.ToBase64String(transform.TransformFinalBlock(plainTextBytes, 0, plainTextBytes.Length));
                }
            }
        }

        /// <summary>
        /// Decrypts the data with the given key.
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private static string Decrypt(string cipherText, string key)
        {
            // First convert the string to byte array
            byte[] cipherBytes = Convert.FromBase64String(cipherText);

            // cipherText must decode to a multiple of 16 bytes, or TransformFinalBlock throws.
            // Zero padding records no length, so the Replace below drops every NUL character, and
            // plaintext containing NUL does not round-trip.
            using (AesCryptoServiceProvider AES = new AesCryptoServiceProvider())
            {
                // Set all values
                AES.BlockSize = AES_BLOCK_SIZE;
                AES.KeySize = AES_KEY_SIZE;

                // Set IV
                AES.IV = Encoding.UTF8.GetBytes(AES_IV);

                // Set the key
                AES.Key = Convert.FromBase64String(key);

                // Set the standard mode, which is not ECB or similar.
                AES.Mode = CipherMode.CBC;

                // Pad with zeros
                AES.Padding = PaddingMode.Zeros;

                // Initiate the decryptor
                using (ICryptoTransform transform = AES.CreateDecryptor(AES.Key, AES.IV))
                {
                    // Transform the input
                    byte[] text = transform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);

                    // Return the decrypted data without the zero padding
                    return Encoding.UTF8.GetString(text).Replace("\0", string.Empty);
                }
            }
        }
    }
}
