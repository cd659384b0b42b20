using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;


namespace Meldaren.Cryptography
{
    public sealed class RSA_PPK
    {
        private const string exponent = "wKqrnXNqr9nADuTBoUv2kQ==";
        private const string modulus = "wCBlqJnXG6Q0RcgDs9HTXL6t0XY3dD0QuxE5q8bUbjG4Ty1ghkZDPSKMLA6POiRABYu0h1nLhO96VyvyqhfEr5UiPo+K9UFgJ9aZ4P7UNLQCnD0h9vv5acfdHRT3PQ7QBBpAwY6hhJp4uxgx0MyLX716jCiFqGp3s+IAd1GqbmZegAHd1gzb4qJUgoBrbK5lht/0fv/Oa7RRuVfRrVll2Uwpme6j4wpAsO3+6XG3bDE=";

        private const string p = "V6NyVheT6ttnzfD+IRdp32ekcnsYT3XelOdE0UywbRSGsFXHNQTFl/26wFNhctGIpehDSiVLsRfNyZl6eTV1R53alaWemMGBb7hDMk2+5Zl4N0tZF82fpL5k8y/7BML4";
        private const string q = "umEsOv2soFkrVRURC2p4NxzZSuCjxJkyyVlggarIzW2w+KF9FCnb2o15x9u9Gwpn9zi3CfWmb4Y2aOdXZghvvS7miYVfNSk1Xc2nHpywmx2dWJfk1Ccu2/0VWr/2wq7M";
        private const string dp = "T+ndSPLO1v57qMgkBBLQrwuydmzHMiaYq4wiE5n8wWdrQ9TLv9ZOmvMKeVSyNfGRcsB0DtQfe6uB8+D1IBQZg4RTzwYNYKTJ8ZmYl7kJvNOMsR6cuLUfXWeXyYzDNq6+";
        private const string dq = "exUyJ92OobQdNaglGJRVyOd98hlCybMIGWpwSTsRePWrduCdYDJGSL1De87qPxAKAhrBZefu+Xp0nes7JwM4qlU8OrppfBKiWFFT/8Fl4WDI7ZGYguuJAWYKBpE1XqtZ";
        private const string inverseQ = "9yQwo19Sr0uUfXOLXSXpi+tiqPapoMYxzsVs+o5aSXKmrW3F1dpBIhpPT+iv0wkbJ+eWeNwUuKsofmN1H8KNFQF5x98BrQtN8pZcsezT6/jiYetMmx/SoX4QsNGuwFI+";
        private const string d = "NG3DAnQorue3AQgliutAUnbpfj8cVq4+QHvoRyPH1kzS5QhCyGi+GlHk8tWlTSGo4wFavnv9ujaTEgCrVCnzRB5CDdDjohtPOwBijo/dZXqMG33o9PH7oMd4x3Rn0bxV7UMdcXwblf/S9sM3lnZKWXLyD3RSn/i72U1euunFLcfD1ZCPOn7t3Fm0y4wrsragFZwYYDUMtDL2V/E0iknQEhCglzCprz86bIrgZEuCHoQ=";

        
        public string GetPublicKey_Xml()
        {
            return GetPublicKey();
        }

        public RSAParameters GetPublicKey_RSAParameters()
        {
            string key = GetPublicKey();
            RSAParameters? encryptKey = DeserialiseKey(key);
            if (encryptKey != null)
            {
                return (RSAParameters)encryptKey;
            }
            else
            {
                return new RSAParameters();
            }
        }

        public string GetPublicKey_OpenSSL()
        {
            string key = GetPublicKey();
            return GetPublicKey_OpenSSL(key);
        }

