/*
 * Exposes the current theme name and raises an event when it changes.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces
{
	using System;

	internal interface IThemeManager : IDisposable
	{
        event EventHandler<ThemeChangedEventArgs> CurrentThemeChanged;

		string CurrentTheme { get; }
	}
}
