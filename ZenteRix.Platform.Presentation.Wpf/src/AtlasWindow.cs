using System;
using System.Windows;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Platform.Presentation.Wpf
{
    /// <summary>
    /// The program's window base: an <see cref="IWindow"/> that runs its loaded and closed actions when it is
    /// loaded and closed.
    /// </summary>
    public class AtlasWindow : Window, IWindow
    {
        public AtlasWindow()
        {
            Loaded += (s, e) => LoadedAction?.Invoke();
            Closed += (s, e) => ClosedAction?.Invoke();
        }

        public Action LoadedAction { get; set; }

        public Action ClosedAction { get; set; }
    }
}
