/*
 * Backs the filter configurator panel: it exposes the controller's configuration, available groups
 * and favourites for binding, and turns user actions into controller calls. These values are read
 * from the controller on every access. The controller's three change events raise PropertyChanged
 * for the matching property so that bindings fetch fresh values. Group and item clicks save the
 * controller's state and then announce the configuration change. Saving and renaming a favourite
 * go through a modal SaveFilterFavouriteDialogView and call the controller only when the dialog
 * ends with OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Filter;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Plugins.SessionBrowser.Controllers;
using ZenteRix.Plugins.SessionBrowser.Controllers.Filter;
using ZenteRix.Plugins.SessionBrowser.Model;
using ZenteRix.Plugins.SessionBrowser.Model.Filter;
using ZenteRix.Plugins.SessionBrowser.Views;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.FilterConfigurator
{
	public class FilterConfiguratorViewModel : BindableBase
	{
		private readonly IFilterConfiguratorController filterController;

		public FilterConfiguratorViewModel(IFilterConfiguratorController filterController)
		{
			this.filterController = filterController;
			ItemClickCommand = new DelegateCommand<FilterItem>(OnItemClick);
			GroupClickCommand = new DelegateCommand<FilterGroup>(OnGroupClick);
			GroupsCollapseAllCommand = new DelegateCommand(OnGroupsCollapseAll);
			GroupsClearAllCommand = new DelegateCommand(OnGroupsClearAll);
			GroupToggleVisibilityCommand = new DelegateCommand<GroupStatus>(OnGroupToggleVisibility);
			SelectFavouriteCommand = new DelegateCommand<FavouriteItem>(OnFavouriteSelected);
			SaveFavouriteCommand = new DelegateCommand<Window>(OnFavouriteSave);
			// Remove and rename are enabled only for FavouriteItem parameters, so the casts in
			// their handlers hold whenever the command is run after a CanExecute check.
			RemoveFavouriteCommand = new DelegateCommand<object>(OnFavouriteRemove, i => (i is FavouriteItem));
			RenameFavouriteCommand = new DelegateCommand<object>(OnFavouriteRename, i => (i is FavouriteItem));

			this.filterController.ConfigurationChanged +=
				FilterControllerConfigurationChanged;
			this.filterController.FavouritesChanged +=
				FilterControllerFavouritesChanged;
			this.filterController.SourceCollectionChanged +=
				FilterControllerSourceCollectionChanged;
		}

		/// <summary>
		/// Each read calls the controller again. AvailableGroups, Favourites and FolderFavourites
		/// return new list copies, so the view sees changes only after a matching PropertyChanged.
		/// </summary>
		public List<GroupStatus> AvailableGroups => filterController.AvailableGroups();

		public FilterConfigurationViewModel Configuration => filterController.CustomizedConfiguration;

		public List<FilterFavouriteItem> Favourites => filterController.Favourites.ToList();

		/// <summary>
		/// Starts expanded. The setter raises PropertyChanged on every assignment, even when the
		/// value is unchanged.
		/// </summary>
		private bool favouritesIsExpanded = true;

		public bool FavouritesIsExpanded
		{
			get => favouritesIsExpanded;

			set
			{
				favouritesIsExpanded = value;
				OnPropertyChanged("FavouritesIsExpanded");
			}
		}

		public List<FolderFavouriteItem> FolderFavourites => filterController.FolderFavourites.ToList();

		public ICommand GroupClickCommand { get; }

		public ICommand GroupsClearAllCommand { get; }

		public ICommand GroupsCollapseAllCommand { get; }

		public ICommand GroupToggleVisibilityCommand { get; }

		public ICommand ItemClickCommand { get; }

		public ICommand RemoveFavouriteCommand { get; }

		public ICommand RenameFavouriteCommand { get; }

		public ICommand SaveFavouriteCommand { get; }

		public ICommand SelectFavouriteCommand { get; }

		/// <summary>
		/// Handles when the filter configuration changes.
		/// </summary>
		private void FilterControllerConfigurationChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("Configuration");
		}

		/// <summary>
		/// Handles when the filter favourites change.
		/// </summary>
		private void FilterControllerFavouritesChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("Favourites");
		}

		/// <summary>
		/// Handles when the filter source collection changes.
		/// </summary>
		private void FilterControllerSourceCollectionChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("AvailableGroups");
		}

		private void OnFavouriteRemove(object obj)
		{
			var favourite = (FavouriteItem)obj;
			filterController.RemoveFavourite(favourite.Name);
		}

		private void OnFavouriteRename(object obj)
		{
			var favourite = (FavouriteItem)obj;
			var dialogVM = new SaveFilterFavouriteDialogViewModel(filterController);

			// The dialog opens showing the current name. The rename from the old name to the
			// edited name is applied only on OK.
			dialogVM.FileName = favourite.Name;

			var dialogView = new SaveFilterFavouriteDialogView(dialogVM);

			dialogView.ShowDialog();

			if (dialogVM.DialogResult == DialogResult.OK)
			{
				filterController.RenameFavourite(favourite.Name, dialogVM.FileName);
			}
		}

		private void OnFavouriteSave(Window owner)
		{
			var dialogVM = new SaveFilterFavouriteDialogViewModel(filterController);
			// The owner window comes from the command parameter, so the modal dialog is tied to
			// that window.
			var dialogView = new SaveFilterFavouriteDialogView(dialogVM) {Owner = owner};

			dialogView.ShowDialog();

			if (dialogVM.DialogResult == DialogResult.OK)
			{
				filterController.CreateFavourite(dialogVM.FileName);
			}
		}

		private void OnFavouriteSelected(FavouriteItem fi)
		{
			// Only filter favourites can be toggled. Folder favourites and any other item are
			// ignored.
			if (!(fi is FilterFavouriteItem item))
				return;

			// Choosing an unselected favourite applies it through the controller. Choosing the
			// active one again clears its flag and clears all groups, so a second click turns the
			// favourite off.
			if (!item.IsSelected)
			{
				filterController.SelectFavourite(fi.Name);
			}
			else
			{
				item.IsSelected = false;
				filterController.ClearAllGroups();
			}
		}

		/// <summary>
		/// Process click of a filter group
		/// </summary>
		private void OnGroupClick(FilterGroup sender)
		{
			// A full group is emptied, and an empty or partly filled group is filled. So the first
			// click on a partial group selects everything in it.
			if (sender.IsFull)
			{
				sender.Empty();
			}
			else
			{
				sender.Fill();
			}

			// save state 
			filterController.SaveState();
			// SaveState runs before OnConfigurationChanged, so listeners are notified only after
			// the state has been stored.
			filterController.OnConfigurationChanged();
		}

		private void OnGroupsClearAll()
		{
			filterController.ClearAllGroups();
		}

		/// <summary>
		/// Collapses all categories
		/// </summary>
		private void OnGroupsCollapseAll()
		{
			// collapse all the groups
			var collapseGroups = Configuration.TypedGroups.Any(g => g.IsExpanded);

			// TypedGroups is rebuilt on every access and covers only groups that have items,
			// sorted by name, so groups without items keep their expansion state. When no group is
			// expanded, nothing changes.
			if (collapseGroups)
				foreach (var group in Configuration.TypedGroups)
					group.IsExpanded = false;
		}

		/// <summary>
		/// Toggles group visibility
		/// </summary>
		private void OnGroupToggleVisibility(GroupStatus group)
		{
			// Visible sets the direction: true adds the group name to the controller's explicit
			// group names, and false removes it.
			if (group.Visible)
			{
				filterController.AddExplicitGroupName(group.Name);
			}
			else
			{
				filterController.RemoveExplicitGroupName(group.Name);
			}
		}

		/// <summary>
		/// Process click of a filter item
		/// </summary>
		private void OnItemClick(FilterItem sender)
		{
			// save state 
			filterController.SaveState();
			// An item click only saves the controller's state and raises its configuration change.
			// The clicked item itself is not touched here.
			filterController.OnConfigurationChanged();
		}
	}
}
