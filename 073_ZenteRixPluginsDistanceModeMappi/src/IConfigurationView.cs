namespace ZenteRix.Plugins.DistanceModeMapping;

/// <summary>
/// Marks the mapping's own configuration view, whose view model the mapping disposes with it.
/// </summary>
public interface IConfigurationView
{
}
