/*
 * Describes a browser group that holds nested child groups, accepts added groups and finds one by
 * identifier.
 */
using System.Collections.Generic;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IBrowserGroup
	{
		string Description { get; }
		IList<IBrowserGroup> Groups { get; }
		string Identifier { get; }

		void Add(IBrowserGroup group);
		void Add(IEnumerable<IBrowserGroup> groups);
		IBrowserGroup GetGroupByIdentifier(string identifier);
	}
}
