/*
 * Declares a combinable access-rights flag set and an IDispatch COM interface for encrypting and
 * decrypting strings by algorithm, optionally with a caller-supplied key and phrase.
 */
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;
using System;
using System.Runtime.InteropServices;

namespace Meldaren.Cryptography
{
    /// <summary>
    /// Each member is its own bit, so rights combine with OR: Read | Write gives 0x3.
    /// </summary>
    [ComVisible(false)]
    [Flags]
    public enum AccessLevel
    {
        None = 0x0,
        Read = 0x1,
        Write = 0x2,
        Delete = 0x4,
        Generate = 0x8
    }

    [Guid("EB833301-C933-4694-B08C-4B2E80629E92")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICrypto    
    {
        /// <summary>
        /// Late-bound callers can rely on these dispatch numbers, so renumbering may break them.
        /// </summary>
        [DispId(1)]
        String Encryptor(String plainText, CryptoAlgorithmTypeEnum algorithmType);

        [DispId(2)]
        String Decryptor(String cipherText, CryptoAlgorithmTypeEnum algorithmType);


        [DispId(3)]
        String EncryptorWithKey(String plainText, String encryptKey, String encryptPhrase, CryptoAlgorithmTypeEnum algorithmType);

        [DispId(4)]
        String DecryptorWithKey(String cipherText, String decryptKey, String decryptPhrase, CryptoAlgorithmTypeEnum algorithmType);

        [DispId(5)]
        int GetDay();
    }
}
