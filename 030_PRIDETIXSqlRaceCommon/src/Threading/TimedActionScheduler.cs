/*
 * Runs an action once on a BackgroundWorker, then on each tick of a System.Timers.Timer. The timer
 * is stopped during a run and started again afterwards. The first run and each timer run take the
 * same lock and share the updatingData flag, so two runs of the action never overlap. An exception
 * from the action is logged and stops further scheduling. Dispose stops the timer, waits for any
 * current run to finish and swaps in an empty action.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Timers;
using PRIDETIX.SqlRace.Common.Extensions;
using Timer = System.Timers.Timer;

namespace PRIDETIX.SqlRace.Common.Threading
{
    internal class TimedActionScheduler : IDisposable
    {
        private readonly string contextDescription;
        private readonly object locker = new object();

        private int interval;
        private Timer timer;
        private Action actionToPerform;
        private bool updatingData;
        private bool canRun;

        public TimedActionScheduler(int interval, string description)
        {
            this.interval = interval;
            contextDescription = description;
            canRun = true;
        }

        private bool Disposed { get; set; }

        public void Start(Action action)
        {
            if (actionToPerform == null)
            {
                timer = new Timer(interval);
                timer.Elapsed += DataTimerElapsed;
                actionToPerform = action;

                var worker = new BackgroundWorker();
                worker.DoWork += OnWorkerDoWork;
                worker.RunWorkerCompleted += OnWorkerCompleted;

                // The worker gets StartProcessing as its argument, and OnWorkerDoWork invokes it.
                // Anything thrown outside the action's own handler reaches OnWorkerCompleted as
                // e.Error.
                worker.RunWorkerAsync(new Action(StartProcessing));
            }
            else
            {
                Log.Warn("TimedActionScheduler has already started: {0}", contextDescription);
            }
        }

        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Log.Error(e.Error, "BackgroundWorker action completed with error: {0}", e.Error.Message);
            }
        }

        private void OnWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Any other argument type is ignored, and the worker completes without doing anything.
            if (e.Argument is Action)
            {
                var action = (Action)e.Argument;
                action.Invoke();
            }
        }

        private void StartProcessing()
        {
            //Controls access to the lock and locks any other timerElapsed from accessing the code
            lock (locker)
            {
                Log.Debug("TimedActionScheduler starting: {0}", contextDescription);

                //Stop the timer (absolutely necessary since, if the task is longer than the timer time it errors)
                timer.Stop();
                
                // Both paths hold locker while the flag is true, so it is always false when this
                // line is reached. The flag matters to Dispose, which reads it without the lock to
                // wait for a run to finish.
                if (!updatingData)
                {
                    updatingData = true;
                    PerformAction();
                }
                
                updatingData = false;

                //Start the timer if and only if it has been allowed to run
                StartTimer();
            }
        }

        private void StartTimer()
        {
            if (canRun)
            {
                timer.Start();
            }
        }

        private void DataTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (locker)
            {
                //Stop the timer (absolutely necessary since, if the task is longer than the timer time it errors)
                timer.Stop();

                //If the action is not already being run, execute it
                if (!updatingData)
                {
                    //Lock the update marker
                    updatingData = true;

                    PerformAction();
                }

                //Unlock the update marker
                updatingData = false;
               
                //Start the timer if and only if it has been allowed to run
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
                Log.Error(error, "TimedActionScheduler {0} threw exception: {1}", contextDescription);
                // With canRun false, the StartTimer call after this run leaves the timer stopped,
                // so one failure ends all later runs of this instance.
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

            if (disposing)
            {
                canRun = false;

                if (timer != null)
                {
                    timer.Stop();
                    timer.Elapsed -= DataTimerElapsed;
                }

                // Waits for the current run to clear the flag before disposing the timer; Elapsed
                // was unhooked above.
                while (updatingData)
                {
                    Thread.Sleep(1);
                }

                timer.SafeDispose();

                actionToPerform = () => { };
                Log.Debug("Finished disposing background action for {0}", contextDescription);
            }
        }

        public void SetTimerInterval(int timerIntervalInMs)
        {
            interval = timerIntervalInMs;
            // Start must have run first, since that is where timer is created. The value is also
            // kept in interval so that ToString reports it.
            timer.Interval = timerIntervalInMs;
        }

        public override string ToString()
        {
            return string.Format("ContextDescription: {0}, Interval: {1}, CanRun: {2}, Disposed: {3}", contextDescription, interval, canRun, Disposed);
        }
    }
}
