namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

/// <summary>
/// The marker list of the custom markers tab.
/// </summary>
public interface IGotoCustomMarkersComponentViewModel : IGotoMarkersComponentViewModelBase
{
}
