/*
 * A start and end time tagged with a timebase definition, with conversion between time of day and
 * time from session start. ConvertTo routes every conversion through time of day: it first shifts
 * to time of day, then from there to the target. Both steps work on clones, so the input is never
 * changed.
 */
using System;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;

namespace ZenteRix.Plugins.ExportData.Model
{
    internal class TimeBase : ITimeBase
    {
        public TimebaseDefinition Definition { get; set; }
        public TimeSpan End { get; set; }

        public TimeSpan Length
        {
            // Length is derived, so setting it moves End and keeps Start; set Start before Length,
            // because a later change to Start leaves End fixed and alters Length.
            get => End - Start;
            set => End = Start + value;
        }

        public TimeSpan Start { get; set; }

        public static TimeBase ConvertTo(TimeSpan sessionStartTime, TimeBase from, TimebaseDefinition definition)
        {
            // With a session start of 09:00, a range of 00:10 to 00:20 from session start becomes
            // 09:10 to 09:20 time of day, then 00:10 to 00:20 again if that is the target.
            var timeOfDayTimeBase = ConvertToTimeOfDay(sessionStartTime, from);
            return ConvertFromTimeOfDay(sessionStartTime, timeOfDayTimeBase, definition);
        }

        public void Set(TimeSpan start, TimeSpan end)
        {
            Start = start;
            End = end;
        }

        private static TimeBase ConvertFromTimeOfDay(TimeSpan sessionStartTime, TimeBase from, TimebaseDefinition definition)
        {
            // MemberwiseClone copies every field, and all of them are value types here, so the
            // returned object is independent of the argument.
            var result = (TimeBase)from.MemberwiseClone();
            if (from.Definition == definition)
            {
                return result;
            }

            if (definition == TimebaseDefinition.TimeFromStartOfSession)
            {
                result.Set(from.Start - sessionStartTime, from.End - sessionStartTime);
            }
            else
            {
                throw new NotImplementedException($"Conversion from {from.Definition} to {TimebaseDefinition.TimeOfDay} is not supported.");
            }

            result.Definition = definition;
            return result;
        }

        private static TimeBase ConvertToTimeOfDay(TimeSpan sessionStartTime, TimeBase from)
        {
            var result = (TimeBase)from.MemberwiseClone();
            if (from.Definition == TimebaseDefinition.TimeOfDay)
            {
                return result;
            }

            if (from.Definition == TimebaseDefinition.TimeFromStartOfSession)
            {
                result.Set(from.Start + sessionStartTime, from.End + sessionStartTime);
            }
            else
            {
                throw new NotImplementedException($"Conversion from {from.Definition} to {TimebaseDefinition.TimeOfDay} is not supported.");
            }

            result.Definition = TimebaseDefinition.TimeOfDay;
            return result;
        }
    }
}
