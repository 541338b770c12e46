/*
 * Mutable holder for a timeline point and range whose length is derived as end minus start; Clone
 * copies all four stored values into a new instance.
 */
using System;
using ZenteRix.Plugins.Scatterplot.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Timeline
{
    public class TimelineView : ITimelineView, ICloneable
    {
        public long Point { get; set; }

        public long RangeEnd { get; set; }

        /// <summary>
        /// For start 20 and end 50 this gives 30.
        /// </summary>
        public long RangeLength => RangeEnd - RangeStart;

        public bool RangeLengthChanged { get; set; }

        public long RangeStart { get; set; }

        public object Clone()
        {
            return new TimelineView
            {
                Point = Point,
                RangeEnd = RangeEnd,
                RangeLengthChanged = RangeLengthChanged,
                RangeStart = RangeStart
            };
        }
    }
}
