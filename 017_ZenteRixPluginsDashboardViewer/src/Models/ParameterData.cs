using System;
using System.Diagnostics;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    [DebuggerDisplay("{Name}: {RawData}")]
    internal sealed class ParameterData : IDashboardParameterData
    {
        /// <summary>
        /// Stored in nanoseconds so it can be compared directly with Timestamp and the session end
        /// time.
        /// </summary>
        private readonly long staleTime;

        public ParameterData(string name, int staleTimeMs)
        {
            Name      = name;
            // For example, 2000 ms is stored as 2,000,000,000 ns.
            staleTime = TimeSpan.FromMilliseconds(staleTimeMs).ToNanoseconds();
        }

        /// <summary>
        /// Gets or sets the converted value.
        /// </summary>
        public string ConvertedValue { get; set; }

        /// <summary>
        /// Gets or sets whether or not this is a Link parameter.
        /// </summary>
        public bool IsLinkParameter { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the previous raw data.
        /// </summary>
        public string PreviousRawData { get; set; }

        /// <summary>
        /// Gets or sets the raw data.
        /// </summary>
        public string RawData { get; set; }

        /// <summary>
        /// Gets or sets the time stamp (nanoseconds).
        /// </summary>
        public long Timestamp { get; set; }

        /// <summary>
        /// Gets whether or not the data is stale relative to the sessionEndTime.
        /// </summary>
        /// <param name="sessionEndTime">The end time of the session that relates to the parameter data.</param>
        /// <returns>True if the parameter is considered stale; otherwise false.</returns>
        public bool IsStale(long sessionEndTime)
        {
            // A zero stale time or a zero timestamp turns the check off. For example, with 2 s, an
            // end time of 10 s and a timestamp of 7.5 s gives a 2.5 s gap, which is stale.
            if (staleTime > 0 && Timestamp > 0 && sessionEndTime - Timestamp > staleTime)
                return true;

            return false;
        }
    }
}
