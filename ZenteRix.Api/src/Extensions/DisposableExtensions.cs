using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Extensions
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Disposes each one, then empties the collection when it can be emptied.
        /// </summary>
        public static void Dispose(this IEnumerable<IDisposable> disposables)
        {
            foreach (var disposable in disposables)
            {
                disposable?.Dispose();
            }

            (disposables as ICollection<IDisposable>)?.Clear();
        }

        /// <summary>
        /// Disposes the object when there is one.
        /// </summary>
        public static void TryDispose(this IDisposable disposable)
        {
            disposable?.Dispose();
        }
    }
}
