using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
	/// <summary>
	/// Represents an event aggregator that fires when a LoggingSetting is changed. 
	/// </summary>
	internal class LoggingSettingsChangedEvent
		: CompositePresentationEvent<LoggingSettings>
	{
	}
}
