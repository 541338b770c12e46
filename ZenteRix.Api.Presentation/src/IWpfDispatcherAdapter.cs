using System;
using System.Threading.Tasks;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    public interface IWpfDispatcherAdapter
    {
        Task DispatchAsync(Action action);

        Task<TResult> DispatchAsync<TResult>(Func<TResult> function);
    }
}
