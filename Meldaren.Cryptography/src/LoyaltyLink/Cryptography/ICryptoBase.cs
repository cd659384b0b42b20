namespace MeldaRen.Cryptography.LoyaltyLink.Cryptography
{
    /// <summary>
    /// This is the ICryptoBase Interface.
    /// It is used to set the 
    ///   base encryption/decryption methods
    /// </summary>
    interface ICryptoBase
    {
        /// <summary>
        /// Decrypt needs the same phrase, salt, hash, iterations, IV and key size that Encrypt
        /// used.
        /// </summary>
        string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);

        string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize); 
    }
}
