/*
 * Wraps a TripleDES encryptor and decryptor keyed from the MD5 hash of a string or a Guid,
 * converting between UTF-8 text and Base64 ciphertext. The constructor builds both transforms,
 * Encrypt and Decrypt use them for whole messages, and Dispose releases them, so calls belong
 * between construction and disposal. Failures in either direction surface as
 * CryptographicException.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using PRIDETIX.SqlRace.Common.Extensions;

namespace PRIDETIX.SqlRace.Common.Encryption
{
    internal class Encryption : IDisposable
    {
        private readonly ICryptoTransform decryptor;
        private readonly ICryptoTransform encryptor;

        /// <summary>
        /// Encryption constructor
        /// </summary>
        /// <param name="key">Encryption key</param>
        public Encryption(string key)
        {
            var encoder = new UTF8Encoding();
            var md5 = MD5.Create();
            // MD5 gives a 16-byte hash, which TripleDES takes as a two-key 3DES key, and the same
            // text always yields the same key. A null key fails here with an exception that is not
            // wrapped.
            var keyBytes = md5.ComputeHash(encoder.GetBytes(key));

            using (var tripleDes = TripleDES.Create())
            {
                tripleDes.Key = keyBytes;
                // ECB mode uses no IV, so encrypting and decrypting need only the key.
                tripleDes.Mode = CipherMode.ECB;
                tripleDes.Padding = PaddingMode.PKCS7;

                encryptor = tripleDes.CreateEncryptor();
                decryptor = tripleDes.CreateDecryptor();
            }

            md5.Clear();
        }

        /// <summary>
        /// Encryption constructor
        /// </summary>
        /// <param name="key">Encryption key</param>
        public Encryption(Guid key)
        {
            var encoder = new UTF8Encoding();
            var md5 = MD5.Create();
            // The Guid is hashed through its default string form, so new Encryption(g) matches new
            // Encryption(g.ToString()).
            var keyBytes = md5.ComputeHash(encoder.GetBytes(key.ToString()));

            using (var tripleDes = TripleDES.Create())
            {
                tripleDes.Key = keyBytes;
                tripleDes.Mode = CipherMode.ECB;
                tripleDes.Padding = PaddingMode.PKCS7;

                encryptor = tripleDes.CreateEncryptor();
                decryptor = tripleDes.CreateDecryptor();
            }

            md5.Clear();
        }
 
        /// <summary>
        /// Determines whether this instance has been disposed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has been disposed; otherwise, <c>false</c>.
        /// </value>
        private bool Disposed { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
 
        private void Dispose(bool disposing)
        {
            // Repeat calls return early, and the transforms are released only on the disposing
            // path.
            if (Disposed)
            {
                return;
            }
 
            if (disposing)
            {
                decryptor.SafeDispose();
                encryptor.SafeDispose();
            }
 
            Disposed = true;
        }
 
        /// <summary>
        /// Encrypts the specified value using triple DES.
        /// </summary>
        /// <param name="message">Message to encrypt.</param>
        /// <returns>A Base 64 encoded string</returns>
        public string Encrypt(string message)
        {
            byte[] encrypted;

            try
            {
                byte[] encryptThis = new UTF8Encoding().GetBytes(message);
                // PKCS7 pads to a whole 8-byte block and adds a full block when the input is
                // already aligned. So 5 bytes encrypt to 8 (12 Base64 characters), and 8 bytes
                // encrypt to 16 (24 characters).
                encrypted = encryptor.TransformFinalBlock(encryptThis, 0, encryptThis.Length);
            }
            catch (Exception error)
            {
                // Any failure, including a null message, is rethrown as CryptographicException
                // carrying only the original message text.
                throw new CryptographicException(string.Format("Error encrypting data. Error: {0}", error.Message));
            }
 
            return Convert.ToBase64String(encrypted);
        }
 
        /// <summary>
        /// Decrypts the base 64 encrypted using triple DES.
        /// </summary>
        /// <param name="message">Message to decrypt.</param>
        /// <returns>A decrypted string value.</returns>
        public string Decrypt(string message)
        {
            try
            {
                // Invalid Base64, a wrong key or bad padding all land in the catch below and come
                // back as CryptographicException.
                byte[] buffer = Convert.FromBase64String(message);
                UTF8Encoding encoding = new UTF8Encoding();
                byte[] resultBytes = decryptor.TransformFinalBlock(buffer, 0, buffer.Length);
                return encoding.GetString(resultBytes);
            }
            catch (Exception error)
            {
                throw new CryptographicException(string.Format("Error decrypting encoded data. Error: {0}", error.Message));
            }
        }
    }
}
