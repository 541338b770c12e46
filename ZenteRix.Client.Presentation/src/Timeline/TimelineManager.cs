using System;
using ZenteRix.Api.Presentation.Timeline;

namespace ZenteRix.Client.Presentation.Timeline
{
    /// <summary>
    /// <see cref="ITimelineManager"/>: the master timeline view, which the timeline plug-in sets; each new view is announced.
    /// </summary>
    public sealed class TimelineManager : ITimelineManager
    {
        public event EventHandler<TimelineViewChangedEventArgs> TimelineViewChanged;

        public void SetTimelineView(ITimelineView timelineView)
        {
            TimelineViewChanged?.Invoke(this, new TimelineViewChangedEventArgs(timelineView));
        }
    }
}
