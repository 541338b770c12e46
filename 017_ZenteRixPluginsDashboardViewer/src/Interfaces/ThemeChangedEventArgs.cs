using System;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces
{
    /// <summary>
    /// The application theme changed; carries the new theme name.
    /// </summary>
    internal sealed class ThemeChangedEventArgs : EventArgs
    {
        public ThemeChangedEventArgs(string theme)
        {
            Theme = theme;
        }

        public string Theme { get; }
    }
}
