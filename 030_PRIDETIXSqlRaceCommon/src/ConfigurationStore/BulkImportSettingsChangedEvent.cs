namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    using PRIDETIX.SqlRace.Common.Events;

    /// <summary>BulkImport Settings Changed Event.</summary>
    internal class BulkImportSettingsChangedEvent : CompositePresentationEvent<BulkImportSettings> { }
}
