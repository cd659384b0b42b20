using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Collections;
using System.Security;

namespace Meldaren.Cryptography
{
    public sealed class RSA_1024
    {
        #region encryption & decryption methods

        public static string EncryptorByKeyContainer(string plainText, string keyContainerName)
        {
            RSA_1024 cryptographyHelper = new RSA_1024();
            
            return cryptographyHelper.EncryptByKeyContainer(plainText, keyContainerName);
        }

        public static string DecryptorByKeyContainer(string cipherText, string keyContainerName)
        {
            RSA_1024 cryptographyHelper = new RSA_1024();

            return cryptographyHelper.DecryptByKeyContainer(cipherText, keyContainerName);
        }

        public static string EncryptorByKey(string plainText, string publicKey)
        {
            RSA_1024 cryptographyHelper = new RSA_1024();

            return cryptographyHelper.EncryptByKey(plainText, publicKey);
        }

        public static string DecryptorByKey(string cipherText, string privateKey)
        {
            RSA_1024 cryptographyHelper = new RSA_1024();

            return cryptographyHelper.DecryptByKey(cipherText, privateKey);
        }

        public string EncryptByKey(string plainText, string publicKey)
        {
            RSACryptoServiceProvider provider = GetEncryptProviderByKey(publicKey);
            return Encrypt(provider, plainText);
        }

        public string DecryptByKey(string cipherText, string privateKey)
        {
            RSACryptoServiceProvider provider = GetDecryptProviderByKey(privateKey);
            return Decrypt(provider, cipherText);
        }

        public string EncryptByKeyContainer(string plainText, string keyContainerName)
        {
            if (keyContainerName == null)
            {
                throw new ArgumentNullException("keyContainerName");
            }
            RSACryptoServiceProvider provider = GetProviderByKeyContainer(keyContainerName);
            return Encrypt(provider, plainText);
        }

        private string Encrypt(RSACryptoServiceProvider provider, string plainText)
        {
            // Here we get the maximun bytes perblock taht the algoritm can encrypt. this number minus 42 gives us the 
            // max message length that we can encrypt at a time. 
            // Because we will be using optimal asymetirc padding we reduce the maximun lenght 
            // by 42 bytes as this is the extra payload required but the padding (This also means we cant sign
            // arbitrary data, just messages) 
            int maxBytes = provider.KeySize / 8;

            byte[] bytesplaintext = GetBytesFromString(plainText);

            int maxMessageLength = maxBytes - 42;

            int msglength = bytesplaintext.Length;

            int messageCount = msglength / maxMessageLength;

            StringBuilder encryptedTextBuilder = new StringBuilder();

            for (int block = 0; block <= messageCount; block++)
            {
                //! in the current block is smaller than the max lenght just copy the remaining bytes
                byte[] encdata = new byte[msglength - maxMessageLength * block > maxMessageLength ? maxMessageLength : msglength - maxMessageLength * block];

                Buffer.BlockCopy(bytesplaintext, maxMessageLength * block, encdata, 0, encdata.Length);

                byte[] bytescrypt = provider.Encrypt(encdata, true);

                // really well explained: http://support.microsoft.com/kb/322371
                Array.Reverse(bytescrypt);

                encryptedTextBuilder.Append(Convert.ToBase64String(bytescrypt));
            }

            return encryptedTextBuilder.ToString();
        }

        public string DecryptByKeyContainer(string cipherText, string keyContainerName)
        {
            if (keyContainerName == null)
            {
                throw new ArgumentNullException("keyContainerName");
            }
            RSACryptoServiceProvider provider = GetProviderByKeyContainer(keyContainerName);
            return Decrypt(provider, cipherText);
        }

        private string Decrypt(RSACryptoServiceProvider provider, string cipherText)
        {
            // Keylength is expresed in bits. 
            int keyLength = provider.KeySize;

            // We determine how many bytes we have to read at once and convert then from 
            // base64 and split that base64 message block.
            // Have to rememmber tht base64 takes 3 bytes and converts them into 4 
            // The fixinit of +4 if the mod of is not zera, comes from the same rule. Because 3 bytes 
            // become 4 we need to get the aproximate block that will split the base64 into ok encoding boudary and the 
            // closes longer block will give us the 4 
            int encryptedblocklength = (keyLength / 8 % 3 != 0) ? (((keyLength / 8 / 3) * 4) + 4) : ((keyLength / 8 / 3) * 4);

            // We determine when many blocks we will have to read.
            int blockcount = cipherText.Length / encryptedblocklength;

            ArrayList bytes = new ArrayList();

            for (int block = 0; block < blockcount; block++)
            {
                //! Convert base64 string block to byte array
                byte[] encryptedbytes = Convert.FromBase64String(cipherText.Substring(encryptedblocklength * block, encryptedblocklength));

                // really well explained: http://support.microsoft.com/kb/322371
                Array.Reverse(encryptedbytes);

                //! Add the decryptedbytes to the list
                bytes.AddRange(provider.Decrypt(encryptedbytes, true));
            }

            return GetStringFromBytes(bytes.ToArray(typeof(byte)) as byte[]);
        }

        public string GetStringFromBytes(byte[] bytes)
        {
            return Encoding.UTF32.GetString(bytes);
        }

        public byte[] GetBytesFromString(string text)
        {
            return Encoding.UTF32.GetBytes(text);
        }

        private RSACryptoServiceProvider GetProviderByKeyContainer(string keyContainerName)
        {
            return keyContainerName == null ? null : new RSACryptoServiceProvider(new CspParameters { KeyContainerName = keyContainerName });
        }

        private RSACryptoServiceProvider GetEncryptProviderByKey(string key)
        {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();

            provider.FromXmlString(key);

            return provider;
        }

        private RSACryptoServiceProvider GetDecryptProviderByKey(string key)
        {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();

            provider.FromXmlString(key);

            return provider;
        }

        #endregion
    }
}
