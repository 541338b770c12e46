using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents the event that gets fired when rda settings are changed
    /// </summary>
    internal class RdaSettingsChangedEvent
        : CompositePresentationEvent<RdaSettings>
    {
    }
}
