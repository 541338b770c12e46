using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// This class aggregates information about laps.
    /// </summary>
    internal class AggregateLapCollection : AggregateLists<Lap>
    {
        private readonly AggregateLists<LapDataItem> lapItems;
        private readonly AggregateLists<LapMapBase> lapMaps;
        private readonly AggregateLists<LapConstant> lapConstants;
        private long debouncePeriod;

        public AggregateLapCollection()
        {
            lapItems = new AggregateLists<LapDataItem>();
            lapMaps = new AggregateLists<LapMapBase>();
            lapConstants = new AggregateLists<LapConstant>();
        }

        /// <summary>
        /// Only laps with a lap time that count for the fastest lap qualify, and the
        /// earliest-ordered qualifying lap wins; null if none qualify.
        /// </summary>
        public Lap FastestLap { get { return (from lap in UniqueElements.OrderBy(lap => lap.LapTime)
                                             where lap.LapTime != null && lap.CountForFastestLap
                                             select lap)
                                                  .FirstOrDefault(); } }

        /// <summary>
        /// Each access builds a new read-only snapshot, so later additions to the aggregate do not
        /// show up in a list already returned.
        /// </summary>
        public ReadOnlyCollection<LapDataItem> LapItems {  get { return lapItems.UniqueElements.ToList().AsReadOnly(); } }

        public ReadOnlyCollection<LapMapBase> LapMaps { get { return lapMaps.UniqueElements.ToList().AsReadOnly(); } }

        public ReadOnlyCollection<LapConstant> LapConstants { get { return lapConstants.UniqueElements.ToList().AsReadOnly(); } }

        /// <summary>
        /// Each read rebuilds the list from all aggregated laps: sorts by start time, drops laps
        /// that start within the debounce period of the last kept lap, then chains end times to the
        /// next lap's start.
        /// </summary>
        public override List<Lap> UniqueElements
        {
            get
            {
                // no need to post process if we don't have any laps
                if (AllElements.Count() == 0)
                {
                    return AllElements;
                }

                var allLapsOrderedByStartTime = GetAllLapsOrderedByStartTime();

                var uniqueLaps = FilterLapsUsingDebouncePeriod(allLapsOrderedByStartTime);

                // re-setting of lap times due to event messages being used to flag the end of the last lap in a session
                // and checks above removing events which fall outside laps
                uniqueLaps = UpdateLapEndTimesFromPreviousLap(uniqueLaps);

                // check the end of lap times and fix if necessary
                for (int i = 1; i < uniqueLaps.Count; i++)
                {   
                    // Prior to SQl Race 7.0, the end time of a lap had a debounce applied as the start times could be effected by spurious data within the first few milliseconds of a lap
                    // This is no longer the case, so moving the lap's end time to the end of the previous lap could cause the end time to be out of sync with the start time. With the debouncing
                    // removed from the lap start times, but not the end times, there can be a variable amount by which the end time and the start time become out of sync.
                    uniqueLaps[i -1].EndTime = uniqueLaps[i].StartTime;
                }

                return uniqueLaps.ToList();
            }
        }

        /// <summary>
        /// The comparer gets the same period so that equality between laps agrees with the
        /// filtering done in UniqueElements.
        /// </summary>
        public void SetDebouncePeriod(long debouncePeriod)
        {
            this.debouncePeriod = debouncePeriod;
            Comparer = new LapEqualityComparer(debouncePeriod);
        }

        internal void AddLapItems(SessionDataItemsCollection<LapDataItem> lapItems)
        {
            this.lapItems.AddList(lapItems);
        }

        internal void AddLapMaps(MapCollection<LapMapBase> lapMaps)
        {
            this.lapMaps.AddList(lapMaps);
        }

        internal void AddLapConstants(SessionDataItemsCollection<LapConstant> lapConstants)
        {
            this.lapConstants.AddList(lapConstants);
        }

        /// <summary>
        /// Each lap's end time becomes the next lap's start time, so consecutive laps never overlap
        /// or leave gaps; the last lap keeps its own end time.
        /// </summary>
        private static IList<Lap> UpdateLapEndTimesFromPreviousLap(IList<Lap> uniqueLaps)
        {
            for (int i = 1; i < uniqueLaps.Count; i++)
            {
                uniqueLaps[i - 1].EndTime = uniqueLaps[i].StartTime;
            }

            return uniqueLaps;
        }

        /// <summary>
        /// Requires at least one lap. Each lap is compared with the last kept lap, not with its
        /// neighbour. With a period of 10, starts 0, 5, 12 and 15 keep 0 and 12, because 15 - 12 is
        /// not more than 10.
        /// </summary>
        private IList<Lap> FilterLapsUsingDebouncePeriod(IList<Lap> orderedLaps)
        {
            var uniqueLaps = new List<Lap>();
            
            var firstLap = orderedLaps[0];
            
            // lap at SessionStart will be 'unique'
            uniqueLaps.Add(new Lap(firstLap)); 

            for (int i = 1; i < orderedLaps.Count; i++)
            {
                var currentLap = orderedLaps[i];

                // Strictly greater, so a lap exactly one debounce period after the last kept lap
                // is dropped.
                if (currentLap.StartTime - firstLap.StartTime > debouncePeriod)
                {
                    uniqueLaps.Add(new Lap(currentLap));
                    
                    firstLap = currentLap;
                }
            }

            return uniqueLaps;
        }

        private List<Lap> GetAllLapsOrderedByStartTime()
        {
            return AllElements.OrderBy(item => item.StartTime).ToList();
        }
    }
}
