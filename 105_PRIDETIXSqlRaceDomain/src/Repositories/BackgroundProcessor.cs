namespace PRIDETIX.SqlRace.Domain.Repositories
{
    using System;
    using PRIDETIX.SqlRace.Domain.Infrastructure;
    using PRIDETIX.SqlRace.Domain.Infrastructure.Queues;

    /// <summary>
    /// The back ground processor class.
    /// </summary>
    internal class BackgroundProcessor : IBackgroundProcessor, IDisposable
    {
        #region Fields

        /// <summary>
        /// The sql race configuration.
        /// </summary>
        private readonly ISqlRaceConfiguration _sqlRaceConfiguration;

        /// <summary>
        /// The _queue.
        /// </summary>
        private readonly AsyncQueue backgroundQueue;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundProcessor"/> class.
        /// </summary>
        /// <param name="configuration">
        /// The configuration.
        /// </param>
        public BackgroundProcessor(ISqlRaceConfiguration configuration)
        {
            _sqlRaceConfiguration = configuration;

            // The queue exists only in asynchronous mode, so backgroundQueue stays null otherwise
            // and Flush and Dispose must check for it.
            if (_sqlRaceConfiguration.PersistSessionConfigAsync)
            {
                this.backgroundQueue = new AsyncQueue("BackgroundProcessor");
                // Handlers are attached before Start so that notices from the first queued item
                // are not missed.
                this.backgroundQueue.MethodActioned += this.OnMethodActioned;
                this.backgroundQueue.WorkCompleted += this.OnAsyncOperationCompleted;
                this.backgroundQueue.Start();
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when all asynchronous work has completed.
        /// </summary>
        public event EventHandler<AsyncEventArgs> AsyncOperationCompleted;

        /// <summary>
        /// The action completed.
        /// </summary>
        public event EventHandler<AsyncEventArgs> ActionCompleted;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether disposed.
        /// </summary>
        private bool Disposed { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// The on method actioned.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void OnMethodActioned(object sender, AsyncEventArgs args)
        {
            // Copying the delegate to a local means an unsubscribe on another thread between the
            // null check and the call cannot cause a null reference.
            var handler = this.ActionCompleted;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// The on async operation completed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void OnAsyncOperationCompleted(object sender, AsyncEventArgs e)
        {
            var handler = this.AsyncOperationCompleted;
            if (handler == null)
            {
                return;
            }

            // Passes this rather than the queue as sender, so subscribers never see the internal
            // AsyncQueue.
            handler(this, e);
        }

        /// <summary>
        /// Adds an action to queue to be processed by the queue.
        /// </summary>
        /// <param name="action">
        /// The action.
        /// </param>
        public void AddActionToProcess(BackgroundAction action)
        {
            // Reads the setting on every call, not just at construction. When it is false the
            // action runs at once on the caller's thread, any exception reaches the caller, and
            // ActionCompleted is not raised, because only the queue raises that notice.
            if (_sqlRaceConfiguration.PersistSessionConfigAsync && this.backgroundQueue != null)
            {
                this.backgroundQueue.EnqueueItem(action);
            }
            else
            {
                action.Action.Invoke();
            }
        }

        /// <summary>
        /// Flush the current queue once all processing is complete.
        /// </summary>
        /// <param name="sessionKey">The session key to flush.</param>
        public void Flush(Guid sessionKey)
        {
            // In synchronous mode there is nothing to flush, because every action has already run
            // inside AddActionToProcess.
            if (this.backgroundQueue != null)
            {
                this.backgroundQueue.Flush(sessionKey);
            }
        }

        /// <summary>
        /// Disposes the back ground processor.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the BackgroundProcessor object
        /// </summary>
        /// <param name="disposing">
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// If disposing equals false, the method has been called by the
        /// runtime from inside the finalizer and you should not reference
        /// other objects. Only unmanaged resources can be disposed.
        /// </param>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (this.Disposed)
            {
                // Repeated Dispose calls do nothing, so the queue is disposed at most once.
                return;
            }

            // If disposing equals true, dispose all managed
            // and unmanaged resources.
            if (disposing)
            {
                if (this.backgroundQueue != null)
                {
                    this.backgroundQueue.Dispose();
                }
            }

            // Note disposing has been done.
            this.Disposed = true;
        }

        #endregion
    }
}
