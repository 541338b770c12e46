using System.Security.Cryptography;

namespace PRIDETIX.SqlRace.Common.Encryption
{
    internal static class EncryptionExtensions
    {
        /// <summary>
        /// Encrypts the specified value to encrypt using the key supplied
        /// </summary>
        /// <param name="valueToEncrypt">The value to encrypt.</param>
        /// <param name="encryptionKey">The encryption key.</param>
        /// <returns>A Base 64 encoded string</returns>
        public static string EncryptStringUsingKey(this string valueToEncrypt, string encryptionKey)
        {
            // Each call builds and disposes its own key and transforms.
            using (var encryption = new Encryption(encryptionKey))
            {
                return encryption.Encrypt(valueToEncrypt);
            }
        }

        /// <summary>
        /// Decrypts the encrypted value using the key provided.
        /// </summary>
        /// <param name="encryptedValue">The encrypted value.</param>
        /// <param name="encryptionKey">The encryption key.</param>
        /// <returns>A string</returns>
        public static string DecryptStringUsingKey(this string encryptedValue, string encryptionKey)
        {
            using (var decryption = new Encryption(encryptionKey))
            {
                return decryption.Decrypt(encryptedValue);
            }
        }

        /// <summary>
        /// Decrypts RDA flag
        /// </summary>
        /// <param name="encryptedFlag">Encrypted value</param>
        /// <param name="configSetId">Config set id</param>
        /// <param name="groupName">Group name</param>
        /// <returns>True for true, false for false</returns>
        public static bool DecryptRdaFlag(this string encryptedFlag, int configSetId, string groupName)
        {
            // A missing flag counts as true.
            if (string.IsNullOrEmpty(encryptedFlag))
            {
                return true;
            }

            try
            {
                // The key is configSetId followed by groupName, so 12 with "G" and 1 with "2G"
                // both give "12G".
                using (var encryption = new Encryption(configSetId + groupName))
                {
                    var decryptedFlag = encryption.Decrypt(encryptedFlag);

                    bool flagValue = false;
                    // Only the exact text "False" gives false; any other decrypted text, such as
                    // "false", gives true.
                    return decryptedFlag != flagValue.ToString();
                }
            }
            catch (CryptographicException)
            {
                // A flag that cannot be decrypted counts as true. Other exception types propagate.
                return true;
            }
        }
    }
}
