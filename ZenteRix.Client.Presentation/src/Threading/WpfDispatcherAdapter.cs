using System;
using System.Threading.Tasks;
using System.Windows;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Client.Presentation.Threading
{
    /// <summary>
    /// <see cref="IWpfDispatcherAdapter"/> over the application's dispatcher (the UI thread).
    /// </summary>
    public sealed class WpfDispatcherAdapter : IWpfDispatcherAdapter
    {
        /// <summary>
        /// The action is always queued, even when called on the UI thread. The Task completes after
        /// the action has run there.
        /// </summary>
        public Task DispatchAsync(Action action)
        {
            return Application.Current.Dispatcher.InvokeAsync(action).Task;
        }

        public Task<TResult> DispatchAsync<TResult>(Func<TResult> function)
        {
            return Application.Current.Dispatcher.InvokeAsync(function).Task;
        }
    }
}
