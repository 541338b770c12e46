namespace ZenteRix.Plugins.GoTo.Interfaces;

/// <summary>
/// The custom markers tab of the Go To window.
/// </summary>
public interface IGoToCustomMarkersViewModel : IGoToMarkersViewModelBase
{
}
