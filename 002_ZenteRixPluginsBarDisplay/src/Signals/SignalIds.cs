/*
 * Fixed GUIDs that identify the plugin's signals. UpdateFrequencyHertzChanged returns one of them
 * as its SignalId, so receivers can tell signals apart.
 */
using System;

namespace ZenteRix.Plugins.BarDisplay.Signals
{
    internal static class SignalIds
    {
        public static readonly Guid RequestBarDisplayDataRefreshId = new Guid("{FE969E12-BAE6-42F5-B712-04E10D710CBF}");

        public static readonly Guid UpdateFrequencyHertzChangedId = new Guid("{1C4E66B1-6A95-4B2D-83F8-378699AF67C7}");

        public static readonly Guid UpdateParameterSampleValuesCompletedId = new Guid("{55A8E733-D848-4DD7-BD9C-547B87D9CAD1}");
    }
}
