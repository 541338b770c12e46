/*
 * Runs one Action at a time on a BackgroundWorker thread and raises WorkCompleted with any error
 * that action threw. StartWork waits in Join until the previous run is no longer busy, disposes
 * the old worker through ResetWorker, then starts a new worker with the action as its argument.
 * The lock guards the worker field and the in-progress flag that IsBusy reads; the DoWork handler
 * clears that flag once the action returns. Dispose releases the current worker without waiting
 * for it.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;

    internal class WorkProcessor : IWorkProcessor
    {
        private readonly string name;

        private readonly ThreadPriority priority;

        private readonly object locker = new object();

        private BackgroundWorker worker;

        private bool actionInProgress;

        private bool disposed;

        public WorkProcessor()
            : this(string.Empty)
        {
        }

        public WorkProcessor(string name)
            : this(name, ThreadPriority.Normal)
        {
        }

        private WorkProcessor(string name, ThreadPriority priority)
        {
            this.name = name;
            this.priority = priority;

            this.actionInProgress = false;
        }

        #region Implementation of IWorkProcessor
        public event EventHandler<AsyncEventArgs> WorkCompleted;

        public bool IsBusy
        {
            get
            {
                lock (this.locker)
                {
                    // All three conditions must hold, so this turns false as soon as the worker
                    // stops or the DoWork handler clears the flag.
                    return this.worker != null && this.worker.IsBusy && this.actionInProgress;
                }
            }
        }

        public void StartWork(Action action)
        {
            // Waiting first means the previous worker is not disposed while its action is still
            // running.
            this.Join();

            this.ResetWorker();
            
            lock (this.locker)
            {
                // The flag is set under the lock before the run starts, so IsBusy cannot see a
                // running worker with the flag still unset.
                this.actionInProgress = true;

                this.worker = new BackgroundWorker();
                this.worker.DoWork += this.OnWorkerDoWork;
                this.worker.RunWorkerCompleted += this.OnWorkerCompleted;
                this.worker.RunWorkerAsync(action);
            }
        }

        #endregion

        private void ResetWorker()
        {
            lock (this.locker)
            {
                if (this.worker != null)
                {
                    // The completion handler is left to unhook itself once it has run, so a
                    // completion still to come after Join is raised.
                    this.worker.DoWork -= this.OnWorkerDoWork;

                    this.worker.Dispose();
                    this.worker = null;
                }
            }
        }

        public void Join()
        {
            // Polls every 100 ms and returns at once if nothing was started.
            while (this.IsBusy)
            {
                // busy wait
                Thread.Sleep(100);
            }
        }

        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ((BackgroundWorker)sender).RunWorkerCompleted -= this.OnWorkerCompleted;

            EventHandler<AsyncEventArgs> handler = this.WorkCompleted;
            // e.Error holds the exception thrown by the action, or null when it finished normally.
            if (handler != null) handler(this, new AsyncEventArgs(e.Error));
        }

        private void OnWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            var action = e.Argument as Action;
            // A null or non-Action argument skips the call but still clears the flag.
            if (action != null)
            {
                Thread.CurrentThread.Priority = this.priority;
                action();
            }

            this.actionInProgress = false;
        }

        public override string ToString()
        {
            // For example, a null or empty name gives "Name: unnamed".
            return string.Format("Name: {0}", string.IsNullOrEmpty(this.name) ? "unnamed" : this.name);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose call returns here and does nothing.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                ResetWorker();
            }

            this.disposed = true;
        }
    }
}
