/*
 * Plain settable data for one sector marker, with no checks: colour, distance, label and time into
 * the lap.
 */
using ZenteRix.Api.Core;

namespace ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers
{
    internal sealed class SectorMarker
    {
        // All the properties of Sector Marker
        public AtlasColor Color { get; set; }

        public double Distance { get; set; }

        public string SectorLabel { get; set; }

        public long TimeIntoLap { get; set; }
    }
}
