using System.Collections.Generic;

namespace ZenteRix.Host.Interfaces;

/// <summary>
/// Lists every display that was detected.
/// </summary>
public interface IDisplayScreenProvider
{
    IReadOnlyList<IDisplayScreen> Provide();

    /// <summary>
    /// Returns the display screen covering the center of the Atlas main window display - will use the default if unable to locate the
    /// Atlas main window, or the main window is not on one of the detected displays
    /// </summary>
    IDisplayScreen GetAtlasMainWindowScreen();
}
