using System;
using System.Security.Cryptography;
using System.Text;

namespace SELNEVO.Utilities
{
    /// <summary>
    /// Symmetric encryption of byte blocks: TripleDES (ECB, PKCS7) keyed with the MD5 hash of the
    /// UTF-8 key text. The same key decrypts what it encrypted.
    /// </summary>
    public class Encryption : IDisposable
    {
        private readonly TripleDES tripleDes;

        public Encryption(string key)
        {
            using (var md5 = MD5.Create())
            {
                tripleDes = TripleDES.Create();
                tripleDes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                tripleDes.Mode = CipherMode.ECB;
                tripleDes.Padding = PaddingMode.PKCS7;
            }
        }

        /// <summary>
        /// Encrypts the first length bytes of data and sets length to the size of the result,
        /// which padding makes a multiple of 8 bytes.
        /// </summary>
        public byte[] Encrypt(byte[] data, ref uint length)
        {
            using (ICryptoTransform encryptor = tripleDes.CreateEncryptor())
            {
                byte[] encrypted = encryptor.TransformFinalBlock(data, 0, (int)length);
                length = (uint)encrypted.Length;
                return encrypted;
            }
        }

        /// <summary>
        /// Throws CryptographicException when the data was not encrypted with this key.
        /// </summary>
        public byte[] Decrypt(byte[] data)
        {
            using (ICryptoTransform decryptor = tripleDes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public void Dispose()
        {
            tripleDes.Dispose();
        }
    }
}
