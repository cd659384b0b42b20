/*
 * Encrypts and decrypts strings with Triple DES in CBC mode, reading plain text as UTF-8 and
 * writing cipher text as Base64. Both directions build the algorithm through CreateAlgorithm from
 * the same pass phrase, salt, hash name, iteration count, init vector and key size, so decrypting
 * needs exactly the values used to encrypt. The static Encryptor and Decryptor make a fresh
 * instance per call, and no state is shared.
 */
namespace MeldaRen.Core.LoyaltyLink.Cryptography
{
    using System;
    using System.Text;
    using System.IO;
    using System.Security.Cryptography;

    /// <summary>
    /// Triple DES in CBC mode. The key is derived from the pass phrase and salt in the same way as
    /// Rijndael_SHA1_128 does it; the first 8 bytes of the init vector are used.
    /// </summary>
    public sealed class TrippleDES_SHA1 : ICryptoBase
    {
        #region Creators

        public static string Encryptor(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            return new TrippleDES_SHA1().Encrypt(plainText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
        }

        public static string Decryptor(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            return new TrippleDES_SHA1().Decrypt(cipherText, passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize);
        }

        #endregion

        #region Public Methods

        public string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            using (TripleDESCryptoServiceProvider tripleDes = CreateAlgorithm(passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize))
            using (ICryptoTransform encryptor = tripleDes.CreateEncryptor())
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    // Pads and writes the last block before the stream is read; without it the
                    // final block would be missing.
                    cryptoStream.FlushFinalBlock();
                }
                // ToArray still works after the crypto stream has closed the memory stream.
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        public string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            // Input that is not valid Base64 throws a FormatException here, before any key is
            // derived.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            using (TripleDESCryptoServiceProvider tripleDes = CreateAlgorithm(passPhrase, saltValue, hashAlgorithm, passwordIterations, initVector, keySize))
            using (ICryptoTransform decryptor = tripleDes.CreateDecryptor())
            using (MemoryStream plainStream = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(new MemoryStream(cipherTextBytes), decryptor, CryptoStreamMode.Read))
                {
                    // Wrong parameters usually surface here as a CryptographicException when the
                    // padding of the last block is checked.
                    cryptoStream.CopyTo(plainStream);
                }
                return Encoding.UTF8.GetString(plainStream.ToArray());
            }
        }

        #endregion

        #region Private Methods

        private static TripleDESCryptoServiceProvider CreateAlgorithm(string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize)
        {
            PasswordDeriveBytes password = new PasswordDeriveBytes(passPhrase, Encoding.ASCII.GetBytes(saltValue), hashAlgorithm, passwordIterations);

            TripleDESCryptoServiceProvider tripleDes = new TripleDESCryptoServiceProvider();
            tripleDes.Mode = CipherMode.CBC;
            // keySize is in bits: 192 gives a 24-byte key and 128 a 16-byte key; Triple DES
            // accepts no other key length and throws on assignment.
            tripleDes.Key = password.GetBytes(keySize / 8);
            // initVector needs at least 8 characters or Substring throws; characters past the
            // eighth are ignored.
            tripleDes.IV = Encoding.ASCII.GetBytes(initVector.Substring(0, 8));
            return tripleDes;
        }

        #endregion
    }
}
