/*
 * Backs one workbook page in the docked workspace, keeping a tree of display view models in step
 * with the Page model's Displays list and with the composite session container, identified by set
 * number, that the page is associated with. Pages that start hidden are built lazily:
 * OnInitialised or the first selection runs CompletePageInitialisation, and the isInitialised flag
 * then switches SyncPageSetAssociationToDisplays from reading display models to reading view
 * models. Requests to add, paste, import, duplicate and remove displays arrive as signal bus
 * messages, key shortcuts and session service events. Adding or removing displays through
 * AddDisplay(string), PasteDisplay or RemoveDisplay re-syncs the page's set number and redraws its
 * coloured tag icon on the dispatcher.
 */
using System.Collections.Specialized;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using ZenteRix.Host.Properties;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Signals;
using ZenteRix.Host.Input;
using ZenteRix.Host.Interfaces.Docking;
using ZenteRix.Platform.Diagnostics;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;
using ZenteRix.Platform.Presentation.Wpf.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.EventArguments;
using SELNEVO.Core;
using ValueChangedEventArgs = ZenteRix.Api.ValueChangedEventArgs<ZenteRix.Api.Core.AtlasColor>;

namespace ZenteRix.Host.ViewModels
{
    /// <summary>
    /// The base class ScopedActiveViewModelBase supplies selection, title, the association lock,
    /// the icon image and the Subscribe method; this class adds the page's display tree and its
    /// set-number bookkeeping on top.
    /// </summary>
    internal sealed class PageViewModel : ScopedActiveViewModelBase,
        IPageViewModel
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IAtlasMetrics atlasMetrics;
        private readonly IClipboardService clipboardService;
        private readonly IContextMenuManager contextMenuManager;
        private readonly IDialogProvider dialogProvider;
        private readonly IDisplayFactory displayFactory;
        /// <summary>
        /// Holds the top-level display view models of this page; nested ones live in each display's
        /// NestedDisplays. Its CollectionChanged handler subscribes to and unsubscribes from
        /// per-display events, so a display's container-change events reach the page only while it
        /// sits in this collection.
        /// </summary>
        private readonly DeferrableObservableCollection<IDisplayViewModel> displays;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ILogger logger;
        private readonly IModelController modelController;
        private readonly IPageGroupManager pageGroupManager;
        private readonly IPageService pageService;
        private readonly IPreviewFeaturesConfigurationService previewFeaturesConfigurationService;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISerialisedLayoutProvider serialisedLayoutProvider;
        private readonly ISignalBus signalBus;
        private readonly IWorkbookService workbookService;
        /// <summary>
        /// Static, so the stopwatch taken when one page instance is deselected is the one logged by
        /// whichever page instance is selected next.
        /// </summary>
        private static IStopwatchMetric stopWatch;
        /// <summary>
        /// The page-level composite session container, where null means no association. Only the
        /// private SetCompositeSessionContainer overload replaces it, and that overload moves the
        /// SetColorChanged subscription from the old controller to the new one.
        /// </summary>
        private ICompositeSessionContainerController container;
        /// <summary>
        /// Counts the displays created through AddDisplay(string) on this instance and is never
        /// reset, so titles keep rising after removals. The name "Trend" gives "Trend 1", then
        /// "Trend 2"; an empty name on the third creation gives "Display 3".
        /// </summary>
        private int displayCount;
        /// <summary>
        /// Set once CompletePageInitialisation has run. Until then a selection triggers lazy
        /// loading, SyncPageSetAssociationToDisplays reads the Page.Displays models instead of view
        /// models, and the private container setter skips syncing.
        /// </summary>
        private bool isInitialised;
        private bool isOpen = true;
        /// <summary>
        /// Set when a set association is recorded for a page that is neither selected nor locked.
        /// The container itself is applied on the next selection, which clears the flag. While the
        /// flag is set, an ActivateActivePage workbook state pushes the page's set number into
        /// unlocked display models.
        /// </summary>
        private bool isSetIndexStale;
        /// <summary>
        /// Guards ExecutePageInitializedCommand so that orphaned displays are reopened only once
        /// per instance.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// The colour last drawn into the tag icon; SetIcon writes it on the dispatcher, and
        /// toggling the lock reuses it.
        /// </summary>
        private AtlasColor setColor;
        private AtlasColor tabColour;
        private System.Windows.Media.Color tabTintColor;

        /// <summary>
        /// Construction order matters. SetModel must run before Title and TabColour, because Page
        /// is just Model cast to Page and the TabColour setter writes to it. The displays
        /// collection must exist before SubscribeToSessionServiceEvents hooks its
        /// CollectionChanged. The key handling service must exist before
        /// InitialiseKeyboardShortcuts registers handlers on it.
        /// </summary>
        public PageViewModel(
            ILogger logger,
            ISignalBus signalBus,
            IAtlasMetrics atlasMetrics,
            IModelController modelController,
            IDisplayFactory displayFactory,
            IDispatcherSchedulerProvider schedulerProvider,
            ISerialisedLayoutProvider serialisedLayoutProvider,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            Page page,
            IActiveDisplayManager activeDisplayManager,
            IDialogProvider dialogProvider,
            ISessionService sessionService,
            IContextMenuManager contextMenuManager,
            IKeyHandlingServiceFactory keyHandlingServiceFactory,
            IWorkbookService workbookService,
            IClipboardService clipboardService,
            IPageService pageService,
            IPageGroupManager pageGroupManager,
            IPreviewFeaturesConfigurationService previewFeaturesConfigurationService)
            : base(logger, signalBus, sessionService, contextMenuManager)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.atlasMetrics = atlasMetrics;
            this.modelController = modelController;
            this.displayFactory = displayFactory;
            this.serialisedLayoutProvider = serialisedLayoutProvider;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.schedulerProvider = schedulerProvider;
            this.activeDisplayManager = activeDisplayManager;
            this.dialogProvider = dialogProvider;
            this.contextMenuManager = contextMenuManager;
            this.workbookService = workbookService;
            this.clipboardService = clipboardService;
            this.pageService = pageService;
            this.pageGroupManager = pageGroupManager;
            this.previewFeaturesConfigurationService = previewFeaturesConfigurationService;

            // Each view model instance gets its own key handling service, keyed by
            // InstanceIdentifier; OnDisposeManagedResources disposes it first.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
			
            if (page.SerializedLayout == null)
            {
                page.IsVisible = true; // Mark the page visible if it has no serialized layout. i.e. It is a new page and so should not wait for DirectoryCOntent visibility before being initialized. This prevents the content from appearing blank
                this.pageService.ActivatePage(page, true);
            }

            SetModel(page);

            //Let title be set via ScopedActiveViewModelBase initialization so that we get title handling without duplicating code.
            Title = page.Title;

            // Builds the colour from the page's stored string. If the result differs from the
            // field's default, the setter reports a change and writes the colour's string form
            // back onto the page.
            TabColour = new AtlasColor(page.TabColour);
            displays = new DeferrableObservableCollection<IDisplayViewModel>();
            NotifyPageTitleChanged = new DelegateCommand<string>(HandlePageNotifyTitleChanged);
            PasteDisplayCommand = new DelegateCommand<Display>(PasteDisplay);
            DuplicatePageCommand = new DelegateCommand<IPageViewModel>(ExecuteDuplicatePageCommand);
            ExportPageCommand = new DelegateCommand<IPageViewModel>(ExecuteExportPageCommand);
            // PageInitializedCommand reopens displays that are closed, as floating windows, the
            // first time it executes.
            PageInitializedCommand = new DelegateCommand(ExecutePageInitializedCommand);
            CanModifyWindowContextMenu = true;

