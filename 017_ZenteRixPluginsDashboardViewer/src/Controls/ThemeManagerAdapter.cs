/*
 * Wraps the static ThemeManager behind IThemeManager: it takes the current theme name at
 * construction, copies each change into CurrentTheme and raises an instance event carrying the new
 * name. Disposing removes the handler from the static event, which would otherwise keep this
 * instance reachable.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Core.System;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ActiproSoftware.Windows.Themes;

namespace ZenteRix.Plugins.Dashboard.Viewer.Controls;

[ExcludeFromCodeCoverage]
internal sealed class ThemeManagerAdapter : DisposableBase, IThemeManager
{
	public ThemeManagerAdapter()
	{
		CurrentTheme = ThemeManager.CurrentTheme;
		ThemeManager.CurrentThemeChanged += OnCurrentChangeChanged;
	}

	public event EventHandler<ThemeChangedEventArgs> CurrentThemeChanged;

	public string CurrentTheme { get; private set; }

	protected override void OnDisposeManagedResources()
	{
		ThemeManager.CurrentThemeChanged -= OnCurrentChangeChanged;
	}

	private void OnCurrentChangeChanged(object sender, EventArgs e)
	{
		CurrentTheme = ThemeManager.CurrentTheme;
		CurrentThemeChanged?.Invoke(this, new ThemeChangedEventArgs(CurrentTheme));
	}
}
