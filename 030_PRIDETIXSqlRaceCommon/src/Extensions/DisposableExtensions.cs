namespace PRIDETIX.SqlRace.Common.Extensions
{
    using System;

    public static class DisposableExtensions
    {
        /// <summary>
        /// Null is ignored. Only ObjectDisposedException is swallowed; any other exception from
        /// Dispose propagates.
        /// </summary>
        public static void SafeDispose(this IDisposable disposable)
        {
            // Only bother to dispose of proper disposable
            if (disposable == null)
            {
                return;
            }

            try
            {
                disposable.Dispose();
            }
            catch (ObjectDisposedException)
            {
                // Ignore if already been disposed
            }
        }
    }
}
