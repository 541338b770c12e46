// Stand-in for ActiproSoftware.Windows.Themes.ThemeManager (Actipro WPF controls): switches the application between the named themes.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Themes
{
    /// <summary>
    /// Holds the current theme. A theme is one of the <see cref="ThemeName"/> names; any other
    /// name is refused. While native themes are enabled, the theme's colours are put into the
    /// application's resources under the system colour keys, so the plain WPF controls take them.
    /// </summary>
    public static class ThemeManager
    {
        private static readonly Dictionary<string, (Color Background, Color Control, Color Text)> Palettes = new Dictionary<string, (Color, Color, Color)>
        {
            [nameof(ThemeName.DustyOlive)] = (Color.FromRgb(0xE8, 0xE6, 0xD5), Color.FromRgb(0xC9, 0xC6, 0xA6), Color.FromRgb(0x30, 0x30, 0x20)),
            [nameof(ThemeName.MetroDark)] = (Color.FromRgb(0x1E, 0x1E, 0x1E), Color.FromRgb(0x33, 0x33, 0x33), Color.FromRgb(0xF0, 0xF0, 0xF0)),
        };

        private static string currentTheme;

        public static bool AreNativeThemesEnabled { get; set; }

        /// <summary>
        /// Raised when the current theme is set to another theme.
        /// </summary>
        public static event EventHandler CurrentThemeChanged;

        public static string CurrentTheme
        {
            get { return currentTheme; }
            set
            {
                if (value == null || !Palettes.TryGetValue(value, out var palette))
                {
                    throw new ArgumentException($"'{value}' is not a known theme.", nameof(value));
                }

                var changed = currentTheme != value;
                currentTheme = value;
                if (AreNativeThemesEnabled && Application.Current != null)
                {
                    ResourceDictionary resources = Application.Current.Resources;
                    resources[SystemColors.WindowBrushKey] = new SolidColorBrush(palette.Background);
                    resources[SystemColors.ControlBrushKey] = new SolidColorBrush(palette.Control);
                    resources[SystemColors.WindowTextBrushKey] = new SolidColorBrush(palette.Text);
                    resources[SystemColors.ControlTextBrushKey] = new SolidColorBrush(palette.Text);
                    resources[AssetResourceKeys.ControlForegroundNormalBrushKey] = new SolidColorBrush(palette.Text);
                }

                if (changed)
                {
                    CurrentThemeChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }
    }
}
