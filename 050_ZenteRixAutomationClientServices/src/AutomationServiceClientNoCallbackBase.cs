/*
 * Base for clients of services without callbacks, connecting through a plain ChannelFactory.
 * TAutomationClient is the concrete client type itself, and its new() constraint lets the static
 * Call helpers create a short-lived client. Each helper builds a client, runs one operation on it,
 * and disposes it.
 */
namespace ZenteRix.Automation.Client.Services
{
    using System;
    public abstract class AutomationServiceClientNoCallbackBase<TAutomationClient, TAutomationService> :
        AutomationServiceClientBase<TAutomationService> where TAutomationClient : class, IAutomationServiceMethodHandlers<TAutomationService>, new() where TAutomationService : class {
        /// <summary>
        /// The using block closes the throwaway channel after the operation. The outer catch sees
        /// exceptions from constructing or disposing the client, and any that the instance Call
        /// rethrows because onException is null.
        /// </summary>
        public static void Call(Action<TAutomationService> operation, Action onSuccess = null, Action<Exception> onException = null) {
            try {
                using (var client = new TAutomationClient()) {
                    client.Call(operation, onSuccess, onException);
                }
            }
            catch (Exception exp) {
                if (onException == null) {
                    throw;
                }

                onException(exp);
            }
        }

        /// <summary>
        /// Returns the operation's result, or default when onException handled a failure at either
        /// level.
        /// </summary>
        public static TResult Call<TResult>(Func<TAutomationService, TResult> operation, Action<TResult> onSuccess = null, Action<Exception> onException = null) {
            try {
                using (var client = new TAutomationClient()) {
                    return client.Call(operation, onSuccess, onException);
                }
            }
            catch (Exception exp) {
                if (onException == null) {
                    throw;
                }

                onException(exp);
                return default;
            }
        }

        /// <summary>
        /// Returns null when the service address is unknown or every open attempt fails; the base
        /// getter turns that null into ConnectionFailedException.
        /// </summary>
        public static TAutomationService CreateAutomationService() {
            return AutomationClient.Connect<TAutomationService>();
        }

        protected override TAutomationService GetAutomationService() {
            return CreateAutomationService();
        }
    }
}
