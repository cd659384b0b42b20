namespace MeldaRen.Core.Utilities
{
    using System;
    using EncryptionManager;

    /// <summary>
    /// Encrypt and decrypt
    /// </summary>
    public class Crypting
    {
        /// <summary>
        ///  Gets or sets a value CryptResultData
        /// </summary>
        public string CryptResultData
        {
            get;
            // Only EncryptMe and DecryptMe set the result.
            private set;
        }

        /// <summary>
        /// Gets or sets a value Success
        /// </summary>
        public bool Success
        {
            get;
            set;
        }

        /// <summary>
        /// constructor
        /// </summary>
        public Crypting()
        {
            CryptResultData = string.Empty;
            Success = false;
        }

        /// <summary>
        /// encrypt method
        /// </summary>
        /// <param name="plainText">string input to encrypt</param>
        /// <returns>crypting object</returns>
        public static Crypting EncryptMe(string plainText)
        {
            Crypting crypting = new Crypting();

            // Any failure is swallowed, and callers must check Success because the data is then
            // empty.
            try
            {
                crypting.CryptResultData = Crypto.Encryptor(plainText, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
                crypting.Success = true;
            }
            catch (Exception)
            {
                crypting.Success = false;
                crypting.CryptResultData = string.Empty;
            }

            return crypting;
        }

        /// <summary>
        /// decrypt method
        /// </summary>
        /// <param name="encryptedText">string input to decrypt</param>
        /// <returns>crypting object</returns>
        public static Crypting DecryptMe(string encryptedText)
        {
            Crypting crypting = new Crypting();

            // A wrong key or malformed input returns Success false rather than throwing.
            try
            {
                crypting.CryptResultData = Crypto.Decryptor(encryptedText, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
                crypting.Success = true;
            }
            catch (Exception)
            {
                crypting.Success = false;
                crypting.CryptResultData = string.Empty;
            }

            return crypting;
        }
    }
}
