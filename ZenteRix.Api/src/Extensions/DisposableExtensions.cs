using System;

namespace ZenteRix.Api.Extensions
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Disposes the object when there is one.
        /// </summary>
        public static void TryDispose(this IDisposable disposable)
        {
            disposable?.Dispose();
        }
    }
}
