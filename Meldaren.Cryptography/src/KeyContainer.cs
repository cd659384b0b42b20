/*
 * Manages named RSA key containers in the Windows crypto service provider. Containers are created,
 * and accounts granted access to them, through the .NET Framework aspnet_regiis tool. Keys are
 * generated, imported, exported, tested for and deleted through RSACryptoServiceProvider. Exports
 * are either plain XML with private parameters or that XML encrypted with Crypto's default
 * Rijndael_SHA1_128 key. Create, grant and generate calls pass CheckIsPermitted first.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Runtime.InteropServices;
using MeldaRen.Cryptography.LoyaltyLink.Cryptography;

namespace Meldaren.Cryptography
{
    [ComVisible(false)]
    public class KeyContainer
    {
        private const int SUCCESS = 0;
        private const string framework64Directory = @"C:\Windows\Microsoft.NET\Framework64\v2.0.50727";
        private const string frameworkDirectory = @"C:\Windows\Microsoft.NET\Framework\v2.0.50727";
        private const int KEY_SIZE = 1024;

        /// <summary>
        /// When false, DeleteKey asks CheckIsPermitted for Delete, which always throws, so deletion
        /// needs this set to true.
        /// </summary>
        public bool IsDeleteAllowed { get; set; }

        public bool ImportKey(string keyContainerName, string xml)
        {
            // Opens the container, creating it if absent. FromXmlString replaces its key, and
            // PersistKeyInCsp keeps the imported key stored in the container.
            RSACryptoServiceProvider provider = GetProvider(keyContainerName, false);
            provider.FromXmlString(xml);
            provider.PersistKeyInCsp = true;
            return true;
        }

        public string ExportKey(string keyContainerName)
        {
            // Requires an existing key, otherwise the constructor throws. Passing true includes
            // the private parameters, which the archivable flag set in GetProvider permits.
            RSACryptoServiceProvider provider = GetProvider(keyContainerName, true);
            return provider.ToXmlString(true);
        }

        public string ExportKeyWithEncryption(string keyContainerName)
        {
            // Uses the machine key store, as ImportKeyWithDecryption does, so the two address the
            // same store as each other.
            RSACryptoServiceProvider provider = GetProviderWithMachineKey(keyContainerName);

            return MeldaRen.Cryptography.LoyaltyLink.Cryptography.Crypto.Encryptor(provider.ToXmlString(true), CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
        }

        public bool ImportKeyWithDecryption(string keyContainerName, string encryptedXml)
        {
            RSACryptoServiceProvider provider = GetProviderWithMachineKey(keyContainerName);
            string xml = MeldaRen.Cryptography.LoyaltyLink.Cryptography.Crypto.Decryptor(encryptedXml, CryptoAlgorithmTypeEnum.Rijndael_SHA1_128);
            provider.FromXmlString(xml);
            provider.PersistKeyInCsp = true;
            return true;
        }

        public bool CheckKeyContainerExists(string keyContainerName)
        {
            bool result = false;
            try
            {
                // Relies on the UseExistingKey constructor throwing when the container has no key.
                // Any exception, access errors included, reads as not existing.
                GetProviderWithExistingKey(keyContainerName);
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        public bool CreateKeyContainer(string keyContainerName, string[] authorisedUsers)
        {
            CheckIsPermitted(AccessLevel.Generate);

            bool result = false;
            // Success means the tool exited with zero. A failed grant returns false at once,
            // leaving the container and any earlier grants in place; a null user list only creates
            // the container.
            if (CreateContainer(keyContainerName) == SUCCESS)
            {
                result = true;
                if (authorisedUsers != null)
                {
                    foreach (string authorisedUser in authorisedUsers)
                    {
                        if (GrantContainerAccess(keyContainerName, authorisedUser) != SUCCESS)
                        {
                            return false;
                        }
                    }
                }
            }
            return result;
        }

        public bool GrantKeyContainerAccess(string keyContainerName, string[] authorisedUsers)
        {
            CheckIsPermitted(AccessLevel.Generate);

            // A null list grants nothing and still returns true. As in CreateKeyContainer, the
            // first nonzero exit stops the loop.
            if (authorisedUsers != null)
            {
                foreach (string authorisedUser in authorisedUsers)
                {
                    if (GrantContainerAccess(keyContainerName, authorisedUser) != SUCCESS)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool DeleteKey(string keyContainerName)
        {
            if (!IsDeleteAllowed)
            {
                CheckIsPermitted(AccessLevel.Delete);
            }
            return DeleteKeyFromContainer(keyContainerName);
        }

        public bool GenerateKey(string keyContainerName)
        {
            CheckIsPermitted(AccessLevel.Generate);
            return GenerateCryptoKey(keyContainerName);
        }

        private void CheckIsPermitted(AccessLevel accessLevels)
        {
            // Throws only when the requested level includes the Delete flag; any other level
            // returns without effect.
            if ((accessLevels & AccessLevel.Delete) == AccessLevel.Delete)
            {
                throw new Exception("You don't want to do that! Never delete the key container or you've lost all your data forever. Alex Sample 2012-08-28");
            }
        }

        private int GrantContainerAccess(string keyContainerName, string authorisedUser)
        {
            string frameworkDirectory = GetFrameworkDirectory();
            string cmdLine = string.Format(@"{0}\{1}", frameworkDirectory, "aspnet_regiis.exe");
            // The -pa switch grants the account access to the named container. Each value is
            // escaped and quoted so that spaces or quotes stay inside one argument.
            string parms = string.Format(@"-pa ""{0}"" ""{1}"" ", EscapeArgument(keyContainerName), EscapeArgument(authorisedUser));
            return ExecuteCmdLine(cmdLine, parms);
        }

        private int CreateContainer(string keyContainerName)
        {
            string frameworkDirectory = GetFrameworkDirectory();
            string cmdLine = string.Format(@"{0}\{1}",frameworkDirectory, "aspnet_regiis.exe");
            // The -pc switch creates the container and -exp marks its key exportable.
            string parms = string.Format(@"-pc ""{0}"" -exp", EscapeArgument(keyContainerName));
            return ExecuteCmdLine(cmdLine, parms);
        }

        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            // Escape quotes and the backslashes before them so the value stays one quoted argument
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            // Doubles trailing backslashes so they do not escape the caller's closing quote: dir\
            // becomes dir\\. Null or empty input yields an empty quoted argument.
            return Regex.Replace(escaped, @"(\\+)$", @"$1$1");
        }

        private string GetFrameworkDirectory()
        {
            string frameworkDirectory = KeyContainer.frameworkDirectory;
            if(Directory.Exists(framework64Directory))
            {
                frameworkDirectory = framework64Directory;
            }
            return frameworkDirectory;
        }

        private int ExecuteCmdLine(string cmdLine, string parms)
        {
            Process p = new Process();
            p.StartInfo.FileName = cmdLine;
            p.StartInfo.Arguments = parms;
            p.Start();
            // Blocks the caller, polling every 250 ms with no timeout; callers compare the exit
            // code with SUCCESS.
            while (!p.HasExited)
            {
                Thread.Sleep(250);
            }
            return p.ExitCode;
        }

        private bool DeleteKeyFromContainer(string keyContainerName)
        {
            RSACryptoServiceProvider provider = GetProvider(keyContainerName, true);
            // Turning persistence off before Clear removes the key from the container; GetProvider
            // with true throws first if there is no key.
            provider.PersistKeyInCsp = false;
            provider.Clear();
            return true;
        }

        private bool GenerateCryptoKey(string keyContainerName)
        {
            // The provider is created only for its side effect: without UseExistingKey, the
            // constructor stores a new KEY_SIZE key if the container has none.
            RSACryptoServiceProvider provider = GetProvider(keyContainerName, false);
            return true;
        }

        private RSACryptoServiceProvider GetProvider(string keyContainerName, bool useExistingKey)
        {
            CspParameters cspParameters = new CspParameters();
            cspParameters.KeyContainerName = keyContainerName;
            if (useExistingKey)
            {
                cspParameters.Flags = CspProviderFlags.UseExistingKey;
            }
            // UseArchivableKey is always added, so keys created here can be exported with their
            // private parameters.
            cspParameters.Flags = cspParameters.Flags | CspProviderFlags.UseArchivableKey;
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider(KEY_SIZE, cspParameters);
            return provider;
        }

        private RSACryptoServiceProvider GetProviderWithExistingKey(string keyContainerName)
        {
            CspParameters cspParameters = new CspParameters();
            cspParameters.KeyContainerName = keyContainerName;
            cspParameters.Flags = CspProviderFlags.UseExistingKey;
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider(KEY_SIZE, cspParameters);
            return provider;
        }

        private RSACryptoServiceProvider GetProviderWithMachineKey(string keyContainerName)
        {
            CspParameters cspParameters = new CspParameters();
            cspParameters.KeyContainerName = keyContainerName;
            cspParameters.Flags = CspProviderFlags.UseMachineKeyStore;
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider(KEY_SIZE, cspParameters);
            return provider;
        }
    }
}
