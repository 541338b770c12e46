/*
 * View-model contract tracking keyboard and item-grid focus, with commands to step through grid
 * items and action one.
 */
using System.Windows.Input;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	internal interface IGroupedBrowserViewModel
	{
		bool HasKeyboardFocus { get; set; }
		ICommand ItemGridActionSelectedCommand { get; }
		bool ItemGridHasFocus { get; set; }
		ICommand ItemGridNextCommand { get; }
		ICommand ItemGridPreviousCommand { get; }
	}
}
