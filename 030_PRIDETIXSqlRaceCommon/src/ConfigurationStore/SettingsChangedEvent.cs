using System.Collections.Generic;
using PRIDETIX.SqlRace.Common.Events;
using PRIDETIX.SqlRace.Common.ConfigurationStore;


namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Event that notifies when Input settings has been changed by the user.
    /// </summary>
    public class SettingsChangedEvent : CompositePresentationEvent<KeyValuePair<string, List<Setting>>>
    {
    }
}
