using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    /// <summary>
    /// Models a live session.
    /// </summary>
    internal sealed class LiveSession : IDashboardLiveSession
    {
        /// <summary>
        /// With the default of 0, the first IncrementUpdateTime call marks the session as stale,
        /// even when 0 ms is passed.
        /// </summary>
        private readonly long staleTimeMs;
        /// <summary>
        /// This lock guards the counter and IsStale together, so readers never see a count that
        /// disagrees with the flag.
        /// </summary>
        private readonly object staleTimeLock = new object();
        private readonly ITimeProvider timeProvider;
        /// <summary>
        /// This is an accumulated count rather than a timestamp; callers add elapsed ticks, for
        /// example four 250 ms ticks reach 1000 ms.
        /// </summary>
        private int millisecondsSinceLastUpdate;

        public LiveSession(ITimeProvider timeProvider, string sessionKey, IEnumerable<IDashboardParameterData> parameterData,
                           int sessionStaleTimeMs = 0)
        {
            this.timeProvider = timeProvider;
            Key                     = sessionKey;
            staleTimeMs             = sessionStaleTimeMs;
            // The list is copied so that later changes to the caller's sequence do not change this
            // session's parameters.
            ParameterData           = new List<IDashboardParameterData>(parameterData);
        }

        /// <summary>
        /// Indexer. Gets the parameter data for the given name.
        /// </summary>
        /// <remarks>
        /// We return IDashboardParameterData and not DashboardParameterData since callers of the session object
        /// should never be able to modify the data they see.
        /// </remarks>
        public IDashboardParameterData this[string parameterName]
        {
            get
            {
                // A linear scan is used, and the first name to match wins; if no name matches, the
                // result is null.
                var count = ParameterData.Count;
                for (var i = 0; i < count; i++)
                {
                    var parameter = ParameterData[i];
                    if (parameter.Name == parameterName)
                        return parameter;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets whether or not the session is stale.
        /// </summary>
        public bool IsStale { get; private set; }

        /// <summary>
        /// Gets the session key.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// Gets or sets the last update time.
        /// </summary>
        public DateTime LastUpdateTime { get; set; }

        /// <summary>
        /// Gets the parameter data.
        /// </summary>
        public IReadOnlyList<IDashboardParameterData> ParameterData { get; private set; }

        /// <summary>
        /// Gets or sets the server IP address.
        /// </summary>
        public string ServerIpAddress { get; set; }

        /// <summary>
        /// Gets or sets the name of the server.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Increments the update time.
        /// </summary>
        /// <param name="milliseconds">The milliseconds.</param>
        public void IncrementUpdateTime(int milliseconds)
        {
            lock (staleTimeLock)
            {
                millisecondsSinceLastUpdate += milliseconds;
                // Staleness starts once the count reaches the threshold; for example, with
                // staleTimeMs 1000, 1000 ms is stale and 999 is not.
                IsStale                     =  millisecondsSinceLastUpdate >= staleTimeMs;
            }
        }

        /// <summary>
        /// Resets the last updated time.
        /// </summary>
        public void ResetLastUpdatedTime()
        {
            lock (staleTimeLock)
            {
                IsStale                     = false;
                millisecondsSinceLastUpdate = 0;
                // LastUpdateTime is set inside the lock so that it stays consistent with the count
                // being reset to zero.
                LastUpdateTime              = timeProvider.Now;
            }
        }
    }
}
