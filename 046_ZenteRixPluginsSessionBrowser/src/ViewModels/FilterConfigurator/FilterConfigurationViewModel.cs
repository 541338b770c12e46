using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api.Filter;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator
{
	public class FilterConfigurationViewModel : FilterConfiguration
	{
		public FilterConfigurationViewModel(IEnumerable<FilterGroupViewModel> groups, string keywords, string sortField,
			ListSortDirection sortDirection)
			: base(groups, keywords, sortField, sortDirection)
		{
		}

		/// <summary>
		/// Recomputed on every read: a new list holding only groups that have at least one item,
		/// ordered by name, so callers that mutate groups reach the live objects but not a shared
		/// list.
		/// </summary>
		public IList<FilterGroupViewModel> TypedGroups =>
			Groups.Cast<FilterGroupViewModel>().Where(g => g.Items.Any()).OrderBy(g => g.Name).ToList();

		/// <summary>
		/// True once filter values have been merged in from a data source.
		/// </summary>
		public bool IsLoaded => Groups.Any(g => g.Items.Any());

		public override void Merge(IEnumerable<FilterGroup> groups)
		{
			base.Merge(groups);

			foreach (var filterGroup in groups)
			{
				var viewModelGroup = filterGroup as FilterGroupViewModel;
				var existingGroup = this[filterGroup.Name] as FilterGroupViewModel;

				// the expanded state of the merged groups has to be carried over
				// to the existing groups explicitly.
				if (viewModelGroup != null && existingGroup != null)
				{
					// OR keeps a group open if either side was open; a merge never collapses a
					// group the user had expanded.
					existingGroup.IsExpanded |= viewModelGroup.IsExpanded;
				}
			}
		}
	}
}
