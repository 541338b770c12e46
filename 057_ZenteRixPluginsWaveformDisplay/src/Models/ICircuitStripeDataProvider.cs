/*
 * Declares a store of circuit stripe sectors. Sectors are added or updated per lap, looked up by
 * lap start time, previous lap marker and axis value at a pixel, and cleared.
 */
using System.Collections.Generic;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;

namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal interface ICircuitStripeDataProvider
    {
        void AddOrUpdateSectorMarkersForLap(ICompositeSessionController session, ZenteRix.Api.Data.ILap currentLap, IList<SectorMarker> currentLapSectors, bool inTimeMode, long cursorPosition, bool isLive);
        void ClearCircuitStripeData();
        SectorMarker GetSectorMarkerForLap(long lapStartTimeInNs, long previousLapMarker, double axisValueAtPixel);
    }
}
