namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

/// <summary>
/// The lap list of the lap markers and exact settings tabs.
/// </summary>
public interface IGotoLapMarkersComponentViewModel : IGotoMarkersComponentViewModelBase
{
}
