using System.ComponentModel.Composition;
using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

/// <summary>
/// Automatic is zero, so a default Mode value reads as Automatic.
/// </summary>
public enum Mode
{
    Automatic = 0,
    Manual = 1
}

/// <summary>
/// Interface that must be implemented by all data services. Data services are the
/// components that actually create, modify and delete data in SQLrace.
/// </summary>
[InheritedExport]
public interface IDataService
{
    /// <summary>
    /// Gets the name of this data service.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the description of this data service.
    /// </summary>
    string Description { get; }

    /// <summary>
    /// Gets the mode of this data service.
    /// </summary>
    Mode Mode { get; }

    /// <summary>
    /// Gets if this data service has been provided with all of its configuration and is
    /// ready to perform its function.
    /// </summary>
    bool Configured { get; }

    /// <summary>
    /// Function called to allow the data service to initialize itself using the provided datasource
    /// settings. Once this is executed and the settings are valid, the data service should be ready
    /// to operate.
    /// </summary>
    /// <param name="settingsStore">A settings store representing the datasource's configuration.</param>
    void Initialize(ISettingsStore settingsStore);
}
