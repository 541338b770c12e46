using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A live session a dashboard server sends: its parameters' latest values, and the server it comes from.
    /// </summary>
    public interface IDashboardLiveSession
    {
        IDashboardParameterData this[string parameterName] { get; }

        string ConnectionString { get; set; }

        long EndTime { get; set; }

        string Identifier { get; set; }

        bool IsStale { get; }

        string Key { get; }

        DateTime LastUpdateTime { get; set; }

        IReadOnlyList<IDashboardParameterData> ParameterData { get; }

        string ServerIpAddress { get; set; }

        string ServerName { get; set; }

        void IncrementUpdateTime(int milliseconds);

        void ResetLastUpdatedTime();
    }
}
