using System.Collections.Generic;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Host.Interfaces;

/// <summary>
/// Gives callers a snapshot of the windows the core currently holds.
/// </summary>
public interface IActiveWindowsProvider
{
    /// <summary>
    /// Provides a list of all windows currently referenced in the core.
    /// In theory there should always be at least one window.
    /// </summary>
    IReadOnlyList<IWindow> Provide();
}
