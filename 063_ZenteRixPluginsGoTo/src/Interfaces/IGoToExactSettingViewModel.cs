namespace ZenteRix.Plugins.GoTo.Interfaces;

/// <summary>
/// The exact time or distance tab of the Go To window.
/// </summary>
public interface IGoToExactSettingViewModel : IGoToMarkersViewModelBase
{
}
