/*
 * Wraps a PageGroup model for the host UI, exposing its title, primary flag and unique id, and
 * builds a right-click menu for it. The menu has a root item named after the title, with one child
 * item for each composite session container controller; every child fires the same command,
 * carrying that container's identifier. Running the command applies the container to each page
 * view model that the dock site manager lists under this group's id. Renaming the root menu item
 * writes back into Title, which then either notifies the owner or retitles the floating window.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Host.Interfaces.Presentation;
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;

namespace ZenteRix.Host.ViewModels
{
	internal class PageGroupViewModel : ViewModelBase, IPageGroupViewModel
	{
		private readonly IAtlasDockSiteManager atlasDockSiteManager;
		private readonly IContextMenuManager contextMenuManager;
		private readonly ISessionService sessionService;
		private readonly Action titleChangedCallback;

		private IContextMenuItemViewModel menuItemViewModel;

		public PageGroupViewModel(IContextMenuManager contextMenuManager, ISessionService sessionService, IAtlasDockSiteManager atlasDockSiteManager, PageGroup pageGroup, Action titleChangedCallback)
		{
			this.contextMenuManager = contextMenuManager;
			this.sessionService = sessionService;
			this.atlasDockSiteManager = atlasDockSiteManager;
			this.titleChangedCallback = titleChangedCallback;

			this.SetModel(pageGroup);

			this.SetCompositeSessionContainerCommand = new DelegateCommand<CompositeSessionContainerIdentifier>(this.ExecuteContainerChangedCommand);
		}

		/// <summary>
		/// True once a Guid other than the default has been stored, which LoadComplete does.
		/// </summary>
		public bool IsLoadComplete => UniqueId != default(Guid);

		public bool IsPrimary
		{
			get => this.PageGroup.IsPrimary;
			set => this.PageGroup.IsPrimary = value;
		}

		public PageGroup PageGroup => this.Model as PageGroup;

		public ICommand SetCompositeSessionContainerCommand { get; }

		public string Title
		{
			get => this.PageGroup.Title;
			// The model is updated first so that UpdateTitle reads the new Title when it pushes
			// the change out.
			set
			{
				this.PageGroup.Title = value;
				this.UpdateTitle();
			}
		}

		public Guid UniqueId
		{
			get => this.PageGroup.UniqueId;
			set => this.PageGroup.UniqueId = value;
		}

		public IContextMenuItemViewModel BuildContextMenu()
		{
			var pageGroupMenuItemViewModel = this.contextMenuManager.CreateMenuItem(
				Title,
				null,
				false,
				null,
				null,
				null,
				true
			);

			// Subscribing means that a rename of the returned item flows back into Title through
			// PageGroupMenuItemViewModelPropertyChanged.
			this.SubscribeToMenuChange(pageGroupMenuItemViewModel);

			this.CreateCompositeSessionContainerSubMenus(pageGroupMenuItemViewModel);

			return pageGroupMenuItemViewModel;
		}

		public bool DeviceHostExists()
		{
			return this.atlasDockSiteManager.FindHostDevice(this.UniqueId);
		}

		public void LoadComplete(Guid uniqueId)
		{
			this.UniqueId = uniqueId;
		}

		public void SubscribeToMenuChange(IContextMenuItemViewModel pageGroupMenuItemViewModel)
		{
			// Each call replaces the tracked item, so dispose unsubscribes only the most recently
			// subscribed one.
			this.menuItemViewModel = pageGroupMenuItemViewModel;

			this.menuItemViewModel.PropertyChanged += this.PageGroupMenuItemViewModelPropertyChanged;
		}

		protected override void OnDisposeManagedResources()
		{
			this.UnsubscribeFromMenuChange();

			base.OnDisposeManagedResources();
		}

		private void CreateCompositeSessionContainerSubMenus(IContextMenuItemViewModel pageGroupMenuItemViewModel)
		{
			foreach (var compositeSessionContainerController in this.sessionService.CompositeSessionContainerControllers)
			{
				// The container's colour becomes a tag icon, which marks each child menu item.
				var iconColor = compositeSessionContainerController.GetContainerIconColor(default);

				var image = IconGenerator.CreateSessionTagIcon(iconColor);

				// The controller's InstanceIdentifier is the command parameter, so
				// ExecuteContainerChangedCommand receives the chosen container.
				var setCompositeSessionContainerMenuItemViewModel = this.contextMenuManager.CreateMenuItem(
					compositeSessionContainerController.DisplayName,
					null,
					false,
					this.SetCompositeSessionContainerCommand,
					compositeSessionContainerController.InstanceIdentifier,
					image,
					false
				);

				pageGroupMenuItemViewModel.AddSubMenu(setCompositeSessionContainerMenuItemViewModel);
			}
		}

		private void ExecuteContainerChangedCommand(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
		{
			this.SelectCompositeSessionContainerForAllChildDisplays(compositeSessionContainerIdentifier);
		}

		private void PageGroupMenuItemViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only changes to Name are mirrored; assigning Title then runs UpdateTitle.
			if (e.PropertyName is nameof(IContextMenuItemViewModel.Name) && sender is IContextMenuItemViewModel pageGroupMenuItemViewModel)
			{
				this.Title = pageGroupMenuItemViewModel.Name;
			}
		}

		private void SelectCompositeSessionContainerForAllChildDisplays(CompositeSessionContainerIdentifier compositeSessionContainerIdentifier)
		{
			// Pages are looked up by this group's UniqueId, so the lookup depends on LoadComplete
			// having set it.
			var pageViewModels = this.atlasDockSiteManager.GetAllPageViewModelsByUniqueId(this.UniqueId);

			foreach (var pageViewModel in pageViewModels)
			{
				pageViewModel.SetCompositeSessionContainer(compositeSessionContainerIdentifier);
			}
		}

		private void UnsubscribeFromMenuChange()
		{
			// Nothing to remove if no menu item was ever subscribed, because menuItemViewModel is still null.
			if (this.menuItemViewModel == null)
			{
				return;
			}

			this.menuItemViewModel.PropertyChanged -= this.PageGroupMenuItemViewModelPropertyChanged;
		}

		private void UpdateTitle()
		{
			// A primary group has no floating window of its own, so only the owner's callback
			// runs, if one was given. Any other group gets its floating window's title set
			// directly.
			if (this.IsPrimary)
			{
				this.titleChangedCallback?.Invoke();

				return;
			}

			this.atlasDockSiteManager.SetFloatingWindowTitle(UniqueId, Title);
		}
	}
}
