/*
 * Counts progress from Current toward Total and raises ProgressTick on each change, so listeners
 * can read Percent or IsCompleted when a tick arrives.
 */
using System;

namespace ZenteRix.Plugins.ExportData.Components
{
    internal class ProgressReport
    {
        public event EventHandler? ProgressTick;

        public int Total { get; set; } = 100;

        public int Current { get; set; }

        /// <summary>
        /// For example, Current 25 with Total 200 gives 12.5.
        /// </summary>
        public double Percent => Current * 100.0 / Total;

        public void Increment()
        {
            // Stops at Total, so calls after completion raise no tick.
            if (Current < Total)
            {
                Current++;
                OnProgress();
            }
        }

        public void UpdateCurrent(int current)
        {
            Current = current;
            OnProgress();
        }

        public bool IsCompleted()
        {
            return Current == Total;
        }

        public void OnProgress()
        {
            // Handlers receive null event args and should only use the sender.
            ProgressTick?.Invoke(this, null!);
        }
    }
}
