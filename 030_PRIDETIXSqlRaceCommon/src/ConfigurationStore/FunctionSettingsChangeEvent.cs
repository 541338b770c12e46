using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents an event aggregator that fires when a FunctionWatcherSettings object has changed. 
    /// </summary>
    internal class FunctionSettingsChangeEvent : CompositePresentationEvent<FunctionWatcherSettings>
    {

    }
}
