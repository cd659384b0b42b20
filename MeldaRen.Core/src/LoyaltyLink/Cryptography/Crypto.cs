namespace MeldaRen.Core.LoyaltyLink.Cryptography
{
    using System;
    using System.Text;

    public class Crypto
    {
        #region Private Members

        // Creating the encryption key
        private static readonly byte[] CRYPT_KEY = Encoding.UTF8.GetBytes("CRYPT_KEY_PLACEHOLDER");
        // Creating the encryption exponent
        private static readonly byte[] CRYPT_EXPONENT = Encoding.UTF8.GetBytes("CRYPT_EXPONENT_PLACEHOLDER");
        // Craeting the encryption pass phrase
        private static readonly String CRYPT_PHRASE = "CRYPT_PHRASE_PLACEHOLDER_0000000";

        #endregion

        #region Ctor
        public Crypto()
        {

        }
        #endregion

        #region Static Methods

        /// <summary>
        /// This method requires the text 
        /// you want to encrypt as well as
        /// the crypto algorithm you want 
        /// to use. An unknown algorithm
        /// throws an ArgumentException.
        /// </summary>
        /// <param name="plainText">
        /// The text you want to encrypt
        /// </param>
        /// <param name="algorithmType">
        /// What encryption you want to use
        /// </param>
        /// <returns>
        /// A String containing the encrypted peice of text
        /// </returns>
        public static string Encryptor(string plainText, CryptoAlgorithmTypeEnum algorithmType)
        {
            #region Locals
            string retVal = string.Empty;
            #endregion

            switch (algorithmType)
            {
                #region Rndl128Sha1 Encryption

                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    {
                        retVal = Rijndael_SHA1_128.Encryptor(plainText,
                        Convert.ToString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE),
                        "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                        break;
                    }
                #endregion

                case CryptoAlgorithmTypeEnum.Rijndael:
                    {
                        retVal = Rijndael_SHA1_128.Encryptor(plainText,
                        Convert.ToString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE),
                        "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 256);
                        break;
                    }

                case CryptoAlgorithmTypeEnum.Tripple:
                    {
                        retVal = TrippleDES_SHA1.Encryptor(plainText,
                        Convert.ToString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE),
                        "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 192);
                        break;
                    }

                default:
                    {
                        throw new System.ArgumentException("No encryption algorithm selected");
                    }
            }
            return retVal;
        }
        /// <summary>
        /// This method requires the text you
        /// wish to dencrypt as well as what
        /// algorithm was used to encrypt the
        /// text (Rijndael when not given). An
        /// unknown algorithm throws an
        /// ArgumentException.
        /// </summary>
        /// <param name="cipherText">
        /// The text to be dencrypted
        /// </param>
        /// <param name="algorithmType">
        /// The algorithm to be used to decrypt
        /// </param>
        /// <returns>
        /// String containing decrypted text
        /// </returns>
        public static string Decryptor(string cipherText, CryptoAlgorithmTypeEnum algorithmType = CryptoAlgorithmTypeEnum.Rijndael)
        {
            #region Locals
            string retVal = string.Empty;
            #endregion

            switch (algorithmType)
            {
                #region Rndl128Sha1 Decryption

                case CryptoAlgorithmTypeEnum.Rijndael_SHA1_128:
                    {
                        retVal = Rijndael_SHA1_128.Decryptor(cipherText,
                        Convert.ToString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE),
                        "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 128);
                        break;
                    }
                #endregion

                case CryptoAlgorithmTypeEnum.Rijndael:
                    {
                        retVal = Rijndael_SHA1_128.Decryptor(cipherText,
                        Convert.ToString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE),
                        "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 256);
                        break;
                    }

                case CryptoAlgorithmTypeEnum.Tripple:
                    {
                        retVal = TrippleDES_SHA1.Decryptor(cipherText,
                        Convert.ToString(CRYPT_KEY), Convert.ToString(CRYPT_PHRASE),
                        "SHA1", 2, CRYPT_PHRASE.Substring(0, 16), 192);
                        break;
                    }

                default:
                    {
                        throw new System.ArgumentException("No encryption algorithm selected");
                    }
            }
            return retVal;
        }

        #endregion

    }
}
