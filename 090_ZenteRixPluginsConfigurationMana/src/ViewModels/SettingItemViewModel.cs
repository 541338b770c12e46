/*
 * A node of the checkable settings tree that the import/export view model builds from
 * configuration XML. Each node holds a display name, selection, visibility and expansion flags,
 * and a child list exposed through a collection view; AddNode appends a child, refreshes that view
 * and raises its change notification.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;

namespace ZenteRix.Plugins.ConfigurationManagement.ViewModels
{
	internal class SettingItemViewModel : ViewModelBase, ISettingItemViewModel
	{
		private bool isSelected;
		private bool isVisible;
		private string settingName;
		private bool isExpanded;

		public SettingItemViewModel()
		{
			SettingItemsViewModels = new List<ISettingItemViewModel>();
			SettingItemsView = CreateSettingItemsView();
			IsVisible = true;
		}

		public bool IsVisible
		{
			get
			{
				return (isVisible);
			}

			set
			{
				SetProperty(ref isVisible, value, "IsVisible");
			}
		}

		public bool IsExpanded
		{
			get
			{
				return isExpanded;
			}

			set
			{
				SetProperty(ref isExpanded, value, "IsExpanded");
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}

			set
			{
				// The value is pushed to each child only when SetProperty reports a change; each
				// child's setter passes it further down, so one check box ticks or clears a whole
				// branch.
				var selected = SetProperty(ref isSelected, value, "IsSelected");

				if (!selected)
				{
					return;
				}

				foreach (var viewModel in SettingItemsViewModels)
				{
					viewModel.IsSelected = value;
				}
			}
		}

		public IList<ISettingItemViewModel> SettingItemsViewModels { get; }

		public void AddNode(ISettingItemViewModel node)
		{
			SettingItemsViewModels.Add(node);
			SettingItemsView.Refresh();
			NotifyPropertyChanged("SettingItemsView");
		}

		public ICollectionView SettingItemsView { get; }

		public string SettingName
		{
			get
			{
				return settingName;
			}

			set
			{
				settingName = PutBackSpaces(value);
			}
		}

		/// <summary>
		/// Turns every underscore into a space, then trims leading whitespace. Example:
		/// "_Database_Connection_-_Main" becomes "Database Connection - Main". A null value throws
		/// in Replace.
		/// </summary>
		private string PutBackSpaces(string val)
		{
			return val.Replace("_", " ").TrimStart();
		}

		private ICollectionView CreateSettingItemsView()
		{
			// The view wraps the same list AddNode appends to, so nodes added later show up after
			// the view is refreshed.
			return new ListCollectionView(SettingItemsViewModels as IList);
		}
	}
}
