namespace MeldaRen.Core.LoyaltyLink.Cryptography
{
    public class CryptoHelper
    {
        #region Static Methods

        /// <summary>
        ///Use this to dencrypt text rather than the crypto class
        /// </summary>
        /// <param name="text">
        /// The encrypted text you pass
        /// </param>
        /// <returns>
        /// A string containing the decrypted text
        /// </returns>
        public static string DecryptText(string text)
        {
            // Must use the same algorithm as EncryptText, or text that EncryptText produced can no
            // longer be decrypted.
            return Crypto.Decryptor(text, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
        }
        /// <summary>
        /// Use this to encrypt text rather than the crypto class
        /// </summary>
        /// <param name="text">
        /// The text you would like to be encrypted
        /// </param>
        /// <returns>
        /// A string containing the encrypted text
        /// </returns>
        public static string EncryptText(string text)
        {
            // Must match DecryptText's algorithm, or the encrypted text cannot be read back.
            return Crypto.Encryptor(text, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
        }

        #endregion


    }
}
