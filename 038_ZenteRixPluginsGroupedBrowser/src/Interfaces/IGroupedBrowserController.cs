/*
 * Common contract for grouped browser controllers: they expose groups, a selected group and the
 * filtered items, raise events when groups or items are refreshed, and report property changes.
 * ActionItem asks the controller to raise BrowserGroupItemActionRequested for an item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZenteRix.Plugins.GroupedBrowser.Models;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IGroupedBrowserController : INotifyPropertyChanged
	{
		event EventHandler<BrowserGroupItemActionRequestedEventArgs> BrowserGroupItemActionRequested;
		event EventHandler FilteredRefreshed;
		event EventHandler GroupsRefreshed;

		IReadOnlyList<IBrowserGroupItem> Filtered { get; }
		IReadOnlyList<IBrowserGroup> Groups { get; }
		IBrowserGroup SelectedGroup { get; set; }

		void ActionItem(IBrowserGroupItem browserGroupItem);
	}
}
