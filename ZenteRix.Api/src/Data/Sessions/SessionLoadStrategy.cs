using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// How a loaded session joins its set: added as a composite session, overlaid on the one before,
    /// and/or opened in the timeline.
    /// </summary>
    [Flags]
    public enum SessionLoadStrategy
    {
        Add = 1,
        Overlay = 2,
        OpenInTimeline = 4
    }
}
