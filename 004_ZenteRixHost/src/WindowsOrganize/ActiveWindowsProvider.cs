/*
 * Returns a new list, on each call, of the application's windows that are visible and also
 * implement IWindow. Hidden windows and plain WPF windows are left out. The screen organiser
 * checks these windows against the monitor bounds.
 */
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Host.Interfaces;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;

namespace ZenteRix.Host.WindowsOrganize
{
    [ExcludeFromCodeCoverage]
    internal class ActiveWindowsProvider : IActiveWindowsProvider
    {
        public IReadOnlyList<IWindow> Provide()
        {
            return Application.Current.Windows
                        .Cast<Window>()
                        .Where(window => window.IsVisible && window is IWindow)
                        .Cast<IWindow>()
                        .ToList();
        }
    }
}