        public string GetPublicKey_OpenSSL(string publicKey)
        {
            RSAParameters? encryptKey = DeserialiseKey(publicKey);
            if (encryptKey != null)
            {
                StringBuilder pem = new StringBuilder();
                pem.Append("-----BEGIN PUBLIC KEY-----");
                pem.Append("\n");

                // ASN.1 header for minimalistic public key PEM file format
                List<byte> asn1Prefix = new List<byte>();
                asn1Prefix.AddRange(new byte[] { 0x30, 0x81, 0x9F, 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86 });
                asn1Prefix.AddRange(new byte[] { 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00, 0x03, 0x81, 0x8D, 0x00, 0x30, 0x81, 0x89, 0x02, 0x81, 0x81, 0x00});
                asn1Prefix.AddRange(encryptKey.Value.Modulus);
                asn1Prefix.AddRange(new byte[] { 0x02, 0x03});
                asn1Prefix.AddRange(encryptKey.Value.Exponent);

                // create Base64-encoded string from DER bytes
                string publicKeyBase64 = System.Convert.ToBase64String(asn1Prefix.ToArray());
                int publicKeyBase64Len = publicKeyBase64.Length;

                // openssl PEM file format says to chunk out the file into 64 character blocks
                for (int cpos = 0; cpos < publicKeyBase64Len; cpos += 64)
                {
                    int cchar = publicKeyBase64Len - cpos;
                    if (cchar > 64)
                    {
                        cchar = 64;
                    }
                    pem.Append(publicKeyBase64.Substring(cpos, cchar));
                    pem.Append("\n");
                }

                pem.Append("-----END PUBLIC KEY-----");
                pem.Append("\n");

                return pem.ToString();
            }
            return null;
        }

        internal string Encryptor(string plainText, string encryptionKey)
        {
            string cipherString = null;

            if (plainText != null)
            {
                //encrypt with public key
                if (String.IsNullOrEmpty(encryptionKey))
                {
                    encryptionKey = GetPublicKey();
                }

                RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider();
                RSAParameters? encryptKey = DeserialiseKey(encryptionKey);

                if (encryptKey != null)
                {
                    Rsa.ImportParameters((RSAParameters)encryptKey);

                    //encrypt the data using RSA encryption with PKCS#1 v1.5 padding
                    //the data is encrypted block by block, each block giving
                    //a cipher block the length of the key

                    //When decrypting the information must be decrypted in the same block size as well
                    //and reconstructed in the correct order in order to be of any use.

                    byte[] clearBytes = Encoding.UTF8.GetBytes(plainText);
                    int clearByteLen = clearBytes.Length;

                    int pos = 0;
                    int outputLen = 117;       // RSA in blocks of 128 bytes use PKCS#1 v1.5 padding
                                            // which takes at least 11 bytes, leaving
                                            // us 117 bytes of data to encrypt
                    int size = clearByteLen;
                    if (size > outputLen)
                    {
                        size = outputLen;
                    }
                    List<byte> encryptedBytes = new List<byte>();

                    while (size > 0 || encryptedBytes.Count == 0)
                    {
                        byte[] clonebyteArray = new byte[size];
                        //reconstruct the encrypted byte array block by block

                        Array.Copy(clearBytes, pos, clonebyteArray, 0, size);

                        //determines whether OAEP padding is used or not. Set to fALSE
                        byte[] encryptPart = Rsa.Encrypt(clonebyteArray, false);                //not to use OAEP padding

                        encryptedBytes.AddRange(encryptPart);

                        pos += outputLen;
                        size = clearByteLen - pos;

                        if (size > outputLen)
                        {
                            size = outputLen;
                        }
                    }

                    //convert the encrypted byte array to a string
                    cipherString = Convert.ToBase64String(encryptedBytes.ToArray());
                }
                else
                {
                    throw new Exception(GetMessage(encryptionKey));
                }
            }
            return cipherString;
        }
              
