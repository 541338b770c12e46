using System;

using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.F1Timeline.Signals
{
    /// <summary>
    /// This signal is published when any mapping set is collapsed to hide the contained sessions from view.
    /// </summary>
    public sealed class CollapseSetOnTimeline : ISignal
    {
        /// <summary>
        /// Carries the identifier of the set that was collapsed.
        /// </summary>
        public CollapseSetOnTimeline(CompositeSessionContainerIdentifier setGuid)
        {
            SetGuid = setGuid;
        }

        public CompositeSessionContainerIdentifier SetGuid { get; }
        /// <summary>
        /// Subscribers tell this signal apart by this fixed id.
        /// </summary>
        public Guid SignalId => SignalIds.CollapseSetOnTimelineId;
    }
}
