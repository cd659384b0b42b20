namespace MeldaRen.Cryptography.LoyaltyLink.Cryptography
{
    /// <summary>
    /// what a crypto base implementation has to look like
    /// </summary>
    public interface ICryptoBase
    {
        /// <summary>
        /// Encrypt and Decrypt share one parameter order, so one settings set can feed both.
        /// </summary>
        string Encrypt(string plainText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);
        string Decrypt(string cipherText, string passPhrase, string saltValue, string hashAlgorithm, int passwordIterations, string initVector, int keySize);        
    }
}
