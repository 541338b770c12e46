/*
 * Turns each lap in the collection into a marker and labels the fastest qualifying one. Each lap's
 * marker GUID is remembered per LapId, so it stays the same across rebuilds. That GUID map is
 * shared state guarded by a lock. Clear empties it, so the next build keeps whatever GUIDs the
 * converted markers carry.
 */
namespace PRIDETIX.SqlRace.Domain
{
    using System;
   
    using System.Collections.Generic;
    using System.Linq;

    using PRIDETIX.SqlRace.Domain.Collections;
    using PRIDETIX.SqlRace.Domain.Extensions;

    /// <summary>
    /// Builds the lap markers.
    /// </summary>
    internal class LapMarkerBuilder
    {
        private readonly ILapCollection lapCollection;
        private readonly object lapMarkerGuidsLock = new object();
        private readonly Dictionary<int, Guid> lapMarkerGuids = new Dictionary<int, Guid>();

        public LapMarkerBuilder(ILapCollection lapCollection)
        {
            this.lapCollection = lapCollection;
        }

        public IReadOnlyList<Marker> CreateLapMarkers()
        {
            IReadOnlyList<Marker> result;

            // Only the walk over laps and the GUID map updates are locked; labeling touches only
            // the newly built list.
            lock (lapMarkerGuidsLock)
            {
                result = this.CreateMarkersFromLapCollection();
            }

            AddFastestLapLabel(result);

            return result;
        }

        public void Clear()
        {
            lock (lapMarkerGuidsLock)
            {
                this.lapMarkerGuids.Clear();
            }
        }

        private IReadOnlyList<Marker> CreateMarkersFromLapCollection()
        {
            var infoMarkers = new List<Marker>();

            foreach (Lap lap in this.lapCollection)
            {
                var marker = lap.ToMarker();

                // A lap seen before gets its stored GUID back, so a caller tracking markers by
                // GUID sees the same marker on every build.
                if (this.lapMarkerGuids.TryGetValue(lap.LapId, out Guid markerGuid))
                {
                    marker.MarkerGuid = markerGuid;
                }
                
                this.lapMarkerGuids[lap.LapId] = marker.MarkerGuid;

                infoMarkers.Add(marker);
            }

            return infoMarkers;
        }

        private static void AddFastestLapLabel(IEnumerable<Marker> markers)
        {
            Marker fastestLap = null;
            var fastestTime = long.MaxValue;
           
            // Only markers with a countForFastest property and both timestamps compete. Strict
            // less-than keeps the earlier marker on a tie: lengths 90, 88, 88 label the first 88.
            foreach (var marker in markers.Where(s=>s.Properties.Any(t=>t.Name=="countForFastest")))
            {
                   
                if (marker.StartTimestamp != null && marker.EndTimestamp != null)
                {
                    var lapTime = marker.EndTimestamp.Value - marker.StartTimestamp.Value;

                    if (fastestLap == null || lapTime < fastestTime)
                    {
                        fastestLap = marker;
                        fastestTime = lapTime;
                    }
                }
            }

            // If no marker qualified, no label is added.
            fastestLap?.AddLabel(new MarkerLabel()
            {
                Name = "isFastestLap", Description = "The shortest flying lap in the session", Value = "true",
            });
            
        }
    }
}
