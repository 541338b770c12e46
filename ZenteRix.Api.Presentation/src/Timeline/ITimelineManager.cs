using System;

namespace ZenteRix.Api.Presentation.Timeline
{
    /// <summary>
    /// Announces the master timeline view when it changes.
    /// </summary>
    public interface ITimelineManager
    {
        event EventHandler<TimelineViewChangedEventArgs> TimelineViewChanged;
    }
}
