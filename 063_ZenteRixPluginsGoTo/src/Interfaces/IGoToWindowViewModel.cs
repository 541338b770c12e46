/*
 * Contract for the go-to window's view model: a SelectedOption picked from GoToOptions, one child
 * view model each for laps, custom markers and exact settings, plus a title, a validity flag, the
 * active session container and a close event.
 */
using System;
using System.Collections.ObjectModel;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.GoTo.Enums;

namespace ZenteRix.Plugins.GoTo.Interfaces;

internal interface IGoToWindowViewModel
{
    event EventHandler? OnCloseRequested;
    GoToSelection SelectedOption { get; set; }
    string Title { get; }
    IGoToLapMarkersViewModel GoToLapMarkersViewModel { get; }
    IGoToCustomMarkersViewModel GoToCustomMarkersViewModel { get; }
    IGoToExactSettingViewModel GoToExactSettingViewModel { get; }
    ObservableCollection<GoToSelection> GoToOptions { get; }
    ICompositeSessionContainerController ActiveCompositeSessionContainer { get; set; }
    bool IsValid { get; }
}
