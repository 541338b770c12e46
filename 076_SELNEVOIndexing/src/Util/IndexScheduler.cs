/*
 * Runs a background loop that calls RefreshIndex whenever the time from GetNextRefreshUtc has
 * passed, then sleeps until the next due time. SetReschedulePending wakes the loop early so it
 * reads the schedule again, and Dispose stops the thread and joins it.
 */
using System;
using System.Threading;

namespace SELNEVO.Indexing.Util
{
    public abstract class IndexScheduler : IDisposable
    {
        private volatile bool disposing;

        private Thread schedulerThread;
        private AutoResetEvent threadChangeEvent;

        public IndexScheduler()
        {
            this.threadChangeEvent = new AutoResetEvent(false);
            this.schedulerThread = new Thread(SchedulerThread);
            this.schedulerThread.IsBackground = true;
            this.schedulerThread.Start();
        }

        private void SchedulerThread()
        {
            // The loop stays idle until the first SetReschedulePending call.
            threadChangeEvent.WaitOne();

            while (!disposing)
            {
                DateTime nextDate = GetNextRefreshUtc();
                if (nextDate <= DateTime.UtcNow)
                {
                    RefreshIndex();
                    nextDate = GetNextRefreshUtc();
                }

                TimeSpan wait = (nextDate - DateTime.UtcNow);
                // The wait is clamped to 0 through int.MaxValue milliseconds: a due time 90 s
                // ahead gives 90000, and a past due time gives 0, so the loop checks again at
                // once.
                threadChangeEvent.WaitOne((int) Math.Min(Math.Max(wait.TotalMilliseconds, 0), int.MaxValue));
            }
        }

        protected abstract DateTime GetNextRefreshUtc();

        protected abstract void RefreshIndex();

        protected void SetReschedulePending()
        {
            threadChangeEvent.Set();
        }

        public virtual void Dispose()
        {
            disposing = true;
            threadChangeEvent.Set();
            schedulerThread.Join();
            threadChangeEvent.Dispose();
        }
    }
}
