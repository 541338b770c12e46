/*
 * Runs an action once on a background task, then again each time a System.Timers.Timer fires. The
 * timer is stopped while a run is in progress and started again afterwards. Start works only once:
 * the first run happens on the task, and later runs come from the Elapsed handler. If the action
 * throws, the error is logged, Cleanup is called and the timer is not restarted. Dispose stops the
 * timer, waits for any current run to finish, then replaces the action with an empty one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using PRIDETIX.SqlRace.Common.Extensions;
using Timer = System.Timers.Timer;

namespace PRIDETIX.SqlRace.Common.Threading
{
    internal class BackgroundTimedAction2 : IBackgroundTimedAction
    {
        private readonly int interval;
        private readonly string contextDescription;
        private readonly object locker = new object();

        private Timer timer;
        private Action actionToPerform;
        private bool updatingData;
        private bool canRun;
        private Task worker;

        public BackgroundTimedAction2(int interval, string description)
        {
            this.interval = interval;
            contextDescription = description;
            canRun = true;
        }

        public bool Disposed { get; private set; }

        public void Start(Action action)
        {
            if (actionToPerform == null)
            {
                timer = new Timer(interval);
                timer.Elapsed += DataTimerElapsed;
                actionToPerform = action;

                worker = new Task(StartProcessing);

                // After the first run and the first timer start have completed, the continuation
                // disposes the task and clears the field.
                worker.ContinueWith(task =>
                {
                    CleanupWorker();
                });

                worker.Start();
            }
            else
            {
                Log.Warn("BackgroundTimedAction has already started: {0}", contextDescription);
            }
        }

        private void CleanupWorker()
        {
            var currentWorker = worker;

            if (currentWorker != null)
            {
                currentWorker.SafeDispose();
                worker = null;
            }
        }

        private void StartProcessing()
        {
            lock (locker)
            {
                Log.Debug("BackgroundTimedAction starting: {0}", contextDescription);

                if (updatingData)
                {
                    return;
                }

                updatingData = true;

                PerformAction();

                updatingData = false;

                StartTimer();
            }
        }

        private void StartTimer()
        {
            if (!canRun)
            {
                return;
            }

            timer.Start();
        }

        private void DataTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (timer == null)
            {
                return;
            }

            try
            {
                // The timer is stopped before the run and started again in finally, so the
                // interval counts from the end of one run. With an interval of 1000 and a run of
                // 300 ms, runs begin about 1300 ms apart.
                timer.Stop();

                if (updatingData)
                {
                    return;
                }

                updatingData = true;

                PerformAction();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            finally
            {
                updatingData = false;

                StartTimer();
            }
        }

        private void PerformAction()
        {
            try
            {
                actionToPerform();
            }
            catch (Exception error)
            {
                Log.Error(error, "BackgroundTimedAction {0} threw exception: {1}", contextDescription);

                // canRun is cleared here, so the StartTimer that follows this run, in
                // StartProcessing or in the finally of DataTimerElapsed, leaves the timer stopped.
                Cleanup();
                
                canRun = false;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }

        private void Dispose(bool disposing)
        {
            if (Disposed)
            {
                return;
            }

            Disposed = true;

            if (!disposing)
            {
                return;
            }

            canRun = false;

            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= DataTimerElapsed;
            }

            // Spins until a current run ends, so the timer and the action are not torn down
            // underneath it.
            while (updatingData)
            {
                Thread.Sleep(1);
            }

            timer.SafeDispose();

            CleanupWorker();
            Cleanup();

            actionToPerform = () =>
            {
            };

            Log.Debug("Finished disposing background action for {0}", contextDescription);

        }

        protected virtual void Cleanup()
        {
        }

        internal void SetInterval(int timerIntervalInMs)
        {
            timer.Interval = timerIntervalInMs;
        }
    }
}
