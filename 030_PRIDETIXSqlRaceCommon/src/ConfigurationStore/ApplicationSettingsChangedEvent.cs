namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    using PRIDETIX.SqlRace.Common.Events;

    /// <summary>General Options Settings Changed Event.</summary>
    internal class ApplicationSettingsChangedEvent : CompositePresentationEvent<ApplicationSettings> { }
}
