using System;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;
using ZenteRix.Plugins.Dashboard.Viewer.RunMonitor;

namespace ZenteRix.Plugins.Dashboard.Viewer.Extensions
{
    internal static class CarMonitorStateExtensions
    {
        /// <summary>
        /// The icon the run monitor options give for a car's state.
        /// </summary>
        public static int ToIconIndex(this CarMonitorState state, IRunMonitorOptions options)
        {
            // Each state maps to its own option. A state added to CarMonitorState without a case
            // here throws ArgumentOutOfRangeException instead of falling back to some default
            // icon.
            switch (state)
            {
                case CarMonitorState.NotEvaluated:
                    return options.StatusNotEvaluatedIconIndex;
                case CarMonitorState.Inactive:
                    return options.StatusInactiveIconIndex;
                case CarMonitorState.Active:
                    return options.StatusActiveIconIndex;
                case CarMonitorState.PendingSession:
                    return options.StatusPendingSessionIconIndex;
                case CarMonitorState.OverdueSession:
                    return options.StatusOverdueSessionIconIndex;
                case CarMonitorState.MissingSession:
                    return options.StatusMissingSessionIconIndex;
                case CarMonitorState.UnknownPosition:
                    return options.StatusUnknownPositionIconIndex;
                case CarMonitorState.SessionTimeOutOfSync:
                    return options.StatusSessionTimeOutOfSyncIconIndex;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
    }
}