        internal string Decryptor(string cipherText, string decryptKey)
        {
            string plainString = null;
            if (cipherText != null)
            {
                //If no key is passed in for decryption then all decryption
                //will be performed with our own PPK
                if (String.IsNullOrEmpty(decryptKey))
                {
                    decryptKey = GetPrivateKey();
                }

                //decrypt the message with a private key
                RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider();

                //decrypt Key contains the (rsa) private key params
                RSAParameters? deSecuredPrivateImportParams = DeserialiseKey(decryptKey);

                if (deSecuredPrivateImportParams != null)
                {
                    //the decryption key is passed in as an RSAParameter
                    Rsa.ImportParameters((RSAParameters)deSecuredPrivateImportParams);

                    //convert the cipher text back to a byte array
                    byte[] cipherBytes = Convert.FromBase64String(cipherText);

                    //ensure the decryption performed in the same bit block size as the encryption
                    int cipherBytesLen = cipherBytes.Length;
                    int pos = 0;
                    int outputLen = 256 / 2;
                    int size = cipherBytesLen;
                    if (size > outputLen)
                    {
                        size = outputLen;
                    }
                    List<byte> decryptedBytes = new List<byte>();

                    while (size > 0)
                    {
                        byte[] clonebyteArray = new byte[size];                         //reconstruct the decrypted byte array

                        Array.Copy(cipherBytes, pos, clonebyteArray, 0, size);

                        byte[] decryptPart = Rsa.Decrypt(clonebyteArray, false);

                        decryptedBytes.AddRange(decryptPart);

                        pos += outputLen;
                        size = cipherBytesLen - pos;

                        if (size > outputLen)
                        {
                            size = outputLen;
                        }
                    }

                    // Convert decrypted byte array back to a string.
                    
                    plainString = Encoding.UTF8.GetString(decryptedBytes.ToArray());
                }
                else
                {
                    throw new Exception(GetMessage(decryptKey));
                }
            }
            return plainString;
        }

        private string GetMessage(string encryptionKey)
        {
            if (encryptionKey != null)
            {
                int pos = 4;
                if (encryptionKey.Length < 4)
                {
                    pos = encryptionKey.Length;
                }
                return String.Format("Could not deserialise key beginnning: {0}", encryptionKey.Substring(0, pos));
            }
            return "Could not deserialise null key";
        }
     
        private string GetPublicKey()
        {
            string xmlKey = null;

            xmlKey = String.Format("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<RSAParameters xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <Exponent>{0}</Exponent>\r\n  <Modulus>{1}</Modulus>\r\n</RSAParameters>", SimpleDecrypt(exponent), SimpleDecrypt(modulus));
            return xmlKey;
        }

        private string SimpleDecrypt(string cipherText)
        {
            return MeldaRen.Cryptography.LoyaltyLink.Cryptography.Crypto.Decryptor(cipherText, MeldaRen.Cryptography.LoyaltyLink.Cryptography.CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
        }

        private string GetPrivateKey()
        {
            return String.Format("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<RSAParameters xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <Exponent>{0}</Exponent>\r\n  <Modulus>{1}</Modulus>\r\n  <P>{2}</P>\r\n  <Q>{3}</Q>\r\n  <DP>{4}</DP>\r\n  <DQ>{5}</DQ>\r\n  <InverseQ>{6}</InverseQ>\r\n  <D>{7}</D>\r\n</RSAParameters>", SimpleDecrypt(exponent), SimpleDecrypt(modulus),SimpleDecrypt(p), SimpleDecrypt(q), SimpleDecrypt(dp), SimpleDecrypt(dq), SimpleDecrypt(inverseQ), SimpleDecrypt(d));
        }

        private RSAParameters? DeserialiseKey(string decryptKey)
        {
            // While this may seem to be an inefficient way to extract the params from the XML string coming in,
            // it is nonetheless quite reliable in that your data gets deserialised to objects and given the size
            // of the keys, the overhead to do this is quite minimal
            try
            {
                RSAParameters rsaDecryptParams = new RSAParameters();   
                using (StringReader sr = new StringReader(decryptKey))
                using (XmlReader xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    XmlSerializer xs = new XmlSerializer(rsaDecryptParams.GetType());
                    rsaDecryptParams = (RSAParameters)xs.Deserialize(xr);
                }
                return rsaDecryptParams;
            }
            catch(Exception)
            {
                return null;
            }
        }
    }        
}
