/*
 * Encrypts strings to Base64 text and back with Triple DES in ECB mode and PKCS7 padding. The key
 * is the MD5 hash of the UTF-8 bytes of a string or of a Guid's string form. Each constructor
 * builds one encryptor and one decryptor that every later Encrypt and Decrypt call reuses. Errors
 * from either direction are rethrown as CryptographicException carrying the original message.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Encryption
{
    internal class Encryption : IDisposable
    {
        private readonly TripleDESCryptoServiceProvider cryptoTDES;
        private readonly ICryptoTransform decryptor;
        private readonly ICryptoTransform encryptor;

        public Encryption(string key)
        {
            var encoder = new UTF8Encoding();
            var md5 = new MD5CryptoServiceProvider();

            // MD5 gives 16 bytes, which Triple DES accepts as a two-part 128-bit key, so any key
            // string length works.
            var keyHash = md5.ComputeHash(encoder.GetBytes(key));
            cryptoTDES = new TripleDESCryptoServiceProvider
            {
                Key = keyHash,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            encryptor = cryptoTDES.CreateEncryptor();
            decryptor = cryptoTDES.CreateDecryptor();
            md5.Clear();
        }

        public Encryption(Guid key)
        {
            var encoder = new UTF8Encoding();
            var md5 = new MD5CryptoServiceProvider();

            // Two Encryption objects made from the same Guid get the same key as long as its
            // string form is unchanged.
            var keyHash = md5.ComputeHash(encoder.GetBytes(key.ToString()));
            cryptoTDES = new TripleDESCryptoServiceProvider
            {
                Key = keyHash,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.PKCS7
            };

            encryptor = cryptoTDES.CreateEncryptor();
            decryptor = cryptoTDES.CreateDecryptor();
            md5.Clear();
        }

        private bool Disposed { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // A repeated Dispose call does nothing.
            if (Disposed)
            {
                return;
            }

            if (disposing)
            {
                cryptoTDES.Clear();
            }

            Disposed = true;
        }

        public string Encrypt(string message)
        {
            byte[] results;

            try
            {
                var utf8 = new UTF8Encoding();
                var utf8Bytes = utf8.GetBytes(message);
                // Padding rounds the output up to the next 8-byte block: a 5-byte message gives 8
                // bytes, an 8-byte message gives 16, and an empty one gives 8.
                results = encryptor.TransformFinalBlock(utf8Bytes, 0, utf8Bytes.Length);
            }
            catch (Exception e)
            {
                throw new CryptographicException(string.Format("Error encrypting data. Error: {0}", e.Message));
            }

            return Convert.ToBase64String(results);
        }

        public string Decrypt(string message)
        {
            try
            {
                var encryptedData = Convert.FromBase64String(message);
                byte[] results;
                var utf8 = new UTF8Encoding();
                // Bad Base64 or a wrong key, which usually shows up as invalid padding, lands in
                // the catch below.
                results = decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
                return utf8.GetString(results);
            }
            catch (Exception e)
            {
                throw new CryptographicException(string.Format("Error decrypting encoded data. Error: {0}", e.Message));
            }
        }
    }
}
