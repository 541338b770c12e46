using System;
using ZenteRix.Plugins.WaveformDisplay.UpdateLoop.Signals;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DataRanges
{
    /// <summary>
    /// State the data-range signals share while the queue runs: the latest range update waiting to
    /// run, the id of the update being worked on and whether the last one left a valid timebase.
    /// </summary>
    internal sealed class DataRangesUpdateContext
    {
        public UpdateDataRange MostRecentUpdateDataRangeSignal { get; set; }

        public Guid CurrentUpdateDataRangeTaskId { get; set; } = Guid.Empty;

        public bool TimebaseIsValid { get; set; }
    }
}
