using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents an event aggregator that fires when a ServerSetting is changed. 
    /// </summary>
    internal class ServerSettingsChangedEvent
        : CompositePresentationEvent<ServerSettings>
    {
    }
}
