using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Infrastructure.MemoryManager;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    /// <summary>
    /// What of a session an export holds: the parameters named (all when none are), the laps at
    /// the positions given in the session's laps ordered by start time (all when none are) within
    /// the custom time range, and which entities.
    /// </summary>
    internal class SessionExportSelection
    {
        public static readonly SessionExportSelection WholeSession = new SessionExportSelection(null, null, null, null, true, true, true, true, null);

        private readonly HashSet<string> parameters;
        private readonly HashSet<int> laps;
        private List<TimeRange> lapRanges;

        public SessionExportSelection(IEnumerable<string> parameters, IEnumerable<int> laps, long? startTime, long? endTime,
            bool exportEvents, bool exportErrors, bool exportMarkers, bool exportSessionConstants, string sessionIdentifier)
        {
            this.parameters = parameters == null || !parameters.Any() ? null : new HashSet<string>(parameters);
            this.laps = laps == null || !laps.Any() ? null : new HashSet<int>(laps);
            StartTime = startTime;
            EndTime = endTime;
            ExportEvents = exportEvents;
            ExportErrors = exportErrors;
            ExportMarkers = exportMarkers;
            ExportSessionConstants = exportSessionConstants;
            SessionIdentifier = string.IsNullOrEmpty(sessionIdentifier) ? null : sessionIdentifier;
        }

        public long? StartTime { get; }

        public long? EndTime { get; }

        public bool ExportEvents { get; }

        public bool ExportErrors { get; }

        public bool ExportMarkers { get; }

        public bool ExportSessionConstants { get; }

        /// <summary>
        /// The identifier the exported session takes; null to keep the session's.
        /// </summary>
        public string SessionIdentifier { get; }

        public bool SelectsParameters => parameters != null;

        public bool SelectsTime => laps != null || StartTime.HasValue || EndTime.HasValue;

        public bool IncludesParameter(ParameterBase parameter)
        {
            return parameters == null || parameters.Contains(parameter.Identifier);
        }

        /// <summary>
        /// Whether the lap at that position in the session's laps ordered by start time goes into the export.
        /// </summary>
        public bool IncludesLap(Lap lap, int position)
        {
            return (laps == null || laps.Contains(position)) && Overlaps(lap.StartTime, lap.StartTime);
        }

        public bool IncludesTime(long? time)
        {
            return !time.HasValue || Overlaps(time.Value, time.Value);
        }

        /// <summary>
        /// Whether a stored slot of data or events goes into the export: events when they are
        /// exported, channel data of the channels given (all when null); each within the time range
        /// (of a slot of events, only the events within it are kept).
        /// </summary>
        public bool IncludesEntry(FileStreamIndexEntry entry, ISet<uint> channelIds)
        {
            var wanted = (int)entry.ChannelType == (int)PRIDETIX.SqlRace.Enumerators.ChannelDataSourceType.EventData ? ExportEvents : channelIds == null || channelIds.Contains(entry.Id);
            return wanted && Overlaps(entry.StartTimestamp, entry.EndTimestamp);
        }

        /// <summary>
        /// Narrows the time range to the selected laps, one range each: from its start to the next
        /// lap's start, the last lap open at its end.
        /// </summary>
        public SessionExportSelection ForSession(Session session)
        {
            var ordered = session.LapCollection.OrderBy(x => x.StartTime).ToList();
            var ranges = ordered.Select((lap, i) => new TimeRange(lap.StartTime, i + 1 < ordered.Count ? ordered[i + 1].StartTime : long.MaxValue))
                .Where((x, i) => laps != null && laps.Contains(i)).ToList();
            if (ranges.Count == 0)
            {
                return this;
            }

            return new SessionExportSelection(parameters, laps, StartTime, EndTime,
                ExportEvents, ExportErrors, ExportMarkers, ExportSessionConstants, SessionIdentifier) { lapRanges = ranges };
        }

        private bool Overlaps(long start, long end)
        {
            return (!EndTime.HasValue || start <= EndTime.Value) && (!StartTime.HasValue || end >= StartTime.Value)
                && (lapRanges == null || lapRanges.Any(x => x.Overlaps(new TimeRange(start, end))));
        }
    }
}
