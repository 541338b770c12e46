/*
 * Hands out AES encryptors or decryptors from one AesManaged instance, with the direction fixed by
 * the Decryptors or Encryptors factory. Acquire pops a pooled transform, or creates a new one when
 * the stack is empty. The ConcurrentStack lets threads acquire concurrently. Released transforms
 * are disposed rather than pushed back, so the stack holds at most the single transform created in
 * the constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace SELNEVO.FFC
{
    internal sealed class CryptoTransformPool : IDisposable
    {
        private readonly AesManaged aes;
        private readonly Operation operation;

        public static CryptoTransformPool Decryptors(AesManaged aes)
        {
            return new CryptoTransformPool(aes, Operation.Decrypt);
        }

        public static CryptoTransformPool Encryptors(AesManaged aes)
        {
            return new CryptoTransformPool(aes, Operation.Encrypt);
        }


        private readonly ConcurrentStack<ICryptoTransform> transforms = new ConcurrentStack<ICryptoTransform>();

        private CryptoTransformPool(AesManaged aes, Operation operation)
        {
            if (aes == null)
            {
                throw new ArgumentNullException(nameof(aes));
            }

            this.aes = aes;
            this.operation = operation;

            // create an initial one for now
            transforms.Push(CreateTransform());
        }

        private ICryptoTransform CreateTransform()
        {
            switch (operation)
            {
                case Operation.Decrypt:
                    return aes.CreateDecryptor();
                case Operation.Encrypt:
                    return aes.CreateEncryptor();
                default:
                    throw new InvalidOperationException();
            }
        }

        public ICryptoTransform AcquireCryptoTransform()
        {
            if (!transforms.TryPop(out var transform))
            {
                return CreateTransform();
            }

            return transform;
        }

        /// <summary>
        /// A null transform is ignored; a non-null one is disposed and never returned to the stack.
        /// </summary>
        public void ReleaseCryptoTransform(ICryptoTransform transform, bool reuse)
        {
            if (transform == null)
            {
                return;
            }

            // can't reuse them (TransformFinalBlock) since we can't know what state they're in
            transform.Dispose();
        }

        /// <summary>
        /// Disposes only the transforms still in the stack; any that were acquired but not released
        /// remain the caller's to release.
        /// </summary>
        public void Dispose()
        {
            while (transforms.TryPop(out var transform))
            {
                transform.Dispose();
            }
        }

        private enum Operation { Decrypt, Encrypt }
    }
}
