using System;

namespace ZenteRix.Api.Presentation.Timeline
{
    public sealed class TimelineViewChangedEventArgs : EventArgs
    {
        public TimelineViewChangedEventArgs(ITimelineView newTimelineView)
        {
            NewTimelineView = newTimelineView;
        }

        public ITimelineView NewTimelineView { get; }
    }
}
