/*
 * Manages one lazily created WCF proxy per client and wraps calls on it. The AutomationService
 * getter hands out the cached proxy, replacing it when it is no longer Opened, via the subclass's
 * GetAutomationService. The Call overloads run an operation and, on any exception, abort and
 * forget the proxy so the next access reconnects. Disposal follows the standard pattern, with
 * hooks subclasses extend to notify the server before the channel closes.
 */
namespace ZenteRix.Automation.Client.Services
{
    using System;
    using System.ServiceModel;

    public abstract class AutomationServiceClientBase<TAutomationService> : IAutomationServiceMethodHandlers<TAutomationService>, IDisposable where TAutomationService : class {
        #region Constructors (1)

        protected AutomationServiceClientBase() { }

        #endregion Constructors

        #region Fields (2)

        /// <summary>
        /// Cached proxy shared by the getter, both Call overloads, IsConnected and disposal. Null
        /// means none is open or the last one was dropped after a failure.
        /// </summary>
        private TAutomationService automationService;
        /// <summary>
        /// Makes Dispose idempotent and stops the finalizer from repeating work done by an explicit
        /// Dispose.
        /// </summary>
        private bool isDisposed = false;

        #endregion Fields

        #region Properties (1)

        /// <summary>
        /// Example: after a server restart the cached channel's state becomes Faulted, so it is
        /// aborted and cleared, and GetAutomationService builds a new one. If that returns null,
        /// ConnectionFailedException is thrown instead of handing back null.
        /// </summary>
        public TAutomationService AutomationService {
            get {
                if(automationService != null && !IsConnected()) {
                    ((ICommunicationObject) automationService)?.Abort();
                    automationService = default;
                }
                if(automationService == null) {
                    automationService = GetAutomationService();
                    if(automationService == null) {
                        throw new ConnectionFailedException();
                    }
                }
                return automationService;
            }
        }

        #endregion Properties

        #region Members (1)

        protected abstract TAutomationService GetAutomationService();

        #endregion Members

        #region Methods (2)

        /// <summary>
        /// Everything inside the try is covered, including onSuccess. An exception from the success
        /// callback therefore also aborts and drops the channel. Without onException the original
        /// exception is rethrown; with it, the exception is swallowed after the handler runs.
        /// </summary>
        public void Call(Action<TAutomationService> operation, Action onSuccess = null, Action<Exception> onException = null) {
            ICommunicationObject communicationObject = null;
            try {
                communicationObject = (ICommunicationObject) AutomationService;
                if(communicationObject == null) {
                    throw new ConnectionFailedException();
                }

                // The property read above has just filled the field, so the field is used
                // directly.
                operation(automationService);

                onSuccess?.Invoke();
            } catch(Exception exp) {
                // The reference is null when the getter itself threw, hence the null-conditional
                // Abort.
                communicationObject?.Abort();
                automationService = null;

                if(onException == null) {
                    throw;
                }

                onException(exp);
            }
        }

        /// <summary>
        /// Same failure handling as the void overload, except the result goes to onSuccess and is
        /// returned.
        /// </summary>
        public TResult Call<TResult>(Func<TAutomationService, TResult> operation, Action<TResult> onSuccess = null, Action<Exception> onException = null) {
            ICommunicationObject communicationObject = null;
            try {
                communicationObject = (ICommunicationObject) AutomationService;
                if(communicationObject == null) {
                    throw new ConnectionFailedException();
                }

                var result = operation(automationService);
                onSuccess?.Invoke(result);
                return result;
            } catch(Exception exp) {
                communicationObject?.Abort();
                automationService = null;

                if(onException == null) {
                    throw;
                }

                onException(exp);
            }

            // Reached only when onException handled a failure, so callers then receive
            // default(TResult), which is null for reference types.
            return default;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Never creates a channel. Only the Opened state counts, so Created, Opening, Faulted and
        /// Closed all report false.
        /// </summary>
        public bool IsConnected() {
            return automationService != null &&
                   ((ICommunicationObject) automationService).State == CommunicationState.Opened;
        }
        /// <summary>
        /// The flag is set before the hooks run so that a re-entrant Dispose returns at once. On
        /// the finalizer path the managed hook is skipped.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if(isDisposed) {
                return;
            }

            isDisposed = true;
            if(disposing) {
                OnDisposeManagedResources();
            }
            OnDisposeUnmanagedResources();
        }

        /// <summary>
        /// Tries a graceful Close and falls back to Abort if Close throws. The field is not
        /// cleared, so a later read of AutomationService sees a channel that is not Opened and
        /// replaces it.
        /// </summary>
        protected virtual void OnDisposeManagedResources() {
            ICommunicationObject communicationObject = (ICommunicationObject) automationService;
            try {
                communicationObject?.Close();
            }
            catch (Exception) {
                communicationObject?.Abort();
            }
        }

        protected virtual void OnDisposeUnmanagedResources() { }

        #endregion Methods

        ~AutomationServiceClientBase() {
            Dispose(false);
        }
    }
}
