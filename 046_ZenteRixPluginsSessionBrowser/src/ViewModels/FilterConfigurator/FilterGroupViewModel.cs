/*
 * Adds WPF binding support to a filter group: a three-state IsChecked, an IsEnabled that is true
 * when the group has items, and an IsExpanded that notifies on change. Clone passes a new
 * FilterGroupViewModel to the base clone, so copies keep this type.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api.Filter;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator
{
	/// <summary>
	/// This class overrides the FilterGroup so it can support us underneath WPF.
	/// </summary>
	public class FilterGroupViewModel : FilterGroup, INotifyPropertyChanged
	{
		public FilterGroupViewModel(FilterGroup filterGroup)
			: base(filterGroup.Name, filterGroup.Items)
		{
		}

		public FilterGroupViewModel(string name = null, IList<FilterItem> items = null)
			: base(name, items)
		{
		}

		/// <summary>
		/// Empty gives false, full gives true and a partial selection gives null. IsEmpty is tested
		/// first, so a group that is both empty and full reports false.
		/// </summary>
		public bool? IsChecked => IsEmpty ? false : IsFull ? true : null;

		public bool IsEnabled => Items.Any();

		private bool isExpanded;

		public bool IsExpanded
		{
			get => isExpanded;

			set
			{
				if (isExpanded != value)
				{
					isExpanded = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
				}
			}
		}

		public override FilterGroup Clone()
		{
			return base.Clone(new FilterGroupViewModel());
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
