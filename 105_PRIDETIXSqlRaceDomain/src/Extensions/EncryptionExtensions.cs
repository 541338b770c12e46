/*
 * String extensions that encrypt or decrypt a value with a given key. Each call creates its own
 * Encryption object and disposes it once the result is returned.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions
{
    using PRIDETIX.SqlRace.Domain.Infrastructure.Encryption;

    internal static class EncryptionExtensions
    {
        public static string EncryptStringUsingKey(this string valueToEncrypt, string encryptionKey)
        {
            // A fresh instance per call means no key state is shared between calls.
            using (var encryption = new Encryption(encryptionKey))
            {
                return encryption.Encrypt(valueToEncrypt);
            }
        }

        public static string DecryptStringUsingKey(this string encryptedValue, string encryptionKey)
        {
            using (var encryption = new Encryption(encryptionKey))
            {
                return encryption.Decrypt(encryptedValue);
            }
        }
    }
}
