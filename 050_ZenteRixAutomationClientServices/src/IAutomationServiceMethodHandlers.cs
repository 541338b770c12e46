/*
 * Declares a disposable contract for running a caller-supplied operation against a service
 * instance, with optional success and exception callbacks, in void and result-returning forms.
 */
using System;

namespace ZenteRix.Automation.Client.Services
{
    public interface IAutomationServiceMethodHandlers<TAutomationService> : IDisposable
        where TAutomationService : class
    {
        void Call(Action<TAutomationService> operation, Action onSuccess = null, Action<Exception> onException = null);

        TResult Call<TResult>(Func<TAutomationService, TResult> operation, Action<TResult> onSuccess = null, Action<Exception> onException = null);
    }
}
