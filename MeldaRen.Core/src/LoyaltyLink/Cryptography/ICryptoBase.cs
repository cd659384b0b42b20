namespace MeldaRen.Core.LoyaltyLink.Cryptography
{
    /// <summary>
    /// Interface for the base cryptography methods available in this library.
    /// Consists basic encryption and decryption handlers
    /// </summary>
    public interface ICryptoBase
    {
        /// <summary>
        /// Encryption using the Rijndael algorithm.
        /// </summary>
        /// <param name="plainText">Text to be encrypted</param>
        /// <param name="passPhrase">Password</param>
        /// <param name="saltValue">Salt string</param>
        /// <param name="hashAlgorithm">Hash Algorithm</param>
        /// <param name="passwordIterations">Number of iterotions</param>
        /// <param name="initVector">Vector</param>
        /// <param name="keySize">Key Size</param>
        /// <returns>Encrypted string</returns>
        string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);
        
        /// <summary>
        /// Decryption using the Rijndael algorithm
        /// </summary>
        /// <param name="cipherText">Encrypted Text</param>
        /// <param name="passPhrase">Password</param>
        /// <param name="saltValue">Salt string</param>        
        /// <param name="hashAlgorithm">Hash Algorithm</param>
        /// <param name="passwordIterations">Number of iterotions</param>
        /// <param name="initVector">Vector</param>
        /// <param name="keySize">Key Size</param>
        /// <returns>Decrypted string</returns>        
        string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);
    }
}
