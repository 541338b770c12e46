/*
 * Keeps a registry of the host's dock sites and links them together: existing page sites are
 * linked to each new page site, and display sites and page sites link to each other, in
 * LinkDockSite, undone in UnlinkDockSite. Most queries start from the site named MainDockSite,
 * whose document windows carry page view models, so that site must be linked before they run.
 * Layouts are saved and loaded as strings through one Actipro serializer. A layout handed in
 * before a site has its identity waits in a cache and is applied when that site's
 * SerializationIdChanged event fires. Page, display and workbook changes go out on the signal bus,
 * and the latest workbook state comes back through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Signals;
using ZenteRix.Host.Interfaces.Presentation;
using ZenteRix.Host.Properties;
using ZenteRix.Host.Signals;
using ZenteRix.Host.Views;
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;
using CoreDockSite = ActiproSoftware.Windows.Controls.Docking.DockSite;
using DisplayContainer = ZenteRix.Api.Model.DisplayContainer;

namespace ZenteRix.Host.Docking
{
    /// <summary>
    /// Manages docking actions.
    /// </summary>
    internal sealed class AtlasDockSiteManager : IAtlasDockSiteManager, ISerialisedLayoutProvider
    {
        /// <summary>
        /// Name of the main dock site; GetMainDockSite finds it by this name and ClearCollection
        /// spares it.
        /// </summary>
        private const string MainDockSite = "MainDockSite";
        private const string ToolWindowType = "Tool";

        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IDialogProvider dialogProvider;
        /// <summary>
        /// One serializer is shared by save and load, set to serialize tool windows only and to
        /// lazy-load both tool and document windows.
        /// </summary>
        private readonly DockSiteLayoutSerializer dockSiteSerializer = new DockSiteLayoutSerializer { SerializationBehavior = DockSiteSerializationBehavior.ToolWindowsOnly, ToolWindowDeserializationBehavior = DockingWindowDeserializationBehavior.LazyLoad, DocumentWindowDeserializationBehavior = DockingWindowDeserializationBehavior.LazyLoad };
        /// <summary>
        /// Layouts keyed by serialization id that wait for a dock site to receive that id;
        /// SetSerializedLayoutForWindow fills it and HandleWindowIdentityChanged consumes entries.
        /// </summary>
        private readonly IDictionary<string, string> layoutCache = new Dictionary<string, string>();
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Last state reported by WorkbookStateChanged, read by NotifyWorkbookDirty; it holds the
        /// enum default until the first signal arrives.
        /// </summary>
        private WorkbookState currentWorkbookState;
        /// <summary>
        /// Set by HandlePageChanged; NotifyWindowMoved uses it to re-parent a moving display.
        /// </summary>
        private IScopedActiveViewModel lastPageChangedViewModel;
        /// <summary>
        /// Fetched lazily by EnsureMainWindowIsAvailable rather than in the constructor; stays null
        /// if the application's main window is not a MainWindow.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="signalBus"></param>
        /// <param name="logger"></param>
        /// <param name="dialogProvider"></param>
        /// <param name="activeDisplayManager"></param>
        /// <param name="schedulerProvider"></param>
        public AtlasDockSiteManager(ILogger logger, ISignalBus signalBus, IDialogProvider dialogProvider, IActiveDisplayManager activeDisplayManager, ISchedulerProvider schedulerProvider)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.dialogProvider = dialogProvider;
            this.activeDisplayManager = activeDisplayManager;

            AtlasDockSites = new List<IAtlasDockSite>();

            // Subscribing here means workbook state is tracked from construction onward.
            SubscribeToSignals();
        }

        /// <summary>
        /// Every linked dock site, in link order; LinkDockSite adds and UnlinkDockSite removes.
        /// </summary>
        internal IList<IAtlasDockSite> AtlasDockSites { get; }

        #region IAtlasDockSiteManager Impl

        /// <inheritdoc />
        public void ActivatePage(IScopedActiveViewModel pageViewModel)
        {
            // Only page view models can be activated; anything else, including null, returns
            // without effect.
            if (!(pageViewModel is IPageViewModel pageVm))
            {
                return;
            }
            pageVm.IsSelected = true;
            activeDisplayManager.SetActivePage(pageVm.ScopeIdentity);
        }

        /// <inheritdoc />
        public bool CanCloseWithChildren(IScopedActiveViewModel scopedActiveViewModel)
        {
            // A null view model cannot close with children.
            return scopedActiveViewModel != null && scopedActiveViewModel.ShouldCloseWithChildren();
        }

        /// <inheritdoc />
        public bool FindHostDevice(Guid uniqueId)
        {
            // True when any document window's dock host has the given unique id; null windows or
            // hosts compare as not equal through the null-conditional chain.
            CoreDockSite coreDockSite = GetMainDockSite();
            return coreDockSite.DocumentWindows.Any(dw => dw?.DockHost?.UniqueId == uniqueId);
        }

        /// <inheritdoc />
        public IEnumerable<IPageViewModel> GetAllPageViewModelsByUniqueId(Guid uniqueId)
        {
            CoreDockSite coreDockSite = GetMainDockSite();
            // Several document windows can share one dock host, so this can return more than one
            // page.
            IEnumerable<DocumentWindow> dockWindows = coreDockSite.DocumentWindows.Where(dw => dw.DockHost?.UniqueId == uniqueId);
            // Windows whose DataContext is not a page view model are skipped.
            return dockWindows.Select(dw => dw.DataContext).OfType<IPageViewModel>();
        }

        /// <inheritdoc />
        public Guid GetMainDockSiteUniqueId()
        {
            return GetMainDockSite().PrimaryDockHost.UniqueId;
        }

        /// <inheritdoc />
        public IEnumerable<IPageViewModel> GetNonFloatingPageViewModels()
        {
            // A non-floating document window holding something other than an IPageViewModel is
            // skipped.
            return GetNonFloatingWindows().Select(x => x.DataContext).OfType<IPageViewModel>();
        }

        /// <inheritdoc />
        public IPageViewModel GetPage(IScopeIdentity pageScopeIdentity)
        {
            CoreDockSite coreDockSite = GetMainDockSite();
            // Pages are matched by window SerializationId against the scope identity string;
            // returns null when none match or the match holds no page view model.
            DocumentWindow dockWindow = coreDockSite.DocumentWindows.FirstOrDefault(window => window.SerializationId == pageScopeIdentity.Identity);
            return dockWindow?.DataContext as IPageViewModel;
        }

        /// <inheritdoc />
        public void SetFloatingWindowTitle(Guid uniqueId, string title)
        {
            CoreDockSite coreDockSite = GetMainDockSite();
            DocumentWindow documentWindow = coreDockSite.DocumentWindows.FirstOrDefault(dw => dw?.DockHost?.UniqueId == uniqueId);
            if (documentWindow == null)
            {
                logger.Error("Docking: Unable to find document window as unique Id [{0}] not found.", uniqueId);
                return;
            }
            // Window.GetWindow walks up from the dock host to the WPF window that contains it,
            // which for a floating host is the floating window whose title is set.
            var hostingWindow = System.Windows.Window.GetWindow(documentWindow.DockHost);
            if (hostingWindow == null)
            {
                logger.Error("Docking: Unable to find hosting window with document window unique Id [{0}] ", documentWindow.UniqueId);
                return;
            }
            hostingWindow.Title = title;
        }

        #endregion

        #region InternalImplementation

        /// <summary>
        /// Walks a snapshot array from the end, so unlinking can change AtlasDockSites without
        /// disturbing the loop; only CoreDockSite entries not named MainDockSite are unlinked and
        /// disposed, which leaves the main site registered.
        /// </summary>
        public void ClearCollection()
        {
            logger.Trace("Clearing all docksites");
            var toArray = AtlasDockSites.ToArray();
            for (int i = toArray.Length - 1; i >= 0; i--)
            {
                if (toArray[i] is CoreDockSite coreDockSite && coreDockSite.Name != MainDockSite)
                {
                    UnlinkDockSite(toArray[i]);
                    ((IDisposable)toArray[i]).Dispose();
                }
            }
        }
        
        /// <inheritdoc />
        public string DuplicateSerialisedLayout(DisplayContainer sourceModel, DisplayContainer clonedModel)
        {
            // A layout already stored on the source model wins; otherwise the live layout of the
            // source's dock site is serialized. A null or empty layout is returned as is.
            string serialisedLayout = sourceModel.SerializedLayout ?? GetSerialisedLayoutForWindow(sourceModel.Identity);
            if (string.IsNullOrEmpty(serialisedLayout))
            {
                return serialisedLayout;
            }

            //Replace the content so that its using the newly created Ids
            for (int i = 0; i < sourceModel.Displays.Count; i++)
            {
                // Displays are paired by position, so clonedModel needs at least as many displays
                // as sourceModel; e.g. source display id "A" at index 0 and cloned id "B" turns
                // every "A" in the text into "B".
                serialisedLayout = serialisedLayout.Replace(sourceModel.Displays[i].Identity, clonedModel.Displays[i].Identity);
            }

            //Change the unique Ids of the content so they no longer match
            var parsedLayout = XElement.Parse(serialisedLayout);
            // Only top-level Content elements are examined; a layout without one yields an empty
            // string rather than the text.
            var contentElements = parsedLayout.Elements("Content").ToList();
            if (!contentElements.Any())
            {
                return string.Empty;
            }

            var uiElements = contentElements.Elements("UIElement");
            foreach (var uiElement in uiElements)
            {
                //SelectedWindowUniqueId attribute
                var selectedWindowUniqueIdAttributes = uiElement.Attribute("SelectedWindowUniqueId");
                if (selectedWindowUniqueIdAttributes != null)
                {
                    // Each Replace changes every occurrence of the old id in the whole string, so
                    // all references to one window get the same fresh GUID, and a later
                    // replacement of that old value finds nothing.
                    serialisedLayout = serialisedLayout.Replace(selectedWindowUniqueIdAttributes.Value, Guid.NewGuid().ToString());
                }

                //UniqueId attribute
                foreach (var uniqueIdAttribute in TryFindUiElementUniqueIdAttributes(uiElement, "UniqueId"))
                {
                    serialisedLayout = serialisedLayout.Replace(uniqueIdAttribute.Value, Guid.NewGuid().ToString());
                }
            }
            return serialisedLayout;
        }

        /// <summary>
        /// Yields the element's own attribute, then for every descendant UIElement its attribute
        /// and, by recursion, those below it; other elements are passed over but their UIElement
        /// descendants are still reached.
        /// </summary>
        private static IEnumerable<XAttribute> TryFindUiElementUniqueIdAttributes(XElement uiElement, string uniqueIdKey)
        {
            var uniqueIdAttribute = uiElement.Attribute(uniqueIdKey);
            if (uniqueIdAttribute != null)
            {
                yield return uniqueIdAttribute;
            }

            foreach (var element in uiElement.Descendants())
            {
                if (element.Name != "UIElement")
                {
                    continue;
                }

                uniqueIdAttribute = element.Attribute(uniqueIdKey);
                if (uniqueIdAttribute != null)
                {
                    yield return uniqueIdAttribute;
                }

                foreach (var childAttribute in TryFindUiElementUniqueIdAttributes(element, uniqueIdKey))
                {
                    yield return childAttribute;
                }
            }
        }

        /// <inheritdoc />
        public string GetSerialisedLayoutForWindow(string windowIdentity)
        {
            // For "Workbook" the pages are renumbered first so the saved layout carries their
            // current order.
            CoreDockSite dockSite = GetDockSiteBySerializationId(windowIdentity);
            ReindexWorkbookPages(windowIdentity, dockSite);

            if (dockSite == null)
            {
                // No dock site has that id, so there is no layout.
                return null;
            }

            return dockSiteSerializer.SaveToString(dockSite);
        }
        
        /// <inheritdoc />
        public void SetSerializedLayoutForWindow(string serializationId, string layout)
        {
            // Caching happens for every id, so a site that receives this id later still gets the
            // layout; the workbook layout is also applied to the main window's dock site straight
            // away.
            AddOrUpdateLayoutToCache(serializationId, layout);
            if (serializationId == "Workbook")
            {
                EnsureMainWindowIsAvailable();
                ApplyLayout(layout, mainWindow.MainDockSite);
            }
        }

        /// <summary>
        /// Non-display view models are ignored.
        /// </summary>
        public void ActivateDisplay(IScopedActiveViewModel dataContext)
        {
            if (!(dataContext is IDisplayViewModel displayVm))
            {
                return;
            }
            activeDisplayManager.SetActiveDisplay(displayVm);
        }

        /// <summary>
        /// First throws when no site named MainDockSite is linked, so every caller relies on the
        /// main site having been linked.
        /// </summary>
        public CoreDockSite GetMainDockSite()
        {
            var coreDockSite = AtlasDockSites
                .OfType<CoreDockSite>()
                .First(x => x.Name == MainDockSite);

            return coreDockSite;
        }
        
        internal IMainWindowViewModel GetMainDockSiteViewModel()
        {
            // Window.GetWindow finds the WPF window hosting the main dock site; null is returned
            // when its DataContext isn't an IMainWindowViewModel.
            var window = Window.GetWindow(GetMainDockSite());
            return window.DataContext as IMainWindowViewModel;
        }

        internal void CloseToolWindow(DockingWindow toolWindow)
        {
            // The signal carries the SerializationId read before Destroy is called on the window.
            signalBus.Send(new ToolWindowClosed(toolWindow.SerializationId));
            toolWindow.Destroy();
        }

        internal ICollection<DockingWindow> GetNonFloatingWindows()
        {
            CoreDockSite coreDockSite = GetMainDockSite();
            // A window counts as non-floating when it is open and its dock host isn't among its
            // dock site's floating hosts; the result is copied into a new list, so later changes
            // to DocumentWindows don't alter it.
            return new List<DockingWindow>(coreDockSite.DocumentWindows.Where(f => f.IsOpen && !f.DockSite.FloatingDockHosts.Contains(f.DockHost)));
        }

        internal bool HandleCloseOtherPages()
        {
            DialogResult dlgResult = dialogProvider.ShowYesNoMessageBox(Resources.CloseAllOtherPagesConfirmText);
            // Both Yes and Ok count as consent to close the other pages.
            return dlgResult == DialogResult.Yes || dlgResult == DialogResult.Ok;
        }

        private bool GetLastActiveDisplay(string scopeIdentity, out IDisplayViewModel displayViewModel)
        {
            displayViewModel = null;
            // Only a PageDockSite yields a result; other site types and unknown ids leave
            // displayViewModel null and return false.
            PageDockSite pageDockSite = GetDockSiteBySerializationId(scopeIdentity) as PageDockSite;

            // The tool window with the latest LastActiveDateTime is the last active display; e.g.
            // windows last active at 10:00 and 10:05 pick the 10:05 one.
            var lastActiveDisplay = pageDockSite?.ToolWindows.OrderByDescending(x => x.LastActiveDateTime).FirstOrDefault();
            if (lastActiveDisplay != null)
            {
                // The tool window's DataContext is expected to be an IDisplayViewModel; the direct
                // cast throws otherwise.
                displayViewModel = (IDisplayViewModel)lastActiveDisplay.DataContext; ;
                return true;
            }
            return false;
        }

        internal void HandlePageChanged(DockingWindow window)
        {
            if (window == null)
            {
                return;
            }

            // The DataContext is cast directly; it is remembered for NotifyWindowMoved, then the
            // page and, when its page site has one, its last active display are made active.
            var dataContext = (IScopedActiveViewModel)window.DataContext;
            lastPageChangedViewModel = dataContext;
            activeDisplayManager.SetActivePage(dataContext.ScopeIdentity);

            if (GetLastActiveDisplay(dataContext.ScopeIdentity.Identity, out var displayViewModel))
            {
                activeDisplayManager.SetActiveDisplay(displayViewModel);
            }
        }

        internal void HideToolWindow(DockingWindow toolWindow)
        {
            signalBus.Send(new ToolWindowHidden(toolWindow.SerializationId));
        }

        /// <inheritdoc />
        public void LinkDockSite(IAtlasDockSite atlasDockSite)
        {
            // The identity handler is attached before linking, so a cached layout can be applied
            // once the site gets its id.
            InitialiseCachedLayoutRestore(atlasDockSite);

            // all page dock sites must have a reference of every dock site (whether page or display dock site)
            if (atlasDockSite is IPageDockSite pageDockSite)
            {
                LinkPageDockSite(pageDockSite);
            }

            // all display dock sites must have a reference of every page dock site
            if (atlasDockSite is IDisplayDockSite displayDockSite)
            {
                LinkDisplayDockSite(displayDockSite);
            }

            // Adding after linking keeps a new site out of the lists it is linked against, so it
            // never links to itself.
            AtlasDockSites.Add(atlasDockSite);
        }

        /// <inheritdoc />
        public void NotifyDisplayDockSiteRemoved(IScopeIdentity scopeIdentity)
        {
            signalBus.Send(new DisplayRemoved(scopeIdentity.Identity));
        }

        internal void NotifyWindowMoved(IDisplayViewModel movingWindowViewModel)
        {
            // Before any page change there is no parent to assign, so nothing changes.
            if (lastPageChangedViewModel == null)
            {
                return;
            }

            //Set the parent Id of the moving view model to the last one savewd.
            movingWindowViewModel.ScopeIdentity = new ScopeIdentity(movingWindowViewModel.ScopeIdentity, lastPageChangedViewModel.ScopeIdentity.Identity);
        }

        internal void NotifyWorkbookDirty()
        {
            // LayoutChanged is sent on every call; WorkbookDirty only when the cached state lacks
            // the Dirty flag, so it isn't resent once the workbook reports dirty.
            signalBus.Send(new LayoutChanged());

            if (!currentWorkbookState.HasBitFlag(WorkbookState.Dirty))
            {
                signalBus.Send(new WorkbookDirty());
            }
        }

        /// <inheritdoc />
        public void UnlinkDockSite(IAtlasDockSite atlasDockSite)
        {
            // all page dock sites must disconnect all other dock sites
            if (atlasDockSite is IPageDockSite pageDockSite)
            {
                UnlinkPageDockSite(pageDockSite);
            }

            // Page sites are detached from the other page sites first, then the site leaves the
            // registry.
            AtlasDockSites.Remove(atlasDockSite);
        }

        /// <summary>
        /// The site is looked up by serialization id; PageRemoved is sent whether or not a matching
        /// site was linked.
        /// </summary>
        internal void UnlinkPageDockSite(IScopeIdentity scopeIdentity)
        {
            //The page is being removed or destroyed, so we must unlink the dock site to prevent memory leaks.
            var pageDockSite = AtlasDockSites.FirstOrDefault(a => a.SerializationId.Equals(scopeIdentity.Identity));
            if (pageDockSite != null)
            {
                UnlinkDockSite(pageDockSite);
            }
            signalBus.Send(new PageRemoved(scopeIdentity));
        }

        private void ApplyLayout(string layout, CoreDockSite docksite)
        {
            // Uses the shared serializer, so loads follow the same behaviours set for saving.
            dockSiteSerializer.LoadFromString(layout, docksite);
        }

        private void EnsureMainWindowIsAvailable()
        {
            if (mainWindow != null)
            {
                return;
            }

            // The cast leaves mainWindow null when the main window is another type, and the next
            // call tries again.
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
        }

        private CoreDockSite GetDockSiteBySerializationId(string serializationId)
        {
            EnsureMainWindowIsAvailable();
            // "Workbook" stands for the main window's own dock site; other ids are looked up among
            // linked sites, giving null if none match, and the cast throws if the match isn't a
            // CoreDockSite.
            IAtlasDockSite dockSite = serializationId == "Workbook"
                ? mainWindow.MainDockSite
                : AtlasDockSites.FirstOrDefault(d => d.SerializationId == serializationId);
            return (CoreDockSite)dockSite;
        }
        
        public IEnumerable<IPageViewModel> GetActivePageGroupPages()
        {
            CoreDockSite coreDockSite = GetMainDockSite();

            // Page document windows are grouped by dock host unique id, so each group is one
            // host's pages; e.g. two pages docked in the main host and one floating page form two
            // groups.
            var grouping = coreDockSite.DocumentWindows
                .Where(x => x.DataContext is IPageViewModel)
                .Select(x => new KeyValuePair<Guid?, IPageViewModel>(x.DockHost?.UniqueId, x.DataContext as IPageViewModel))
                .GroupBy(x => x.Key)
                .ToDictionary(x => x.Key, x => x.Select(x => x.Value).ToList());

            var activePageScope = activeDisplayManager.GetActivePageScopeIdentity();
            // Returns the group containing the active page, or null when no group does.
            return grouping.FirstOrDefault(x => x.Value.Any(y => Equals(y.ScopeIdentity, activePageScope))).Value;
        }

        #endregion

        #region Event Handling and Caching

        /// <summary>
        /// Adds the layout to the cache, overwriting the existing if a layout for the specified ID has
        /// already been cached
        /// </summary>
        /// <param name="serializationId">Window ID</param>
        /// <param name="layout">Layout XML</param>
        private void AddOrUpdateLayoutToCache(string serializationId, string layout)
        {
            // Replaces any cached layout for the id, otherwise adds one.
            if (layoutCache.ContainsKey(serializationId))
            {
                layoutCache[serializationId] = layout;
                return;
            }

            layoutCache.Add(serializationId, layout);
        }

        private bool GetLayoutFromCache(string serializationId, out string layout)
        {
            // Missing, null and empty layouts all report false, so they are never applied.
            if (!layoutCache.TryGetValue(serializationId, out layout))
            {
                return false;
            }

            return !string.IsNullOrEmpty(layout);
        }

        private void HandleWindowIdentityChanged(object sender, EventArgs eventArgs)
        {
            // Page has received its identity from the workbook, so try and apply its cached layout
            if (sender is IAtlasDockSite dockSite && GetLayoutFromCache(dockSite.SerializationId, out var layout))
            {
                // Once applied, the entry is removed and the handler detached, so a site gets its
                // cached layout only once; a site without one stays subscribed for later identity
                // changes.
                ApplyLayout(layout, (CoreDockSite)dockSite);
                layoutCache.Remove(dockSite.SerializationId);
                dockSite.SerializationIdChanged -= HandleWindowIdentityChanged;
            }

            // Apart from any layout, a page site's last active display is marked active.
            if (sender is IPageDockSite pageDockSite && GetLastActiveDisplay(pageDockSite.SerializationId, out var displayViewModel))
            {
                displayViewModel.IsActive = true;
            }
        }

        private void InitialiseCachedLayoutRestore(IAtlasDockSite atlasDockSite)
        {
            atlasDockSite.SerializationIdChanged += HandleWindowIdentityChanged;
        }

        private void HandleWorkbookStateChanged(WorkbookStateChanged payload)
        {
            currentWorkbookState = payload.Data;
        }
        
        #endregion

        /// <summary>
        /// Connect the new dock site to all existing and future page dock sites.
        /// </summary>
        /// <param name="displayDockSite"></param>
        private void LinkDisplayDockSite(IDisplayDockSite displayDockSite)
        {
            // Each existing page site gets a link to the new display site.
            var existingPageDockSites = AtlasDockSites.OfType<IPageDockSite>();
            foreach (var pageDockSite in existingPageDockSites)
            {
                pageDockSite.LinkDockSite(displayDockSite);
            }

            // link back also, in case a new page dock site is created after displays are created
            var existingDockSites = AtlasDockSites.OfType<IPageDockSite>();
            foreach (var dockSite in existingDockSites)
            {
                // The display site also links to each page site.
                displayDockSite.LinkDockSite(dockSite);
            }
        }

        /// <summary>
        /// Connect the new dock site to all existing and future dock sites.
        /// </summary>
        /// <param name="pageDockSite"></param>
        private void LinkPageDockSite(IPageDockSite pageDockSite)
        {
            // Each existing page site is linked to the new page; this runs before the new site is
            // added, so it is not linked to itself.
            var existingDockSites = AtlasDockSites.OfType<IPageDockSite>();
            foreach (var dockSite in existingDockSites)
            {
                dockSite.LinkDockSite(pageDockSite);
            }
        }

        private void ReindexWorkbookPages(string windowIdentity, CoreDockSite dockSite)
        {
            // Only the workbook's pages carry indexes to renumber.
            if (windowIdentity != "Workbook")
            {
                return;
            }

            var pageVms = dockSite.Documents.Select(d => d.DataContext)
                .OfType<IPageViewModel>().ToList();

            int index = 0;
            foreach (var pageVm in pageVms)
            {
                // Indexes are zero-based in Documents order; e.g. three pages get 0, 1 and 2, and
                // documents whose DataContext isn't a page are skipped without taking a number.
                pageVm.Page.Index = index++;
            }
        }

        private void SubscribeToSignals()
        {
            signalBus.Subscribe<WorkbookStateChanged>(HandleWorkbookStateChanged);
        }
        
        private void UnlinkPageDockSite(IPageDockSite pageDockSite)
        {
            // Excludes the site itself, then each remaining page site drops its link to it.
            var others = AtlasDockSites
                .OfType<IPageDockSite>()
                .Except(new[] { pageDockSite });

            foreach (var dockSite in others)
            {
                dockSite.UnlinkDockSite(pageDockSite);
            }
        }
    }
}
