namespace ZenteRix.Plugins.GoTo.Interfaces;

/// <summary>
/// The lap markers tab of the Go To window.
/// </summary>
public interface IGoToLapMarkersViewModel : IGoToMarkersViewModelBase
{
}
