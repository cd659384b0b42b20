using EncryptionManagerObject;

namespace MeldaRen.Core.LoyaltyLink.Cryptography
{
    /// <summary>
    /// This is currently the only algorithm choice, so every call passes this value.
    /// </summary>
    public enum CryptoAlgorithmTypeEnum
    {
        Rijndael_SHA1_128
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
