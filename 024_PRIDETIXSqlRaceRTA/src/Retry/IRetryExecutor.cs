using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIDETIX.SqlRace.RTA.Retry
{
    /// <summary>
    /// Executes operations with automatic retry and exponential backoff.
    /// </summary>
    public interface IRetryExecutor
    {
        /// <summary>
        /// Executes an async operation with retry and exponential backoff.
        /// </summary>
        /// <typeparam name="T">The return type of the operation.</typeparam>
        /// <param name="label">A human-readable label for logging (e.g., "ResolveFiles").</param>
        /// <param name="operation">The async operation to execute.</param>
        /// <param name="cancellationToken">Cancellation token. No retry is performed once cancelled.</param>
        /// <returns>The result of the operation.</returns>
        Task<T> RetryAsync<T>(string label, Func<CancellationToken, Task<T>> operation, CancellationToken cancellationToken);
    }
}