            InitialiseKeyboardShortcuts();
            SubscribeToSignals();
            SubscribeToSessionServiceEvents();
        }

        public bool CanModifyWindowContextMenu { get; set; }
        public IList<IDisplayViewModel> Displays => displays;
        private ICommand DuplicatePageCommand { get; }
        private ICommand ExportPageCommand { get; }
        /// <summary>
        /// When true, ShouldCloseWithChildren skips the unsaved-changes prompt. The flag is reset
        /// to false whenever that method returns without prompting.
        /// </summary>
        public bool ForceRemove { get; set; }

        public override bool IsOpen
        {
            get => isOpen;
            set => SetProperty(ref isOpen, value);
        }

        /// <summary>
        /// Selecting or deselecting drives lazy loading and data retrieval. These steps are skipped
        /// while page selection is disabled or the workbook is closing, but base.IsSelected and the
        /// page service's activation state are still updated. Setting the current value returns at
        /// once.
        /// </summary>
        public override bool IsSelected
        {
            get => base.IsSelected;
            set
            {
                if (base.IsSelected == value)
                {
                    return;
                }

                // Page-switch timing begins when this page loses selection in normal use and ends
                // when another page instance is selected further down.
                if (!value && !pageService.DisablePageSelection && !workbookService.IsCurrentWorkbookClosing)
                {
                    stopWatch = atlasMetrics.GetStopwatchMetric("PageSwitch");
                    atlasMetrics.GetMetricTimer(MetricDefinitions.PageTransition);
                }

                base.IsSelected = value;

                // The page service is told of every change, including changes made while page
                // selection is disabled.
                pageService.ActivatePage(Page, value);

                if (!pageService.DisablePageSelection && !workbookService.IsCurrentWorkbookClosing)
                {
                    if (value)
                    {
                        // A page that loaded hidden builds its display view models and applies its
                        // layout on its first selection.
                        if (!isInitialised)
                        {
                            CompletePageInitialisation();
                        }

                        // A set recorded while the page was hidden is applied now. Because
                        // IsSelected is already true, SetActiveSetAssociation(false, ...) skips
                        // its hidden-page branch and goes on to switch the container. A stored -1
                        // proceeds only if some controller has set number -1; otherwise the call
                        // returns at its first check.
                        if (isSetIndexStale)
                        {
                            SetActiveSetAssociation(false, Page.CompositeSessionContainerSetNumber);
                            isSetIndexStale = false;
                        }
                    }

                    // Runs in both directions: selecting turns data retrieval on for the selected
                    // displays, and deselecting turns it off across the whole display tree.
                    SetRetrieveDataStateOnDisplays(value);

                    if (value && !pageService.DisablePageSelection && !workbookService.IsCurrentWorkbookClosing)
                    {
                        // Stops the PageTransition timer tagged with this page's title, and logs
                        // the static stopwatch if a deselection set one.
                        atlasMetrics.GetMetricTimer(MetricDefinitions.PageTransition, Page.Title).Stop();

                        if (stopWatch != null)
                        {
                            logger.Debug($"[PagePerf] PageSwitch took: {stopWatch.Elapsed.TotalMilliseconds} ms");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes straight through to the model. OnIsSelectedChanged writes this value, and
        /// OnInitialised reads it to choose lazy loading.
        /// </summary>
        public bool IsVisible
        {
            get => Page.IsVisible;
            set => Page.IsVisible = value;
        }

        public ICommand NotifyPageTitleChanged { get; }
        /// <summary>
        /// Null if the model is not a Page. The constructor always sets a Page, so members here use
        /// it without null checks.
        /// </summary>
        public Page Page => Model as Page;
        public ICommand PageInitializedCommand { get; }
        public ICommand PasteDisplayCommand { get; }

        public AtlasColor SetColor
        {
            get => setColor;
            set => SetProperty(ref setColor, value);
        }

        /// <summary>
        /// Mirrors Page.TabColour as an AtlasColor; only an actual change is written back to the
        /// model, as a string.
        /// </summary>
        public AtlasColor TabColour
        {
            get => tabColour;
            set
            {
                if (SetProperty(ref tabColour, value))
                {
                    Page.TabColour = tabColour.ToString();
                }
            }
        }

        /// <summary>
        /// Derived from Page.IsPinned rather than stored. The setter raises change notification
        /// even when the value is unchanged.
        /// </summary>
        public TabLayoutKind TabLayoutKind
        {
            get => Page.IsPinned ? TabLayoutKind.Pinned : TabLayoutKind.Standard;
            set
            {
                Page.IsPinned = value == TabLayoutKind.Pinned;
                NotifyPropertyChanged(nameof(TabLayoutKind));
            }
        }

        public System.Windows.Media.Color TabTintColor
        {
            get => tabTintColor;
            set => SetProperty(ref tabTintColor, value);
        }

        /// <summary>
        /// The confirmation prompt appears only when the close is not forced, the page has displays
        /// and the workbook is dirty; the page then closes only on Yes. Every other case returns
        /// true and resets ForceRemove, so a forced close uses up the flag. For example,
        /// ForceRemove true with displays and a dirty workbook skips the prompt, clears the flag
        /// and returns true.
        /// </summary>
        public override bool ShouldCloseWithChildren()
        {
            if (!ForceRemove && Displays.Any() && workbookService.IsCurrentWorkbookDirty)
            {
                var result = dialogProvider.ShowYesNoMessageBox(Resources.PageViewModelClosePageConfirmText);
                return result == DialogResult.Yes;
            }

            ForceRemove = false;
            return true;
        }

        /// <summary>
        /// The layout provider is cast to IAtlasDockSiteManager, so a provider that does not
        /// implement that interface makes this throw InvalidCastException.
        /// </summary>
        public void ActivateDisplay(IScopedActiveViewModel scopedActiveViewModel)
        {
            ((IAtlasDockSiteManager)serialisedLayoutProvider).ActivateDisplay(scopedActiveViewModel);
        }

        /// <summary>
        /// Does nothing for a page without a saved layout. Otherwise the page layout is registered
        /// under the page identity, then each top-level display with a non-blank layout is
        /// registered under its scope identity. Nested display layouts are not registered here.
        /// </summary>
        public void ApplyLayout()
        {
            if (!string.IsNullOrEmpty(Page.SerializedLayout))
            {
                serialisedLayoutProvider.SetSerializedLayoutForWindow(Page.Identity, Page.SerializedLayout);

                foreach (var displayViewModel in Displays)
                {
                    if (!string.IsNullOrWhiteSpace(displayViewModel.Display.SerializedLayout))
                    {
                        serialisedLayoutProvider.SetSerializedLayoutForWindow(displayViewModel.ScopeIdentity.Identity, displayViewModel.Display.SerializedLayout);
                    }
                }
            }
        }

        public IEnumerable<IContextMenuItemViewModel> GetPrimaryContextMenuItemsForWindow()
        {
            return BuildContextMenuItemsForSession(true);
        }

        /// <summary>
        /// Builds the fixed tail of the page context menu: separator, New, Paste, Import display,
        /// Duplicate, Export, separator. New and Import only send signals, while Duplicate and
        /// Export reuse this page's commands.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> GetSecondaryContextMenuItemsForWindow()
        {
            var secondaryMenuItems = new List<IContextMenuItemViewModel>();

            secondaryMenuItems.Add(contextMenuManager.CreateMenuSeparator());
            var newPageMenuItem =
                contextMenuManager.CreateMenuItem(
                    Resources.ContextMenuItemNew,
                    false,
                    new DelegateCommand(() => signalBus.Send(new CreatePage())));
            secondaryMenuItems.Add(newPageMenuItem);

            var displaysInClipboard = clipboardService.GetItemsOfType<Display>();
            // Paste is disabled when the clipboard holds no Display items. Otherwise it gets one
            // submenu entry per clipboard display, each running PasteDisplayCommand with that
            // Display as its parameter.
            var pasteMenuItem =
                contextMenuManager.CreateMenuItem(
                    Resources.ContextMenuPaste,
                    false);
            pasteMenuItem.IsEnabled = displaysInClipboard.Any();

            if (displaysInClipboard.Any())
            {
                foreach (var display in displaysInClipboard)
                {
                    var pasteItemMenuItem =
                        contextMenuManager.CreateMenuItem(
                            display.Title,
                            false,
                            PasteDisplayCommand);
                    pasteItemMenuItem.CommandParameter = display;
                    pasteMenuItem.AddSubMenu(pasteItemMenuItem);
                }
            }

            secondaryMenuItems.Add(pasteMenuItem);

            var importDisplayMenuItem =
                contextMenuManager.CreateMenuItem(
                    Resources.ContextMenuImportDisplay,
                    false,
                    new DelegateCommand(() => signalBus.Send(new ImportDisplay())));
            secondaryMenuItems.Add(importDisplayMenuItem);

            var duplicateMenuItem =
                contextMenuManager.CreateMenuItem(
                    Resources.ContextMenuDuplicate,
                    false,
                    DuplicatePageCommand);

            var exportPageMenuItem =
                contextMenuManager.CreateMenuItem(
                    Resources.ContextMenuExport,
                    false,
                    ExportPageCommand);

            secondaryMenuItems.Add(duplicateMenuItem);
            secondaryMenuItems.Add(exportPageMenuItem);
            secondaryMenuItems.Add(contextMenuManager.CreateMenuSeparator());

            return secondaryMenuItems;
        }

        /// <summary>
        /// Applies a set association chosen by number, or no association for null. With
        /// forActivePage true it acts only when this page is the active page, and it also refreshes
        /// timeline visibility. With false it serves hidden pages, recording the set for later. A
        /// set number that no controller has ends the call immediately.
        /// </summary>
        public void SetActiveSetAssociation(bool forActivePage, int? setIndex)
        {
            if (setIndex.HasValue && !SessionService.CompositeSessionContainerControllers.Any(c => c.SetNumber == setIndex))
            {
                return;
            }

            if (forActivePage)
            {
                // Only the active page reacts to page-level shortcuts and menu choices.
                if (!activeDisplayManager.IsActivePage(ScopeIdentity))
                {
                    return;
                }
            }
            else if (!IsSelected && !IsLockedToCurrentAssociation)
            {
                // For a hidden, unlocked page, the set number (-1 for none) is stored on the model
                // and shown in the icon, and the container switch waits for the next selection.
                // For example, setIndex 2 with a controller for set 2 stores 2, draws the colour
                // for ComputeSetIndexForHiddenPage(2), marks the index stale and returns. A null
                // setIndex stores -1 and falls through to clear the container now.
                var setNumber = setIndex ?? -1;
                Page.CompositeSessionContainerSetNumber = setNumber;
                var computed = ComputeSetIndexForHiddenPage(setNumber);
                SetIcon(workbookService.GetSetColorByNumber(computed));
                isSetIndexStale = true;

                if (setIndex != null)
                {
                    return;
                }
            }

            // Reached with null from either mode, or from a selected or locked page with
            // forActivePage false. The empty identifier clears the page container, and the
            // active-page variant also releases the timeline visibility of the old containers.
            if (setIndex == null)
            {
                if (forActivePage)
                {
                    SetCompositeSessionContainerAndRefreshTimelineVisibility(CompositeSessionContainerIdentifier.Empty);
                }
                else
                {
                    SetCompositeSessionContainer(CompositeSessionContainerIdentifier.Empty);
                }

                return;
            }

            var sessionContainerController =
                SessionService.CompositeSessionContainerControllers.FirstOrDefault(x => x.SetNumber == setIndex);

            if (sessionContainerController == null)
            {
                return;
            }

            if (forActivePage)
            {
                SetCompositeSessionContainerAndRefreshTimelineVisibility(sessionContainerController.InstanceIdentifier);
            }
            else
            {
                SetCompositeSessionContainer(sessionContainerController.InstanceIdentifier);
            }
        }

        /// <summary>
        /// Does nothing while the page is locked. Otherwise the controller with the given
        /// identifier becomes the page container; there is none for Empty or an unknown identifier,
        /// and then the set index is -1. Before any display view models exist, for example on a
        /// page still waiting for lazy load, the set number is written into the unlocked display
        /// models recursively. Once view models exist, each top-level view model is switched
        /// directly.
        /// </summary>
        public void SetCompositeSessionContainer(CompositeSessionContainerIdentifier compositeSessionContainerControllerInstanceIdentifier)
        {
            if (IsLockedToCurrentAssociation)
            {
                return;
            }

            var compositeSessionContainerController =
                SessionService.CompositeSessionContainerControllers.FirstOrDefault(
                    x => x.InstanceIdentifier == compositeSessionContainerControllerInstanceIdentifier);
            SetCompositeSessionContainer(compositeSessionContainerController);

            int setIndex = compositeSessionContainerController?.SetNumber ?? -1;

            CompositeSessionContainerIdentifier containerInstanceIdentifier = compositeSessionContainerController?.InstanceIdentifier
                ?? CompositeSessionContainerIdentifier.Empty;

            if (!Displays.Any())
            {
                ProcessDisplayModels(Page, setIndex);
            }
            else
            {
                foreach (var display in Displays)
                {
                    display.SetCompositeSessionContainer(containerInstanceIdentifier);
                }
            }

            // Sync page set association to displays to be sure about the set index on the displays and on the page in case the call is made after the initialization
            SyncPageSetAssociationToDisplays();
        }

        /// <summary>
        /// A controller that is not found, or a null entry in the controller list, makes the call a
        /// no-op.
        /// </summary>
        public void ToggleSessionEnabled(CompositeSessionContainerIdentifier compositeSessionContainerInstanceIdentifier, CompositeSessionKey compositeSessionKey, bool isEnabled)
        {
            var sessionContainerController = SessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s?.InstanceIdentifier == compositeSessionContainerInstanceIdentifier);
            sessionContainerController?.SetEnabled(compositeSessionKey, isEnabled);
        }

        /// <summary>
        /// Matches the identity against each top-level display, and lets each display search its
        /// own descendants.
        /// </summary>
        public override bool SelectedIsDescendant(string identity)
        {
            return Displays.Any(p => p.ScopeIdentity.Identity.Equals(identity) || p.SelectedIsDescendant(identity));
        }

        /// <summary>
        /// Builds view models for the display models that are not yet present, matching a display
        /// by both its identity and its parent identity, so repeated calls only add what is
        /// missing. An empty page returns before IsBusy is cleared. Failures are collected and
        /// reported once, as an error message naming the page, the failed titles and, when
        /// available, the workbook backup folder.
        /// </summary>
        public override void LoadModel()
        {
            if (!Page.Displays.Any())
            {
                return;
            }
            // Placeholder models are deleted from Page.Displays itself, not merely skipped.
            Page.Displays.RemoveAll(d => d.DisplayType == "PlaceholderDisplay");
            var displaysNotAdded = new List<string>();
            
            // Migration runs before the loop, so view models are created with the renamed types
            // and identities.
            if (Page.Displays.Any(IsOldPcuDisplayType))
            {
                SetCanToPcuDash();
            }
            
            foreach (var display in Page.Displays)
            {
                if (!Displays.Any(a => a.ScopeIdentity.Identity.Equals(display.Identity) &&
                                       a.ScopeIdentity.ParentIdentity.Equals(display.ParentIdentity)))
                {
                    // Loaded displays keep their stored set number and their open or active state
                    // because isLoadedFromModel is true.
                    var addedDisplay = AddDisplay(container, display, ScopeIdentity, Displays, IsSelected, Title, true);
                    
                    if (addedDisplay == null)
                    {
                        displaysNotAdded.Add(display.Title);
                    }
                    else
                    {
                        // Only the direct children of each added display model are added here,
                        // each under its parent's container, scope, selection state and title.
                        foreach (var nestedDisplay in display.Displays)
                        {
                            var nestedDisplayOnDisplay = AddDisplay(addedDisplay.CompositeSessionContainerController,
                                nestedDisplay,
                                addedDisplay.ScopeIdentity,
                                addedDisplay.NestedDisplays,
                                addedDisplay.IsSelected,
                                addedDisplay.Title, true);
                    
                            if (nestedDisplayOnDisplay == null)
                            {
                                // For example, a failed child titled "Map" under a display titled
                                // "Laps" is listed as "Map (" followed by Resources.ChildOf and "
                                // Laps)".
                                displaysNotAdded.Add($"{nestedDisplay.Title} ({Resources.ChildOf} {display.Title})");
                            }
                        }
                    }
                }
            }

            IsBusy = false;

            if (displaysNotAdded.Any())
            {
                var backupLocationWarningMessage = string.Empty;

                // The backup hint stays empty unless the workbook service can report a backup
                // folder.
                if (workbookService.TryGetCurrentWorkbookBackupLocation(out var directoryPath))
                {
                    backupLocationWarningMessage = string.Format(Resources.ExistingBackupsMessage, directoryPath);
                }

                signalBus.SendErrorMessage(string.Format(Resources.FailedToLoadDisplaysMessage, Model.Title, string.Join(", ", displaysNotAdded), backupLocationWarningMessage));
            }
        }

        /// <summary>
        /// Migrates display models of the two old PCU types to the PCUDash type, rewriting the
        /// identity, the title and any references in the page layout. A display whose migrated
        /// identity already belongs to a PCUDash display is left unchanged. For example, type
        /// "PCU8DDisplayCAN" titled "PCU8DDisplayCAN 2" becomes type "PCUDash" titled "PCU Dash 2",
        /// and every occurrence of "PCU8DDisplayCAN" in its identity becomes "PCUDash".
        /// </summary>
        private void SetCanToPcuDash()
        {
            const string PCU_DASH = "PCU Dash";
            const string PCU_DASH_DISPLAY_TYPE = "PCUDash";
            var oldPcuDisplays = Page.Displays.Where(IsOldPcuDisplayType);
            // A snapshot taken before the loop, so it holds only displays that were already
            // PCUDash.
            var refreshedDisplays = Page.Displays.Where(IsDashType).ToArray();
            
            foreach (var display in oldPcuDisplays)
            {
                var newDisplayIdentity =  display.Identity.Replace(display.DisplayType, PCU_DASH_DISPLAY_TYPE);

                if (refreshedDisplays.Any(dashDisplay => dashDisplay.Identity == newDisplayIdentity))
                {
                    continue;
                }
                
                // The first replacement removes the full old type name. The second catches titles
                // that still contain "PCU8D", so "PCU8D 1" becomes "PCU Dash 1".
                display.Title = display.DisplayType == "PCU8DDisplay"
                    ? display.Title.Replace("PCU8DDisplay", PCU_DASH)
                    : display.Title.Replace("PCU8DDisplayCAN", PCU_DASH);
                display.DisplayType = PCU_DASH_DISPLAY_TYPE;
                display.Title = display.Title.Replace("PCU8D", PCU_DASH);
                
                // The layout text is rewritten while display.Identity still holds the old value,
                // which is why the identity is assigned last.
                if (Page.SerializedLayout != null)
                {
                    Page.SerializedLayout = Page.SerializedLayout.Replace(display.Identity, newDisplayIdentity);
                }

                display.Identity = newDisplayIdentity;
            }
        }

        /// <summary>
        /// This page-level entry point always takes the active-page path, so it has an effect only
        /// when this page is active.
        /// </summary>
        public void SetActiveSetAssociationForPage(int? setIndex)
        {
            SetActiveSetAssociation(true, setIndex);
        }

        protected override string GetChangeContainerShortcutText()
        {
            return Resources.SetAssociationPageMenuDisplayGestureText;
        }

        protected override string GetNoAssociationContainerShortcutText()
        {
            return Resources.NoAssociationPageMenuGestureText;
        }

        /// <summary>
        /// A locked page ignores container changes from the menu. Otherwise the change also updates
        /// timeline visibility.
        /// </summary>
        protected override void OnContainerChangedCommand(CompositeSessionContainerIdentifier instanceIdentifier)
        {
            if (IsLockedToCurrentAssociation)
            {
                return;
            }
            SetCompositeSessionContainerAndRefreshTimelineVisibility(instanceIdentifier);
        }

        /// <summary>
        /// Disposal removes every display. ForceRemove is set on each top-level display first. Each
        /// display is then removed from both Page.Displays and the collection and disposed,
        /// iterating over a copy because RemoveDisplay changes Displays. The page model ends with
        /// set number -1.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            keyHandlingService.Dispose();

            ForceDisplayRemoval();
            foreach (var displayViewModel in Displays.ToList())
            {
                RemoveDisplay(displayViewModel);
            }

            ClearCollection();
            activeDisplayManager.RemoveActivePage(ScopeIdentity);
            Page.CompositeSessionContainerSetNumber = -1;
            UnsubscribeFromEvents();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// A page whose model is not visible is lazy loaded on first selection. A visible page
        /// completes initialisation and starts retrieving data now. The set association is synced
        /// in both cases, from the display models if initialisation has not run.
        /// </summary>
        protected override void OnInitialised()
        {
            var isLazyLoading = !Page.IsVisible;
            logger.Debug($"[PagePerf] Loading Page '{Page.Title}'; Lazy loading = {isLazyLoading}");
            if (!isLazyLoading)
            {
                CompletePageInitialisation();
                SetRetrieveDataStateOnDisplays(true);
            }

            SyncPageSetAssociationToDisplays();
        }

        /// <summary>
        /// Keeps the model's visibility equal to the selection state; OnInitialised reads this to
        /// choose lazy loading.
        /// </summary>
        protected override void OnIsSelectedChanged()
        {
            base.OnIsSelectedChanged();
            Page.IsVisible = IsSelected;
        }

        /// <summary>
        /// Redraws the icon with the current SetColor so it switches between its locked and
        /// unlocked shapes.
        /// </summary>
        protected override void OnToggleLockedToAssociationCommand()
        {
            IsLockedToCurrentAssociation = !IsLockedToCurrentAssociation;
            SetIcon(SetColor);
        }

        /// <summary>
        /// Clears any container association before the base class processes the model. With
        /// removeContainerAssociation true, the private setter accepts only a null controller.
        /// </summary>
        protected override void ProcessModel()
        {
            SetCompositeSessionContainer(null, true);
            base.ProcessModel();
        }

        /// <summary>
        /// ImageSource and SetColor are updated through the dispatcher scheduler rather than
        /// directly by the caller. Whether the icon shows the lock variant is decided when the
        /// scheduled action runs.
        /// </summary>
        protected override void SetIcon(AtlasColor color)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                ImageSource = IsLockedToCurrentAssociation
                    ? IconGenerator.CreateSessionLockTagIcon(color)
                    : IconGenerator.CreateSessionTagIcon(color);

                SetColor = color;
            });
        }

        /// <summary>
        /// Adds the children of a newly added copy under that display's own container and scope.
        /// They are added as loaded from the model, so their stored state is kept, and then the
        /// parent's layout is registered under its scope identity. A null view model from a failed
        /// add makes this a no-op, and a parent without children registers no layout.
        /// </summary>
        private void AddChildDisplays(Display clonedParentDisplay, IDisplayViewModel displayViewModel)
        {
            if (displayViewModel == null)
            {
                return;
            }

            if (clonedParentDisplay.Displays.Any())
            {
                foreach (var child in clonedParentDisplay.Displays)
                {
                    AddDisplay(displayViewModel.CompositeSessionContainerController,
                               child,
                               displayViewModel.ScopeIdentity,
                               displayViewModel.NestedDisplays,
                               displayViewModel.IsSelected,
                               displayViewModel.Title,
                               true);
                }

                serialisedLayoutProvider.SetSerializedLayoutForWindow(displayViewModel.ScopeIdentity.Identity, displayViewModel.Display.SerializedLayout);
            }
        }

        /// <summary>
        /// Handles a new display of a named type on the active page. The model comes from the model
        /// controller and is added to Page.Displays before its view model is built as a new
        /// display, which assigns its set number and opens and activates it.
        /// </summary>
        private void AddDisplay(string displayName)
        {
            var activePageScopeIdentity = activeDisplayManager.GetActivePageScopeIdentity();

            if (activePageScopeIdentity.Identity != ScopeIdentity.Identity)
            {
                //This page is no longer the active page, meaning the display has been added
                //to one of its child pages, so we need to exit and let
                //the correct page deal with the event
                return;
            }

            var displayMetric = MetricDefinitions.GenerateDisplay;
            // The GenerateDisplay timer covers only model creation and titling.
            atlasMetrics.GetMetricTimer(MetricDefinitions.GenerateDisplay);

            var display = modelController.CreateDisplay(ScopeIdentity.Identity, displayName);
            Page.Displays.Add(display);

            // For example, the third display created on this page with the name "Chart" is titled
            // "Chart 3"; a null or empty name uses "Display".
            display.Title = $"{(string.IsNullOrEmpty(displayName) ? "Display" : displayName)} {++displayCount}";

            atlasMetrics.GetMetricTimer(displayMetric).Stop();

            AddDisplay(
                container,
                display,
                ScopeIdentity,
                Displays,
                IsSelected,
                Title);

            signalBus.Send(new WorkbookDirty()); // Send this before creating session association as the workbook dirty state needs to be set prior to this
            InitialiseCompositeSessionContainer();
        }

        /// <summary>
        /// Creates, initialises and attaches one display view model under the given scope and list.
        /// It returns null when the factory yields no IDisplayViewModel or when any step throws.
        /// New displays (isLoadedFromModel false) get a set number, are opened and made active, and
        /// mark their container as associated to displays; loaded displays keep what their model
        /// holds.
        /// </summary>
        private IDisplayViewModel AddDisplay(ICompositeSessionContainerController hostContainer, Display displayModel, IScopeIdentity scopeIdentity, IList<IDisplayViewModel> displayList, bool isSelected, string title, bool isLoadedFromModel = false)
        {
            using (atlasMetrics.GetMetricTimer(MetricDefinitions.AddDisplay))
            {
                if (displayFactory.CreateViewModel(displayModel.DisplayType) is not IDisplayViewModel displayViewModel)
                {
                    return null;
                }

                try
                {
                    if (!isLoadedFromModel)
                    {
                        // The first display on the page takes the page container's set number, or
                        // 0 without a container; later displays take the page's set number, which
                        // is -1 when displays differ. For example, an empty page with a container
                        // in set 3 gives 3, and a page whose displays are split between sets 1 and
                        // 2 gives -1. The emptiness test reads this page's top-level Displays even
                        // when the list being filled is a nested one.
                        displayModel.CompositeSessionContainerSetNumber = !Displays.Any() ?
                            container?.SetNumber ?? 0 :
                            Page.CompositeSessionContainerSetNumber;
                    }
                    
                    displayModel.ParentIdentity = scopeIdentity.Identity;

                    displayViewModel.SetModel(displayModel);
                    // The display builds its state from its new or loaded model before it initialises.
                    (displayViewModel as DisplayViewModelBase)?.InitialiseModel();
                    displayViewModel.Initialise();

                    // A new display whose container is not yet marked as associated to displays
                    // marks it, and its timeline state is refreshed with true.
                    if (!isLoadedFromModel && displayViewModel.CompositeSessionContainerController is { IsAssociatedToDisplays: false } compositeSessionContainerController)
                    {
                        compositeSessionContainerController.IsAssociatedToDisplays = true;
                        workbookService.RefreshCompositeSessionContainerIsOnTimeline(compositeSessionContainerController, true);
                    }

                    // A host container overrides whatever container the display picked up from its
                    // model.
                    if (hostContainer != null)
                    {
                        displayViewModel.SetCompositeSessionContainer(hostContainer.InstanceIdentifier);
                    }

                    // Data is fetched only by displays added under a selected parent, and
                    // parameters are synchronised up front for those.
                    displayViewModel.ShouldRetrieveData = isSelected;

                    if (displayViewModel.ShouldRetrieveData)
                    {
                        displayViewModel.ParameterSetProvider.SynchroniseCompositeSessionContainerParameters();
                    }

                    // Adding to the page's Displays raises CollectionChanged, which subscribes the
                    // page to the display's events.
                    displayList.Add(displayViewModel);

                    if (!isLoadedFromModel)
                    {
                        displayViewModel.IsOpen = true;
                        displayViewModel.IsActive = true;
                    }

                    // Any display that is active after initialisation, new or loaded, is
                    // registered as the active display.
                    if (displayViewModel.IsActive)
                    {
                        activeDisplayManager.SetActiveDisplay(displayViewModel);
                    }

                    // A display without a title takes the parent's title.
                    if (string.IsNullOrEmpty(displayModel.Title))
                    {
                        displayModel.Title = title;
                    }

                    signalBus.Send(new DisplayAdded(displayViewModel));
                }
                catch (Exception exception)
                {
                    logger.Error("Failed to load " + displayModel.Title, exception);
                    return null;
                }

                return displayViewModel;
            }
        }

        /// <summary>
        /// Matches the two display types that SetCanToPcuDash migrates.
        /// </summary>
        private static bool IsOldPcuDisplayType(Display display) => 
            display.DisplayType is "PCU8DDisplayCAN" or "PCU8DDisplay";
        
        private static bool IsDashType(Display display) => 
            display.DisplayType is "PCUDash";

        /// <summary>
        /// Disposes and clears whatever is still in the collection.
        /// </summary>
        private void ClearCollection()
        {
            foreach (var displayViewModel in Displays)
            {
                displayViewModel.Dispose();
            }

            Displays.Clear();
        }

        /// <summary>
        /// Produces a copy parented to this page, whose serialized layout the layout provider
        /// derives from the source's. PasteDisplay clones without this layout step.
        /// </summary>
        private Display CloneDisplay(Display sourceDisplay)
        {
            var clonedDisplay = sourceDisplay.Clone(ScopeIdentity.Identity);
            clonedDisplay.SerializedLayout = serialisedLayoutProvider.DuplicateSerialisedLayout(sourceDisplay, clonedDisplay);
            return clonedDisplay;
        }

        /// <summary>
        /// base.LoadModel runs before the layout is applied, and isInitialised is set last, so any
        /// sync during loading still reads display models rather than view models.
        /// </summary>
        private void CompletePageInitialisation()
        {
            base.LoadModel();
            ApplyLayout();
            isInitialised = true;
            logger.Debug("[PagePerf] Page '" + Title + "' initialisation complete.");
        }

        /// <summary>
        /// Picks the set number shown on a hidden page's icon when some displays are locked to
        /// their own sets. Without locked displays, the requested number is returned. Otherwise,
        /// with F as the first locked display's set: locked displays in other sets give -1, and all
        /// displays locked in F give F. With unlocked displays present, the result is F only if the
        /// request equals F, and -1 otherwise. For example, one display locked to 2 plus one
        /// unlocked display: a request for 2 gives 2, and a request for 4 gives -1.
        /// </summary>
        private int ComputeSetIndexForHiddenPage(int setIndex)
        {
            var countLocked = Page.Displays.Count(d => d.IsLockedToCurrentAssociation);
            if (countLocked > 0)
            {
                var firstLockedDisplaySetNumber = Page.Displays.First(d => d.IsLockedToCurrentAssociation)
                    .CompositeSessionContainerSetNumber;
                // Counts displays, not distinct sets: locked displays in sets 2, 3 and 3 give 3.
                var numberOfSetIndices = Page.Displays.Count(d =>
                        d.IsLockedToCurrentAssociation &&
                        d.CompositeSessionContainerSetNumber != firstLockedDisplaySetNumber) +
                    1;

                if (numberOfSetIndices > 1 || (numberOfSetIndices == 1 &&
                                               Page.Displays.Count != countLocked &&
                                               setIndex != firstLockedDisplaySetNumber))
                {
                    setIndex = -1;
                }
                else
                {
                    setIndex = firstLockedDisplaySetNumber;
                }
            }

            return setIndex;
        }

        /// <summary>
        /// Copies a display into this page with the copy-title suffix. The container is looked up
        /// from the copy's stored set number before TryAddDisplay treats the copy as new and
        /// reassigns that number. Children are added under the new view model, and the workbook is
        /// marked dirty only on success.
        /// </summary>
        private void DuplicateDisplay(Display display)
        {
            var clonedDisplay = CloneDisplay(display);
            clonedDisplay.Title += Resources.CopyText;
            
            Page.Displays.Add(clonedDisplay);
            var sessionContainerController = SessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s.SetNumber == clonedDisplay.CompositeSessionContainerSetNumber);

            if (TryAddDisplay(sessionContainerController, clonedDisplay, Resources.DuplicateDisplayFailedMessage, out var displayViewModel))
            {
                AddChildDisplays(clonedDisplay, displayViewModel);
                signalBus.Send(new WorkbookDirty());
            }
        }

        /// <summary>
        /// The parameter is ignored; the signal always carries this page's model.
        /// </summary>
        private void ExecuteDuplicatePageCommand(IPageViewModel pageViewModel)
        {
            signalBus.Send(new DuplicatePage(Page));
        }

        /// <summary>
        /// Exports a copy rather than the live page: the clone is keyed to the current workbook and
        /// gets a duplicated layout. The save dialog starts in the workbooks folder with the page
        /// title, and a cancelled or blank path ends the command.
        /// </summary>
        private void ExecuteExportPageCommand(IPageViewModel pageViewModel)
        {
            var path = dialogProvider.ShowSaveFileDialog(Resources.ExportPageDialogFilter, atlasEnvironmentInfoProvider.WorkbooksFolderPath, Page.Title);
            if (string.IsNullOrWhiteSpace(path))
            {
                return;
            }

            var clonedPage = Page.Clone(workbookService.CurrentWorkbook.Identity);
            clonedPage.SerializedLayout = serialisedLayoutProvider.DuplicateSerialisedLayout(Page, clonedPage);
            var exportData = new ExportPageData(path, clonedPage);

            signalBus.Send(new ExportPage(exportData));
        }

        /// <summary>
        /// Displays that are closed at this point are treated as orphaned and reopened as floating
        /// windows, through the whole nested tree, on the first execution only.
        /// </summary>
        private void ExecutePageInitializedCommand()
        {
            if (!loaded)
            {
                loaded = true;
                HandleOrphanedDisplays(Displays);
            }
        }

        /// <summary>
        /// Only top-level displays are flagged; nested ones are not touched here.
        /// </summary>
        private void ForceDisplayRemoval()
        {
            foreach (var display in Displays)
            {
                display.ForceRemove = true;
            }
        }

        /// <summary>
        /// Uses the last character of the key's name as a set number: Key.D3 gives "D3" and set 3,
        /// and Key.NumPad5 gives set 5.
        /// </summary>
        private int GetKeyNumber(Key key)
        {
            var keyString = key.ToString();
            return keyString.Substring(keyString.Length - 1).ToInt(0);
        }

        /// <summary>
        /// Only the active page handles the request, and an empty display type name is ignored.
        /// AddDisplay(string) repeats the active-page check against the manager's current page
        /// scope identity.
        /// </summary>
        private void HandleAddDisplay(AddDisplay payload)
        {
            if (!activeDisplayManager.IsActivePage(ScopeIdentity))
            {
                return;
            }

            var displayTypeName = payload.Data.DisplayTypeName;

            if (!string.IsNullOrEmpty(displayTypeName))
            {
                AddDisplay(displayTypeName);
            }
        }

        /// <summary>
        /// The imported display names its target page through ParentIdentity, and any page with a
        /// different scope identity ignores the signal. The copy is attached to the page container,
        /// and the workbook is marked dirty on success.
        /// </summary>
        private void HandleAddImportedDisplay(AddImportedDisplay payload)
        {
            var importedDisplay = payload.Data.Display;

            if (!ScopeIdentity.Identity.Equals(importedDisplay.ParentIdentity))
            {
                return;
            }

            var display = CloneDisplay(importedDisplay);
            Page.Displays.Add(display);

            if (TryAddDisplay(container, display, Resources.ImportDisplayFailedMessage, out var displayViewModel))
            {
                AddChildDisplays(display, displayViewModel);
                signalBus.Send(new WorkbookDirty());
            }
        }

        /// <summary>
        /// First throws InvalidOperationException if no controller has the reported identifier. The
        /// page reacts only when it is in that container's set or has set number 0, and only to a
        /// cleared session collection. It then re-applies that container and, if the page is
        /// visible, re-syncs.
        /// </summary>
        private void HandleCompositeSessionContainerCollectionChanged(object sender, ContainerCompositeSessionCollectionChangedEventArgs e)
        {
            var sessionContainer = SessionService.CompositeSessionContainerControllers.First(c => c.InstanceIdentifier == e.CompositeSessionContainerInstanceIdentifier);

            if (Page.CompositeSessionContainerSetNumber == sessionContainer.SetNumber || Page.CompositeSessionContainerSetNumber == 0)
            {
                if (e.SessionCollectionChangedState == SessionCollectionChangedState.Cleared)
                {
                    SetCompositeSessionContainer(e.CompositeSessionContainerInstanceIdentifier);

                    if (Page.IsVisible)
                    {
                        SyncPageSetAssociationToDisplays();
                    }
                }
            }
        }

        /// <summary>
        /// A lock on the removed set is released, and the page set is re-synced in every case.
        /// </summary>
        private void HandleCompositeSessionContainerRemoved(CompositeSessionContainerRemoved payload)
        {
            if (IsLockedToCurrentAssociation && Page.CompositeSessionContainerSetNumber == payload.Data.SetNumber)
            {
                IsLockedToCurrentAssociation = false;
            }

            SyncPageSetAssociationToDisplays();
        }

        /// <summary>
        /// The new set colour is drawn straight into the icon.
        /// </summary>
        private void HandleCompositeSessionSetColorChanged(object sender, ValueChangedEventArgs e)
        {
            SetIcon(e.NewValue);
        }

        /// <summary>
        /// A change in any display's container can alter the page's common set, so the page
        /// recomputes it.
        /// </summary>
        private void HandleDisplayCompositeSessionContainerChanged(object sender, EventArgs eventArgs)
        {
            SyncPageSetAssociationToDisplays();
        }

        /// <summary>
        /// Only top-level displays are matched. Each nested display is closed through index 0
        /// before the parent is removed, which reaches every child only if closing one removes it
        /// from NestedDisplays. Afterwards, unless the workbook is closing, a container the
        /// workbook service no longer reports as associated is unmarked, and its timeline state is
        /// refreshed with false.
        /// </summary>
        private void HandleDisplayRemoved(DisplayRemoved displayRemoved)
        {
            using (atlasMetrics.GetMetricTimer(MetricDefinitions.RemoveDisplayGroup))
            {
                var display = Displays.FirstOrDefault(a => a.ScopeIdentity.Identity.Equals(displayRemoved.Data));
                
                if (display != null)
                {
                    if (display.NestedDisplays.Any())
                    {
                        var count = display.NestedDisplays.Count;
                        
                        for (var i = 0; i < count; i++)
                        {
                            display.NestedDisplays[0].IsOpen = false;
                        }
                    }

                    RemoveDisplay(display);
                    
                    if (!workbookService.IsCurrentWorkbookClosing)
                    {
                        if (display.CompositeSessionContainerController is {} compositeSessionContainerController && !workbookService.IsCompositeSessionContainerAssociated(compositeSessionContainerController.SetNumber))
                        {
                            compositeSessionContainerController.IsAssociatedToDisplays = false;
                            workbookService.RefreshCompositeSessionContainerIsOnTimeline(compositeSessionContainerController, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Top-level and nested collection changes share one handler, so nested displays are also
        /// wired to this page's handlers.
        /// </summary>
        private void HandleDisplaysCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            OnDisplaysCollectionChanged(args);
        }

        /// <summary>
        /// Only a display whose ParentIdentity equals this page model's identity is duplicated
        /// here.
        /// </summary>
        private void HandleDuplicateDisplay(DuplicateDisplay duplicateDisplay)
        {
            if (!Page.Identity.Equals(duplicateDisplay.Data.ParentIdentity))
            {
                return;
            }

            DuplicateDisplay(duplicateDisplay.Data);
        }

        private void HandleNestedDisplaysCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnDisplaysCollectionChanged(e);
        }

        /// <summary>
        /// Recurses through nested displays, reopening each closed one as a floating window.
        /// </summary>
        private void HandleOrphanedDisplays(IEnumerable<IDisplayViewModel> displaysToCheck)
        {
            foreach (var display in displaysToCheck)
            {
                if (!display.IsOpen)
                {
                    display.IsFloating = true;
                    display.IsOpen = true;
                }

                if (display.NestedDisplays.Any())
                {
                    HandleOrphanedDisplays(display.NestedDisplays);
                }
            }
        }

        /// <summary>
        /// The title typed in the view goes straight to the model.
        /// </summary>
        private void HandlePageNotifyTitleChanged(string title)
        {
            Model.Title = title;
        }

        /// <summary>
        /// Only selection and title changes for this page's own model are applied; other actions
        /// are ignored.
        /// </summary>
        private void HandlePageUpdated(object sender, PageEventArgs e)
        {
            if (!e.Page.Identity.Equals(Page.Identity))
            {
                return;
            }

            switch (e.PageEventAction)
            {
                case PageEventAction.SelectionChanged:
                    IsSelected = e.Page.IsSelected;
                    break;
                case PageEventAction.TitleChanged:
                    Title = e.Page.Title;
                    break;
            }
        }

        /// <summary>
        /// Only the active page pastes, and the payload's display is cloned, not moved.
        /// </summary>
        private void HandlePasteDisplay(PasteDisplay payload)
        {
            if (IsActive)
            {
                PasteDisplay(payload.Data);
            }
        }

        /// <summary>
        /// Unselected pages skip the refresh, and only top-level displays are asked to refresh.
        /// </summary>
        private void HandleRefreshCalculatedParametersOnPage(RefreshCalculatedParametersOnPage args)
        {
            if (!IsSelected)
            {
                return;
            }

            foreach (var display in Displays)
            {
                display.ForceRefreshCalculatedParameters();
            }
        }

        /// <summary>
        /// Moves the active display to the set given by the key. The shortcut is ignored on
        /// unselected pages, when no controller has that set, or when the display is already in it.
        /// </summary>
        private void HandleSetAssociationForActiveDisplay(object sender, KeyInputInfo keyInputInfo)
        {
            if (!IsSelected)
            {
                return;
            }

            var setNumber = GetKeyNumber(keyInputInfo.Key);

            var compositeSessionContainerController = SessionService.CompositeSessionContainerControllers.FirstOrDefault(c => c.SetNumber == setNumber);

            if (compositeSessionContainerController == null)
            {
                return; // silently drop if no group found
            }

            var activeDisplay = activeDisplayManager.GetActiveDisplay();

            if (activeDisplay?.CompositeSessionContainerController?.SetNumber == setNumber)
            {
                return; // silently drop
            }

            activeDisplay?.SetCompositeSessionContainer(compositeSessionContainerController.InstanceIdentifier, true);
        }

        /// <summary>
        /// SetActiveSetAssociation does the active-page check itself, so this handler needs no
        /// selection check of its own.
        /// </summary>
        private void HandleSetAssociationForActivePage(object sender, KeyInputInfo keyInputInfo)
        {
            var compositeSessionContainerSetNumber = GetKeyNumber(keyInputInfo.Key);
            SetActiveSetAssociation(true, compositeSessionContainerSetNumber);
        }

        /// <summary>
        /// Unselected pages, and active displays without a container, ignore the shortcut.
        /// </summary>
        private void HandleSetAssociationToNoneForActiveDisplay(object sender, KeyInputInfo keyInputInfo)
        {
            if (!IsSelected)
            {
                return;
            }

            var activeDisplay = activeDisplayManager.GetActiveDisplay();

            if (activeDisplay?.CompositeSessionContainerController == null)
            {
                return; // silently drop
            }

            activeDisplay.SetCompositeSessionContainer(CompositeSessionContainerIdentifier.Empty, true);
        }

        private void HandleSetAssociationToNoneForActivePage(object sender, KeyInputInfo keyInputInfo)
        {
            SetActiveSetAssociation(true, null);
        }

        /// <summary>
        /// While a hidden-page set is pending, an ActivateActivePage workbook state pushes the page
        /// set number into the unlocked top-level display models; the stale flag is not cleared
        /// here.
        /// </summary>
        private void HandleWorkbookStateChanged(WorkbookStateChanged obj)
        {
            var state = obj.Data;
            if (isSetIndexStale && state.HasBitFlag(WorkbookState.ActivateActivePage))
            {
                var setIndex = Page.CompositeSessionContainerSetNumber;

                foreach (var nestedDisplay in Page.Displays)
                {
                    // If any of the displays are locked then let them be
                    if (!nestedDisplay.IsLockedToCurrentAssociation)
                    {
                        nestedDisplay.CompositeSessionContainerSetNumber = setIndex;
                    }
                }
            }
        }

        private void InitialiseCompositeSessionContainer()
        {
            SyncPageSetAssociationToDisplays();
        }

        /// <summary>
        /// Each page registers all four set-association shortcuts, and the handlers filter by
        /// selection or by active page.
        /// </summary>
        private void InitialiseKeyboardShortcuts()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SetAssociationToNoneForActivePage, HandleSetAssociationToNoneForActivePage);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SetAssociationForActivePage, HandleSetAssociationForActivePage);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SetAssociationToNoneForActiveDisplay, HandleSetAssociationToNoneForActiveDisplay);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SetAssociationForActiveDisplay, HandleSetAssociationForActiveDisplay);
        }

        /// <summary>
        /// Subscribes to added displays and unsubscribes from removed ones. An item present on both
        /// sides, as when an item is moved or replaced by itself, keeps its subscriptions. A
        /// notification without item lists, such as a reset, changes no subscriptions.
        /// </summary>
        private void OnDisplaysCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            var newItems = (args.NewItems ?? new object[0]).Cast<IDisplayViewModel>().ToList();
            var oldItems = (args.OldItems ?? new object[0]).Cast<IDisplayViewModel>().ToList();
            var itemsAdded = newItems
                .Except(oldItems);
            var itemsRemoved = oldItems
                .Except(newItems);

            foreach (var item in itemsAdded)
            {
                SubscribeToDisplayEvents(item);
            }

            foreach (var item in itemsRemoved)
            {
                UnsubscribeFromDisplayEvents(item);
            }
        }

        /// <summary>
        /// Pastes a clone of a clipboard display into this page with a literal "(Copy)" suffix,
        /// attached to the page container. Unlike CloneDisplay, this duplicates no layout, and the
        /// page set is re-synced even when adding fails.
        /// </summary>
        private void PasteDisplay(Display display)
        {
            var pastedDisplay = display.Clone(ScopeIdentity.Identity);
            pastedDisplay.Title += "(Copy)";
            
            Page.Displays.Add(pastedDisplay);

            if (TryAddDisplay(container, pastedDisplay, Resources.PasteDisplayFailedMessage, out var displayViewModel))
            {
                AddChildDisplays(pastedDisplay, displayViewModel);
                signalBus.Send(new WorkbookDirty());
            }

            InitialiseCompositeSessionContainer();
        }

        /// <summary>
        /// Walks the display model tree, writing the set number into every display that is not
        /// locked; a locked display's whole subtree is skipped.
        /// </summary>
        private void ProcessDisplayModels(DisplayContainer display, int setNumber)
        {
            if (display.Displays.Any())
            {
                foreach (var nestedDisplay in display.Displays.Where(nestedDisplay => !nestedDisplay.IsLockedToCurrentAssociation))
                {
                    nestedDisplay.CompositeSessionContainerSetNumber = setNumber;
                    ProcessDisplayModels(nestedDisplay, setNumber);
                }
            }
        }

        /// <summary>
        /// Null controllers are ignored. The session service is told to put the loaded session on
        /// the timeline only when the workbook service returns true.
        /// </summary>
        private void RefreshCompositeSessionContainerIsOnTimeline(ICompositeSessionContainerController compositeSessionContainerController, bool potentialNewValue)
        {
            if (compositeSessionContainerController == null)
            {
                return;
            }

            if (workbookService.RefreshCompositeSessionContainerIsOnTimeline(compositeSessionContainerController, potentialNewValue))
            {
                SessionService.SetLoadedSessionIsOnTimeLine(compositeSessionContainerController);
            }
        }

        /// <summary>
        /// The model leaves the page and the view model leaves the collection, which unsubscribes
        /// its events. The view model is then disposed and the page set recomputed.
        /// </summary>
        private void RemoveDisplay(IDisplayViewModel displayViewModel)
        {
            Page.Displays.Remove(displayViewModel.Display);
            Displays.Remove(displayViewModel);
            displayViewModel.Dispose();

            SyncPageSetAssociationToDisplays();
        }

        /// <summary>
        /// Swaps the page container. Unsubscribing runs before container is reassigned because it
        /// reads the field. The new controller is refreshed with true before the old one is
        /// refreshed with false, and having no controller means set number -1 and the default icon.
        /// Passing a controller together with removeContainerAssociation throws
        /// InvalidOperationException.
        /// </summary>
        private void SetCompositeSessionContainer(ICompositeSessionContainerController compositeSessionContainerController, bool removeContainerAssociation = false)
        {
            if (removeContainerAssociation && compositeSessionContainerController != null)
            {
                throw new InvalidOperationException(
                    "Cannot specify a new container when removing display-container association");
            }
            UnsubscribeFromCompositeSessionContainerEvents();

            RefreshCompositeSessionContainerIsOnTimeline(compositeSessionContainerController, true);

            var oldContainer = container;
            container = compositeSessionContainerController;

            if (compositeSessionContainerController == null)
            {
                Page.CompositeSessionContainerSetNumber = -1;
                SetIcon(DefaultIconImageColor);
            }

            RefreshCompositeSessionContainerIsOnTimeline(oldContainer, false);

            SubscribeToCompositeSessionContainerEvents(container);

            if (isInitialised)
            {
                SyncPageSetAssociationToDisplays();
            }
        }

        /// <summary>
        /// Switches the page container and updates which containers are marked as associated to
        /// displays. The old containers are captured first: the one matching the page's set, or,
        /// when the page set is -1, the distinct containers of unlocked displays. For example,
        /// switching a page from set 1 to set 2 unmarks set 1's container if the workbook service
        /// no longer reports set 1 as associated. It marks set 2's container if that container is
        /// unmarked and the page has an unlocked display.
        /// </summary>
        private void SetCompositeSessionContainerAndRefreshTimelineVisibility(CompositeSessionContainerIdentifier instanceIdentifier)
        {
            var compositeSessionContainerControllers = (Page.CompositeSessionContainerSetNumber != -1) ?
                new List<ICompositeSessionContainerController> { 
                    SessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s.SetNumber == Page.CompositeSessionContainerSetNumber) 
                } :
                Displays.Where(d => !d.Display.IsLockedToCurrentAssociation && d.CompositeSessionContainerController != null)
                    .Select(d => d.CompositeSessionContainerController)
                    .Distinct()
                    .ToList();

            SetCompositeSessionContainer(instanceIdentifier);

            var newContainerController = SessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s.InstanceIdentifier == instanceIdentifier);

            // Remove the timeline visibility on the old containers only if there has been a switch of containers and if the old container (if it exists) is not part of the new associated container
            foreach (var oldContainerController in compositeSessionContainerControllers)
            {
                if (oldContainerController != null && (newContainerController == null || oldContainerController.SetNumber != newContainerController.SetNumber) 
                                                   && oldContainerController.IsAssociatedToDisplays 
                                                   && !workbookService.IsCompositeSessionContainerAssociated(oldContainerController.SetNumber))
                {
                    oldContainerController.IsAssociatedToDisplays = false;
                    workbookService.RefreshCompositeSessionContainerIsOnTimeline(oldContainerController, false);
                }
            }

            if (newContainerController is { IsAssociatedToDisplays: false } && Displays.Any(d => !d.Display.IsLockedToCurrentAssociation))
            {
                newContainerController.IsAssociatedToDisplays = true;
                workbookService.RefreshCompositeSessionContainerIsOnTimeline(newContainerController, true);
            }
        }

        private void SetRetrieveDataStateOnDisplays(bool value)
        {
            logger.Debug($"[PagePerf] Switching {(value ? "to" : "from")} Page '{Title}'; Should retrieve data = {value}");
            SetRetrieveDataStateOnDisplays(value, Displays);
        }

        /// <summary>
        /// Recurses through the display tree, with an indexed loop over the count read on entry.
        /// When enabling, displays not yet synched get their parameters synchronised; every other
        /// case, including disabling, resets parameter properties to the primary session. When
        /// enabling, only selected displays retrieve data.
        /// </summary>
        private void SetRetrieveDataStateOnDisplays(bool value, IList<IDisplayViewModel> displayViewModels)
        {
            var count = displayViewModels.Count;
            for (var i = 0; i < count; i++)
            {
                var display = displayViewModels[i];
                
                if (value && !display.IsParameterSetSynchedWithSession)
                {
                    display.ParameterSetProvider.SynchroniseCompositeSessionContainerParameters();
                }
                else
                {
                    display.ParameterSetProvider.SetParameterPropertiesToPrimaryForEachSession();
                }
                
                display.ShouldRetrieveData = value && display.IsSelected;
                logger.Debug($"[PagePerf] Display '{display.Title}'; Should retrieve data = {value}");
                SetRetrieveDataStateOnDisplays(value, display.NestedDisplays);
            }
        }

        private void SubscribeToCompositeSessionContainerEvents(ICompositeSessionContainerController compositeSessionContainerController)
        {
            if (compositeSessionContainerController == null)
            {
                return;
            }

            compositeSessionContainerController.SetColorChanged += HandleCompositeSessionSetColorChanged;
        }

        /// <summary>
        /// Paired with UnsubscribeFromDisplayEvents through OnDisplaysCollectionChanged.
        /// </summary>
        private void SubscribeToDisplayEvents(IDisplayViewModel displayViewModel)
        {
            displayViewModel.CompositeSessionContainerChanged += HandleDisplayCompositeSessionContainerChanged;
            displayViewModel.NestedDisplaysCollectionChanged += HandleNestedDisplaysCollectionChanged;
        }

        /// <summary>
        /// Hooks the page's own collection, the session service and the page service;
        /// UnsubscribeFromEvents removes the same three handlers on disposal.
        /// </summary>
        private void SubscribeToSessionServiceEvents()
        {
            displays.CollectionChanged += HandleDisplaysCollectionChanged;
            SessionService.CompositeSessionContainerCollectionChanged += HandleCompositeSessionContainerCollectionChanged;
            pageService.PageUpdated += HandlePageUpdated;
        }

        private void SubscribeToSignals()
        {
            Subscribe<DisplayRemoved>(HandleDisplayRemoved);
            Subscribe<DuplicateDisplay>(HandleDuplicateDisplay);
            Subscribe<AddDisplay>(HandleAddDisplay);
            Subscribe<AddImportedDisplay>(HandleAddImportedDisplay);
            Subscribe<PasteDisplay>(HandlePasteDisplay);
            Subscribe<RefreshCalculatedParametersOnPage>(HandleRefreshCalculatedParametersOnPage);
            Subscribe<CompositeSessionContainerRemoved>(HandleCompositeSessionContainerRemoved);
            Subscribe<WorkbookStateChanged>(HandleWorkbookStateChanged);
        }

        /// <summary>
        /// Derives the page's set number from its displays: before initialisation from the display
        /// models, afterwards from the models behind the top-level view models. Displays all in one
        /// non-zero set keep that set, provided every nested view model's container is in it too;
        /// differing sets or set 0 give -1. An empty page takes its container's set, or -1. For
        /// example, sets 2 and 2 give 2, and sets 2 and 3 give -1.
        /// </summary>
        private void SyncPageSetAssociationToDisplays()
        {
            var findingPages = isInitialised ? Displays.Select(d => d.Display).ToList() : Page.Displays;

            if (findingPages.Any())
            {
                var firstDisplay = findingPages.First();
                Page.CompositeSessionContainerSetNumber = firstDisplay.CompositeSessionContainerSetNumber;

                if (findingPages.Any(d => d.CompositeSessionContainerSetNumber != firstDisplay.CompositeSessionContainerSetNumber) || firstDisplay.CompositeSessionContainerSetNumber == 0)
                {
                    Page.CompositeSessionContainerSetNumber = -1;
                }
                else
                {
                    foreach (var display in Displays.Where(display => display.NestedDisplays.Any()))
                    {
                        SyncPageSetAssociationToNestedDisplays(display.NestedDisplays, firstDisplay.CompositeSessionContainerSetNumber);
                    }
                }
            }
            else
            {
                Page.CompositeSessionContainerSetNumber = container?.SetNumber ?? -1;
            }

            var color = workbookService.GetSetColorByNumber(Page.CompositeSessionContainerSetNumber);
            SetIcon(color);
        }

        /// <summary>
        /// Any nested display with no container, a different set or set 0 sets the page to -1. The
        /// early return leaves only this level, but nothing later in the sync restores the set, so
        /// -1 stays.
        /// </summary>
        private void SyncPageSetAssociationToNestedDisplays(IEnumerable<IDisplayViewModel> nestedDisplays, int setNumber)
        {
            foreach (var nestedDisplay in nestedDisplays)
            {
                if (nestedDisplay.CompositeSessionContainerController == null)
                {
                    Page.CompositeSessionContainerSetNumber = -1;
                    return;
                }

                if (nestedDisplay.CompositeSessionContainerController.SetNumber !=
                    setNumber || nestedDisplay.CompositeSessionContainerController.SetNumber == 0)
                {
                    Page.CompositeSessionContainerSetNumber = -1;
                    return;
                }

                if (nestedDisplay.NestedDisplays.Any())
                {
                    SyncPageSetAssociationToNestedDisplays(nestedDisplay.NestedDisplays, setNumber);
                }
            }
        }

        /// <summary>
        /// Adds a top-level display as new. A failure is both shown as an error message and logged.
        /// </summary>
        private bool TryAddDisplay(ICompositeSessionContainerController compositeSessionContainerController, Display display, string errorMessage, out IDisplayViewModel displayViewModel)
        {
            displayViewModel = AddDisplay(compositeSessionContainerController, display, ScopeIdentity, Displays, IsSelected, Title);
            if (displayViewModel != null)
            {
                return true;
            }
            signalBus.SendErrorMessage(errorMessage);
            logger.Error(errorMessage);
            return false;
        }

        /// <summary>
        /// Uses the current field, so it must run before container is replaced.
        /// </summary>
        private void UnsubscribeFromCompositeSessionContainerEvents()
        {
            if (container == null)
            {
                return;
            }

            container.SetColorChanged -= HandleCompositeSessionSetColorChanged;
        }

        /// <summary>
        /// Also detaches the page from its own container's colour event, so icon colour updates
        /// from that container stop until a container is set again.
        /// </summary>
        private void UnsubscribeFromDisplayEvents(IDisplayViewModel displayViewModel)
        {
            displayViewModel.CompositeSessionContainerChanged -= HandleDisplayCompositeSessionContainerChanged;
            displayViewModel.NestedDisplaysCollectionChanged -= HandleNestedDisplaysCollectionChanged;
            UnsubscribeFromCompositeSessionContainerEvents();
        }

        private void UnsubscribeFromEvents()
        {
            displays.CollectionChanged -= HandleDisplaysCollectionChanged;
            SessionService.CompositeSessionContainerCollectionChanged -= HandleCompositeSessionContainerCollectionChanged;
            pageService.PageUpdated -= HandlePageUpdated;
        }
    }
}
