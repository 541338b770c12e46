/*
 * Runs a given action every period on a System.Timers.Timer. Elapsed fires on thread-pool threads,
 * first after one full period.
 */
using System;
using System.Timers;
using Timer = System.Timers.Timer;

namespace PRIDETIX.SqlRace.Domain.Infrastructure
{
    internal class BackgroundWorkManager
    {
        private Timer timer;

        public void StartPeriodicBackgroundProcess(int periodInMilliseconds, Action action)
        {
            timer = new Timer(periodInMilliseconds);
            timer.Elapsed += (sender, args) => action();
            timer.Enabled = true;
        }
    }
}
