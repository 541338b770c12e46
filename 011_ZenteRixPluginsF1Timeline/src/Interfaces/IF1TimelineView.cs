using ZenteRix.Api.Presentation.Timeline;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.F1Timeline.Interfaces
{
    /// <summary>
    /// The timeline panel's view, registered under the plug-in's name and handed to the timeline manager.
    /// </summary>
    internal interface IF1TimelineView : IView, ITimelineView
    {
    }
}
