/*
 * Caches sector markers per lap, keyed by lap start time, and converts each marker's distance into
 * a position into that lap so the display can find the sector at a given pixel.
 * AddOrUpdateSectorMarkersForLap copies the supplied markers the first time a lap is seen, then
 * recalculates their TimeIntoLap through the x-axis assistant. GetSectorMarkerForLap reads the
 * cached list, and ClearCircuitStripeData drops every lap at once.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.WaveformDisplay.Models.LapMarkers;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    internal class CircuitStripeDataProvider : ICircuitStripeDataProvider
    {
        private readonly IGenericXAxisAssistant defaultXAxisMappingInstance;
        /// <summary>
        /// Keyed by ILap.StartTime. Each value holds copies of the markers for that lap, and their
        /// TimeIntoLap is rewritten in place on later updates.
        /// </summary>
        private readonly ConcurrentDictionary<long, IList<SectorMarker>> sectorsPerLap = new ConcurrentDictionary<long, IList<SectorMarker>>();

        public CircuitStripeDataProvider(IGenericXAxisAssistant defaultXAxisMappingInstance)
        {
            this.defaultXAxisMappingInstance = defaultXAxisMappingInstance;
        }

        public void AddOrUpdateSectorMarkersForLap(ICompositeSessionController session, ILap currentLap, IList<SectorMarker> currentLapSectors, bool inTimeMode, long cursorPosition, bool isLive)
        {
            if (session == null || currentLap == null)
                return;


            long currentLapStart = currentLap.StartTime;
            var newSectorData = new List<SectorMarker>();

            // Markers are copied only when the lap is first seen, so later calls never replace the
            // stored colors, distances or labels; only TimeIntoLap is recalculated. TryAdd keeps
            // any entry that is already present.
            if (!sectorsPerLap.ContainsKey(currentLapStart))
            {
                foreach (var sector in currentLapSectors.ToList())
                {
                    newSectorData.Add(new SectorMarker() { Color = sector.Color, Distance = sector.Distance, SectorLabel = sector.SectorLabel });
                }

                sectorsPerLap.TryAdd(currentLapStart, newSectorData);
            }

            if (sectorsPerLap.TryGetValue(currentLapStart, out var sectorMarkers))
            {
                long previousTimestamp = 0;
                foreach (var sectorMarker in sectorMarkers.ToList())
                {
                    // The result is an absolute timestamp, and subtracting the lap start gives
                    // time into the lap. For example, lap start 1,000 and timestamp 4,000 give
                    // 3,000.
                    long newTimeIntoLap = defaultXAxisMappingInstance.GetTimeFromRelativeDistance(session, sectorMarker.Distance, currentLap.StartTime);
                    sectorMarker.TimeIntoLap = newTimeIntoLap - currentLap.StartTime;

                    // In distance mode the time into the lap is turned back into a timestamp, then
                    // replaced by the axis nano-value into the lap at that timestamp.
                    if (!inTimeMode)
                    {
                        sectorMarker.TimeIntoLap = defaultXAxisMappingInstance.GetAxisNanoValueIntoLapAtTimestamp(sectorMarker.TimeIntoLap + currentLap.StartTime);
                    }

                    // guard the circuit sectors from attempting to obtain data that doesn't exist
                    if (isLive)
                    {
                        // do not continue to add sectors when the time stamp has not changed
                        // this is to catch the previous binding causing the process to still continue
                        if (previousTimestamp == newTimeIntoLap)
                            break;

                        // For live sessions, this stops at the first marker lying beyond the
                        // cursor, so that marker and any later ones keep their previous
                        // TimeIntoLap.
                        if (newTimeIntoLap > cursorPosition)
                        {
                            return;
                        }
                    }

                    previousTimestamp = newTimeIntoLap;
                }
            }
        }

        public void ClearCircuitStripeData()
        {
            sectorsPerLap.Clear();
        }

        public SectorMarker GetSectorMarkerForLap(long lapStartTimeInNs, long previousLapMarker, double axisValueAtPixel)
        {
            if (sectorsPerLap.TryGetValue(lapStartTimeInNs, out var lapSectors))
            {
                // Returns the first marker, in list order, whose TimeIntoLap exceeds the pixel's
                // offset from the previous lap marker. For example, markers at 10, 20 and 30 with
                // an offset of 15 give the 20 marker. The result is null when no marker qualifies
                // or the lap isn't cached.
                return lapSectors.FirstOrDefault(s => (axisValueAtPixel - previousLapMarker) < s.TimeIntoLap);
            }

            return null;
        }

    }
}
