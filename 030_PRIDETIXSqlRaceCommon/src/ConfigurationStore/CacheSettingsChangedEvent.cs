using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents an event aggregator that fires when a CacheSetting is changed. 
    /// </summary>
    internal class CacheSettingsChangedEvent
        : CompositePresentationEvent<CacheSettings>
    {
    }
}
