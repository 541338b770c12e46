using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// The occurrences of one error in a session: from its first occurrence, the status (current
    /// and/or logged) at each timestamp where it changed.
    /// </summary>
    [Serializable]
    public class ErrorData : EntityBase, IErrorData
    {
        public ErrorData(string name, string description, string group, IDictionary<long, ErrorStatusType> timestampAndStatusSeries)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Description = description ?? string.Empty;
            Group = group ?? string.Empty;
            TimestampAndStatusSeries = timestampAndStatusSeries ?? new SortedDictionary<long, ErrorStatusType>();
        }

        public string Name { get; }

        public string Description { get; }

        /// <summary>
        /// The application group of the error definition this error belongs to.
        /// </summary>
        public string Group { get; }

        public long FirstOccurrenceTimestamp => TimestampAndStatusSeries.Count == 0 ? 0 : TimestampAndStatusSeries.Keys.Min();

        public IDictionary<long, ErrorStatusType> TimestampAndStatusSeries { get; set; }

        /// <summary>
        /// True when the last status change at or before time left the error current.
        /// </summary>
        internal bool IsCurrentAt(long time)
        {
            var changes = TimestampAndStatusSeries.Where(x => x.Key <= time).ToList();
            if (changes.Count == 0)
            {
                return false;
            }

            return changes.OrderBy(x => x.Key).Last().Value.HasFlag(ErrorStatusType.ErrorCurrent);
        }

        public override string ToString()
        {
            return $"Name: {Name}, Group: {Group}, FirstOccurrenceTimestamp: {FirstOccurrenceTimestamp}, Changes: {TimestampAndStatusSeries.Count}";
        }
    }
}
