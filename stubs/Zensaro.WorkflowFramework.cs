// Stand-in for the maker's Zensaro.WorkflowFramework library, which no registry serves: the
// application's DI container, the password encryption and the settings helpers that this library
// calls.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Unity;
using Zensaro.Common.Data.Configurations;

namespace Zensaro.WorkflowFramework
{
    /// <summary>
    /// The application-wide container, where the program registers the logger.
    /// </summary>
    public static class DIContainer
    {
        private static readonly IUnityContainer container = new UnityContainer();

        public static IUnityContainer Container
        {
            get { return container; }
        }

        public static T Resolve<T>(string name)
        {
            return container.Resolve<T>(name);
        }
    }

    /// <summary>
    /// AES with a key fixed in this stand-in. The cipher text is the Base64 form of a random IV
    /// followed by the encrypted UTF-8 bytes.
    /// </summary>
    public static class Encryption
    {
        private static readonly byte[] key = Encoding.UTF8.GetBytes("StandInKeyForProxyPasswords-256b");

        public static string Encrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(plainText);
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                {
                    byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    byte[] result = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(result);
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }
    }

    public static class UtilitiesHelper
    {
        /// <summary>
        /// Reads the key LibraryPathIsConfigurable (true/false) from the system configuration file.
        /// Returns false when the file or the key can't be read.
        /// </summary>
        public static bool LibraryPathIsConfigurable(string systemConfigurationFile, out bool configurable)
        {
            configurable = false;
            try
            {
                IConfigurationAccess access = ConfigurationAccess.GetConfigurationInstance(
                    systemConfigurationFile, false);
                configurable = Boolean.Parse(access.GetValue("LibraryPathIsConfigurable"));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Windows ACL grants have no counterpart here: read/write access is proven by creating and
        /// deleting a probe file in the folder. Throws when that fails.
        /// </summary>
        public static void AddUserDirectoryReadWriteAccess(string directory)
        {
            string probeFile = Path.Combine(directory, Path.GetRandomFileName());
            File.WriteAllText(probeFile, String.Empty);
            File.Delete(probeFile);
        }

        /// <summary>
        /// As AddUserDirectoryReadWriteAccess, but returns false instead of throwing.
        /// </summary>
        public static bool AddUserDirectoryReadWriteOnlyAccess(string directory)
        {
            try
            {
                AddUserDirectoryReadWriteAccess(directory);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
