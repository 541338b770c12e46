/*
 * Main window view model exposing the status bar view model and a floating-window-opened
 * notification that carries a title callback.
 */
using System;

namespace ZenteRix.Host.Interfaces.Presentation;

internal interface IMainWindowViewModel
{
    IAtlasStatusBarViewModel AtlasStatusBarViewModel { get; set; }
    void NotifyFloatingWindowOpened(Guid uniqueId, Action<string> pageGroupTitleCallback);
}
