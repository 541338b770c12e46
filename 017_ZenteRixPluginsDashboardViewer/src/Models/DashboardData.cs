using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    /// <summary>
    /// Models dashboard data.
    /// </summary>
    internal struct DashboardData
    {
        /// <summary>
        /// The session key.
        /// </summary>
        public string SessionKey;
        /// <summary>
        /// The identifier.
        /// </summary>
        public string Identifier;
        /// <summary>
        /// The raw data.
        /// </summary>
        public string RawData;
        /// <summary>
        /// The converted value.
        /// </summary>
        public string ConvertedValue;
        /// <summary>
        /// The timestamp (nanoseconds).
        /// </summary>
        public long Timestamp;

        /// <summary>
        /// Converts the instance to a readable string.
        /// </summary>
        /// <returns>The instance as a readable string.</returns>
        public override string ToString() => $"[SessionKey: {SessionKey}, Identifier: {Identifier}, RawData: {RawData}, " +
                                             $"ConvertedValue: {ConvertedValue}, Timestamp: {Timestamp}]";
    }
}
