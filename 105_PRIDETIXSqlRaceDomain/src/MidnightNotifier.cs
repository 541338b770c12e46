/*
 * Raises DayChanged at each local midnight. The timer's interval is the milliseconds left until
 * tomorrow and is recomputed after each firing. A system clock change also resets it, so the next
 * firing still lands on midnight.
 */
using System;
using System.Timers;

using Microsoft.Win32;

using Timer = System.Timers.Timer;

namespace PRIDETIX.SqlRace.Domain
{
    public static class MidnightNotifier
    {
        private static readonly Timer Timer;

        static MidnightNotifier()
        {
            Timer = new Timer(GetSleepTime());
            Timer.Elapsed += delegate 
            { 
                OnDayChanged();
                Timer.Interval = GetSleepTime();
            };
            Timer.Start(); 
            
            SystemEvents.TimeChanged += OnSystemTimeChanged;
        }

        private static double GetSleepTime()
        {
            return (DateTime.Today.AddDays(1) - DateTime.Now).TotalMilliseconds;
        }

        public static event EventHandler<EventArgs> DayChanged;

        private static void OnDayChanged()
        {
            var handler = DayChanged;
            // Handlers receive a null sender and null event args.
            handler?.Invoke(null, null);
        }

        private static void OnSystemTimeChanged(object sender, EventArgs e)
        {
            Timer.Interval = GetSleepTime();
        }
    }
}
