using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
	/// <summary>
	/// Represents an event aggregator that fires when a generic setting has changed. 
	/// </summary>
	internal class GenericSettingsChangedEvent : CompositePresentationEvent<string>
	{
	}
}
