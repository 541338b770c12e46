/*
 * Owns one CancellationTokenSource per instance. Provide always returns the same token, so a
 * single Cancel signals every holder. Dispose releases the source once, and the disposed flag
 * makes later calls no-ops. Calling Cancel after Dispose throws ObjectDisposedException from the
 * source.
 */
using MELRONIX.DataPlatforms.Abstractions.Services;
using System;
using System.Threading;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Core
{
    public class CancellationTokenProvider : ICancellationTokenProvider, IDisposable
    {
        private readonly CancellationTokenSource tokenSource;
        private readonly CancellationToken token;

        private bool disposed;

        public CancellationTokenProvider()
        {
            tokenSource = new CancellationTokenSource();
            token = tokenSource.Token;
        }

        public void Cancel()
        {
            tokenSource.Cancel();
        }

        public CancellationToken Provide()
        {
            return token;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            tokenSource.Dispose();
            disposed = true;
        }
    }
}
