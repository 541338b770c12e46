/*
 * Keeps a list of page group view models in step with the current workbook and rebuilds the page
 * groups submenu under the View menu from that list. The rebuild runs on a ShowPageGroups signal,
 * on the menu manager's MenuUpdated event, when that submenu opens, after a primary is added and
 * on Refresh. Each rebuild first looks up the menu item by path, and if it is not found yet the
 * rebuild is skipped until a later trigger. During a rebuild, non-primary groups that have
 * finished loading but no longer have a device host are removed from both the list and the
 * workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Host.Interfaces.Docking;
using ZenteRix.Host.Interfaces.Presentation;
using ZenteRix.Platform.Presentation.Wpf.Properties;

namespace ZenteRix.Host.Docking
{
    internal class PageGroupManager : DisposableBase, IPageGroupManager
    {
        /// <summary>
        /// True while any view model has not yet been given its unique id through
        /// AssignMissingPageGroupUniqueId.
        /// </summary>
        public bool IsAnyPageGroupHostUnassigned => pageGroupViewModels.Any(pg => !pg.IsLoadComplete);

        public bool PrimaryExists => pageGroupViewModels.Any(pg => pg.IsPrimary);
        
        private readonly IMenuManager menuManager;
        private readonly IPageGroupsViewModelFactory pageGroupsViewModelFactory;
        private readonly IWorkbookService workbookService;
        private readonly ISignalBus signalBus;

        private readonly IList<IPageGroupViewModel> pageGroupViewModels = new List<IPageGroupViewModel>();

        private bool isSubscribedToPageGroupsMenuOpen;
        private IMenuItemViewModel pageGroupsMenuViewModel;

        
        public PageGroupManager(ISignalBus signalBus, IMenuManager menuManager, IWorkbookService workbookService, IPageGroupsViewModelFactory pageGroupsViewModelFactory)
        {
            this.signalBus = signalBus;
            this.menuManager = menuManager;
            this.workbookService = workbookService;
            this.pageGroupsViewModelFactory = pageGroupsViewModelFactory;
            
            SubscribeToSignals();
            SubscribeToEvents();
        }

        /// <summary>
        /// The view model is created without a title callback; passing addModel as false skips
        /// adding the group to the workbook, for groups that already come from it.
        /// </summary>
        public void AddViewModel(PageGroup pageGroup, bool addModel = true)
        {
            var viewModel = pageGroupsViewModelFactory.Create(pageGroup, null);

            pageGroupViewModels.Add(viewModel);

            // When setting the workbook, we need to add the pageGroups to the model manager
            if (addModel)
            {
                workbookService.CurrentWorkbook.PageGroups.Add(pageGroup);
            }
        }
        
        /// <summary>
        /// Clears all existing view models first, so after this call the primary is the only entry;
        /// the menu is then rebuilt.
        /// </summary>
        public void AddPrimary(PageGroup pageGroup, Action titleChangedCallback)
        {
            pageGroupViewModels.Clear();

            var pageGroupViewModel = pageGroupsViewModelFactory.Create(pageGroup, titleChangedCallback);

            pageGroupViewModel.IsPrimary = true;

            pageGroupViewModels.Add(pageGroupViewModel);

            HandleShowPageGroups();
        }

        public void AssignMissingPageGroupUniqueId(Guid uniqueId, Action<string> pageGroupTitleCallback)
        {
            // Takes the first entry in list order that is either still loading or already has this
            // id; if none matches, nothing changes and the callback is not invoked.
            var pageGroupViewModel = pageGroupViewModels.FirstOrDefault(pg => !pg.IsLoadComplete || pg.UniqueId == uniqueId);
            if (pageGroupViewModel != null)
            {
                pageGroupViewModel.LoadComplete(uniqueId);
                pageGroupTitleCallback?.Invoke(pageGroupViewModel.Title);
            }
        }

        public void Clear()
        {
            pageGroupViewModels.Clear();
        }
        
        public void Refresh()
        {
            BuildContextMenu();
        }

        /// <summary>
        /// Detaches the submenu handler only when it is attached, because the menu item may never
        /// have been found.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            if (isSubscribedToPageGroupsMenuOpen)
            {
                UnsubscribeFromPageGroupsMenuOpen();
            }
            UnsubscribeFromEvents();
        }
        
        private void BuildContextMenu()
        {
            // Make sure initialised first, more then one attempt may be required.
            if (!InitialisePageGroupsMenuViewModel())
            {
                return;
            }
            
            pageGroupsMenuViewModel.ClearSubMenus();

            // Iterates over a copy because RemovePageGroup removes entries from the list during
            // the loop.
            foreach (var pageGroupViewModel in pageGroupViewModels.ToList())
            {
                // remove pageGroup if complete and no longer has device so removed
                if (pageGroupViewModel.IsLoadComplete && !pageGroupViewModel.IsPrimary && !pageGroupViewModel.DeviceHostExists())
                {
                    RemovePageGroup(pageGroupViewModel.UniqueId);
                }
                else
                {
                    var contextMenu = pageGroupViewModel.BuildContextMenu();
                    pageGroupsMenuViewModel.AddSubMenu(contextMenu);
                }
            }
        }

        /// <summary>
        /// Returns false while the menu item cannot be found. Otherwise it replaces the stored menu
        /// item and moves the SubMenuOpened subscription onto it, first removing the handler from
        /// any previous item so it is neither left there nor added twice.
        /// </summary>
        private bool InitialisePageGroupsMenuViewModel()
        {
            // Concurrency issue, may happen. Can try again, at anytime
            var pageGroupsMenuItemViewModel = menuManager.FindMenuItemFromPath(PresentationResources.MenuViewTitle, PresentationResources.MenuPageGroupsTitle);
            if (pageGroupsMenuItemViewModel == null)
            {
                return false;
            }

            if (pageGroupsMenuViewModel != null)
            {
                UnsubscribeFromPageGroupsMenuOpen();
            }
            
            pageGroupsMenuViewModel = pageGroupsMenuItemViewModel;
            SubscribeToPageGroupsMenuOpen();
            
            return true;
        }

        private void HandleMenuUpdated(object sender, EventArgs e)
        {
            BuildContextMenu();
        }

        private void HandleShowPageGroups(ShowPageGroups signalPayload = null)
        {
            BuildContextMenu();
        }

        private void HandleSubMenuOpened(object sender, EventArgs e)
        {
            BuildContextMenu();
        }
        
        /// <summary>
        /// Removes the group from both the view model list and the current workbook; an unknown id
        /// is ignored.
        /// </summary>
        private void RemovePageGroup(Guid uniqueId)
        {
            var viewModel = pageGroupViewModels.FirstOrDefault(pg => pg.UniqueId == uniqueId);
            
            // From the view model collection
            if (viewModel != null)
            {
                pageGroupViewModels.Remove(viewModel);
                workbookService.CurrentWorkbook.PageGroups.Remove(viewModel.PageGroup);
            }
        }

        /// <summary>
        /// Guards against a double subscription, which would make each opening of the submenu
        /// rebuild it twice.
        /// </summary>
        private void SubscribeToPageGroupsMenuOpen()
        {
            if (isSubscribedToPageGroupsMenuOpen)
            {
                UnsubscribeFromPageGroupsMenuOpen();
            }
            
            pageGroupsMenuViewModel.SubMenuOpened += HandleSubMenuOpened;
            isSubscribedToPageGroupsMenuOpen = true;
        }

        private void SubscribeToEvents()
        {
            menuManager.MenuUpdated += HandleMenuUpdated;
        }
        
        private void UnsubscribeFromEvents()
        {
            menuManager.MenuUpdated -= HandleMenuUpdated;
        }
        
        private void SubscribeToSignals()
        {
            signalBus.Subscribe<ShowPageGroups>(HandleShowPageGroups);
        }

        private void UnsubscribeFromPageGroupsMenuOpen()
        {
            pageGroupsMenuViewModel.SubMenuOpened -= HandleSubMenuOpened;
            isSubscribedToPageGroupsMenuOpen = false;
        }
    }
}
