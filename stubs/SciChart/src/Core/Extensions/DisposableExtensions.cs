// Stand-in for SciChart.Core.Extensions.DisposableExtensions (SciChart WPF charts): disposing an object that may be null.
using System;

namespace SciChart.Core.Extensions
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Disposes the object when there is one.
        /// </summary>
        public static void SafeDispose(this IDisposable disposable)
        {
            disposable?.Dispose();
        }
    }
}
