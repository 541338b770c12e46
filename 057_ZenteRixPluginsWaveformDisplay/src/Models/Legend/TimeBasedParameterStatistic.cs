/*
 * Immutable pair of a display string and a long time value, with Empty as a shared default
 * instance built from an empty string and time zero.
 */
#region Using Directives

using System;
#endregion

namespace ZenteRix.Plugins.WaveformDisplay.Models.Legend
{
    public struct TimeBasedParameterStatistic
    {
        public static TimeBasedParameterStatistic Empty = new TimeBasedParameterStatistic(String.Empty, 0);

        public TimeBasedParameterStatistic(string value, long time)
        {
            Value = value;
            Time = time;
        }

        public string Value { get; }

        public long Time { get; }
    }
}
