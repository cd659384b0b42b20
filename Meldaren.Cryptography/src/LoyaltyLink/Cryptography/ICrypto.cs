namespace MeldaRen.Cryptography.LoyaltyLink.Cryptography
{
    public enum CryptoAlgorithmTypeEnum
    {
        //Rijndael is the official USA AES - see http://en.wikipedia.org/wiki/Advanced_Encryption_Standard
        //Rijndael allows for variable block size of 128, 192 or 256 bits and key size of 128, 192 or 256 bits.
        Rijndael_SHA1_128 = 0,

        //Although named RSA, this type of cryptography is based on 
        //Asymmetric encryption well proven.
        //see http://msdn.microsoft.com/en-us/library/system.security.cryptography.rsacryptoserviceprovider.aspx
        RSA_1024 = 1,

        //Products public private key cryptography
        //removes the need to generate key pairs used for encryption/decryption
        RSA_PPK = 2,
               
        AES_256 = 3,

        //Names the installer libraries (013, 016) use for the stored database and service passwords;
        //one DBPASSWORD is read under DES3 and Simple256Aes alike, so they are the one symmetric algorithm here
        Rijndael = Rijndael_SHA1_128,
        DES3 = Rijndael_SHA1_128,
        Simple256Aes = Rijndael_SHA1_128,
        AES = Rijndael_SHA1_128,
        //Names the access-control web service (001) uses for the passwords and tokens it passes on
        RijndaelSHA = Rijndael_SHA1_128,
        TripleDES = DES3
    }

    /// <summary>
    /// Common fields required for encrypting and decrypting
    /// </summary>
    public interface ICrypto
    {
        /// <summary>
        /// Used to encyrpt clear text data
        /// </summary>
        /// <param name="plainText">the data to encrypt</param>
        /// <param name="algorithmType">the type of encryption being employed</param>
        string Encryptor(string plainText, CryptoAlgorithmTypeEnum algorithmType);
                
        /// <summary>
        /// Used to decrypt cypher text data
        /// </summary>
        /// <param name="cipherText">the data to decrypt</param>
        /// <param name="algorithmType">the type of encryption being employed</param>
        string Decryptor(string cipherText, CryptoAlgorithmTypeEnum algorithmType);
    }
}
