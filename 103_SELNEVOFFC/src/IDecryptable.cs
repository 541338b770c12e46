/*
 * Reports whether data is encrypted and under which key id, and decrypts it given key bytes.
 */
namespace SELNEVO.FFC
{
    public interface IDecryptable
    {
        bool HasEncryption { get; }
        string EncryptionKeyId { get; }

        void Decrypt(byte[] key);
    }
}
