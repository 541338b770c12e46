using System.Collections.Generic;

namespace ZenteRix.Api.Data.Errors
{
    /// <summary>
    /// An error of a session: its definition and its status over time.
    /// </summary>
    public sealed class ErrorData
    {
        public ErrorData(string name, string description, string groupName, long timeStamp, IReadOnlyDictionary<long, ErrorStatus> statusTimeseries)
        {
            Name = name;
            Description = description;
            GroupName = groupName;
            TimeStamp = timeStamp;
            StatusTimeseries = statusTimeseries;
        }

        public string Name { get; }

        public string Description { get; }

        public string GroupName { get; }

        /// <summary>
        /// The time (ns) of the error's latest change.
        /// </summary>
        public long TimeStamp { get; set; }

        /// <summary>
        /// The error's status by time (ns).
        /// </summary>
        public IReadOnlyDictionary<long, ErrorStatus> StatusTimeseries { get; set; }
    }
}
