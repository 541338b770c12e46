/*
 * Contract for searching a list of browser items by text, with an optional result limit.
 */
using System.Collections.Generic;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IBrowserGrouptemFilterService
	{
		IReadOnlyList<IBrowserGroupItem> Search(IReadOnlyList<IBrowserGroupItem> source, string searchText, int maximumResult = -1);
	}
}
