using System.Threading;

namespace MELRONIX.DataPlatforms.Abstractions.Services
{
    /// <summary>
    /// Hands out one token that Cancel cancels for every holder.
    /// </summary>
    public interface ICancellationTokenProvider
    {
        CancellationToken Provide();

        void Cancel();
    }
}
