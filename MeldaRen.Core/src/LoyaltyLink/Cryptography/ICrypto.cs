namespace MeldaRen.Core.LoyaltyLink.Cryptography
{
    /// <summary>
    /// Algorithm choices of Crypto. Encryptor and Decryptor must be given the same value.
    /// </summary>
    public enum CryptoAlgorithmTypeEnum
    {
        Rijndael_SHA1_128,

        // Rijndael with a 256-bit key; the default of Crypto.Decryptor
        Rijndael,

        // Triple DES with a 192-bit key
        Tripple
    }

    public interface ICrypto
    {
        /// <summary>
        /// The algorithm is passed on each call, so Encryptor and Decryptor must be given the same
        /// value.
        /// </summary>
        string Encryptor(string plainText, CryptoAlgorithmTypeEnum algorithmType) ;
        
        string Decryptor(string cipherText, CryptoAlgorithmTypeEnum algorithmType) ;
    }
}
