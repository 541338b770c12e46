/*
 * Immutable event data holding a start and end time as longs. The constructor does not check that
 * StartTime is at most EndTime.
 */
namespace ZenteRix.Automation.Client
{
    using System;

    public sealed class TimeBaseChangedEventArgs : EventArgs
    {
        #region Constructors (1)

        public TimeBaseChangedEventArgs(long startTime, long endTime) {
            StartTime = startTime;
            EndTime = endTime;
        }

        #endregion Constructors

        #region Properties (2)

        public long EndTime { get; }

        public long StartTime { get; }

        #endregion Properties
    }
}
