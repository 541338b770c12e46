using System;

namespace ZenteRix.Plugins.F1Timeline.Signals
{
   /// <summary>
   /// Fixed ids for signals that implement ISignal directly; changing one breaks subscribers that
   /// match on it.
   /// </summary>
   internal static class SignalIds
    {
        public static readonly Guid TimelineRefreshId = new Guid("{F598C321-3C0C-4F93-A09D-648D3B281D4D}");

        //This signal is received when the set collapse state is changed.
        public static readonly Guid CollapseSetOnTimelineId = new Guid("{801A89CA-D3E4-4FFB-B301-62E38DE44E12}");
    }
}
