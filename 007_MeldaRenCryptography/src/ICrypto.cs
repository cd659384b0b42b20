using MeldaRen.Cryptography.LoyaltyLink.Cryptography;

namespace Meldaren.Cryptography
{
    public interface ICrypto
    {
        int GetDay();
        string Encryptor(string plainText, CryptoAlgorithmTypeEnum algorithmType);
        string Decryptor(string cipherText, CryptoAlgorithmTypeEnum algorithmType);
        string EncryptorWithKey(string plainText, string encryptKey, string encryptPhrase, CryptoAlgorithmTypeEnum algorithmType);
        string DecryptorWithKey(string cipherText, string decryptKey, string decryptPhrase, CryptoAlgorithmTypeEnum algorithmType);
    }
}
