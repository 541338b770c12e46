/*
 * The x-axis graphics item. It exposes the pixel x positions of its interval markers and takes
 * settings through setter calls: circuit stripe on or off and its data provider, time format, lap
 * markers, date marker and session epoch date.
 */
using System.Collections.Generic;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;
using ZenteRix.Graphics.Api.Interfaces;
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ITimebase : IGraphicsItem
    {
        IEnumerable<int> IntervalMarkerXLocations { get; }

        void SetCircuitStripe(bool enabled);
        void SetCircuitStripeDataProvider(ICircuitStripeDataProvider circuitStripeDataProvider);
        void SetXAxisTimeOption(TimeOption timeOption);
        /// <summary>
        /// Takes the lap marker pool together with the show flag, in the same shape as
        /// IWaveformScene.NotifyLapCollectionHasChanged.
        /// </summary>
        void UpdateLapMarkers(LapMarkerPool lapMarkerPool, bool shouldShowLapMarkers);
        void UpdateDateMarker(bool updatedShowDateMarker);
        void UpdateSessionEpochDate(DateTime updatedSessionEpochDate);
    }
}
