using System;

namespace ZenteRix.Api.Presentation.Timeline
{
    /// <summary>
    /// Announces the master timeline view when it changes.
    /// </summary>
    public interface ITimelineManager
    {
        event EventHandler<TimelineViewChangedEventArgs> TimelineViewChanged;

        /// <summary>
        /// Makes the view the master timeline view and raises <see cref="TimelineViewChanged"/> with it.
        /// </summary>
        void SetTimelineView(ITimelineView timelineView);
    }
}
