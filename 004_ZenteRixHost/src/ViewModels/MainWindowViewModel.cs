using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Extensions;
using ActiproSoftware.Windows.Themes;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Pages;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Timeline;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Status;
using ZenteRix.Diagnostics;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Interfaces.Docking;
using ZenteRix.Host.Interfaces.Presentation;
using ZenteRix.Host.Signals;
using ZenteRix.Platform.Diagnostics;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Docking.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Dialogs;
using ZenteRix.Platform.Presentation.Wpf.EventArguments;
using ZenteRix.Platform.Presentation.Wpf.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;
using ZenteRix.Platform.Presentation.Wpf.Properties;
using ZenteRix.Platform.Properties;
using ZenteRix.Plugins.ConfigurationManagement;
using ZenteRix.Presentation;
using SELNEVO.Core;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ToolWindow = ZenteRix.Api.Model.ToolWindow;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Host.Input;
using Resources = ZenteRix.Host.Properties.Resources;

namespace ZenteRix.Host.ViewModels
{
    internal sealed class MainWindowViewModel : WrapperViewModel<Workbook>, IMainWindowViewModel, IKeyHandlingSupported
    {
        #region Fields

        /// <summary>
        /// Fallback parameter identifier for the distance-mode x-axis mapping.
        /// CreateXAxisDistanceModeMapping writes it into new mappings, and
        /// UpdateBackendDistanceMapSetting uses it when no mapping yields an identifier.
        /// </summary>
        private const string DefaultDistanceParameterIdentifier = "sLap:Chassis";
        /// <summary>
        /// One name used three ways: as the toolbar group for the workbook buttons, as the window
        /// name under which ApplyLayout restores the workbook layout, and as the first scope
        /// identity set in the constructor.
        /// </summary>
        private const string WorkbookToolbarName = "Workbook";
        private const string CalculatedParametersToolbarName = "CalculatedParameters";
        private const string ResetParameterModelsToolbarName = "ResetParameterModels";
        private const string OptionsWindowName = "OptionsWindow";
        private const string OptionsMenuItemName = "Options...";
        /// <summary>
        /// Tool window identity of the display properties view, taken from the interface's type
        /// name. CleanUpToolWindows and LoadToolWindows compare stored tool window identities
        /// against it.
        /// </summary>
        private static readonly string DisplayPropertiesViewName = typeof(IDisplayPropertiesView).Name;
        /// <summary>
        /// Tool window identity of the parameter properties view, compared the same way as
        /// DisplayPropertiesViewName when duplicate properties windows are removed.
        /// </summary>
        private static readonly string ParameterPropertiesViewName = typeof(ISelectedParameterPropertiesContainerView).Name;
        /// <summary>
        /// Static, so one lock is shared by every instance of this view model while
        /// GenerateNewPageTitle reads the page titles.
        /// </summary>
        private static readonly object GeneratePageTitleLock = new object();
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly IAppearenceConfigurationService appearenceConfigurationService;
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IAtlasMetrics atlasMetrics;
        private readonly IAtlasPluginManager atlasPluginManager;
        private readonly IConfigurationService configurationService;
        private readonly IDialogProvider dialogProvider;
        private readonly IDisplayPropertiesController displayPropertiesController;
        private readonly IDistanceModeConfigurationService distanceModeConfigurationService;
        private readonly ISessionReferenceService sessionReferenceService;
        private readonly ILicenceService licenceService;
        private readonly IApplicationShutDownDoer applicationShutDownDoer;
        private readonly IHostModelController hostModelController;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ILogger logger;
        private readonly IMenuManager menuManager;
        private readonly IMenuRegistry menuRegistry;
        private readonly IPageGroupManager pageGroupManager;
        private readonly IPageService pageService;
        private readonly IPageViewModelFactory pageViewModelFactory;
        private readonly IParameterPropertiesController parameterPropertiesController;
        private readonly IRecorderLowDiskSpaceSignalHandler recorderLowDiskSpaceSignalHandler;
        private readonly IRecordersService recordersService;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISerialisedLayoutProvider serialisedLayoutProvider;
        private readonly ISessionService sessionService;
        private readonly IShutdownProcessRegistry shutdownProcessRegistry;
        private readonly ISignalBus signalBus;
        private readonly ITimelineManager timelineManager;
        private readonly IToolbarRegistry toolbarRegistry;
        /// <summary>
        /// Backing store for the ToolWindows property. Every add, remove or clear through
        /// ToolWindows changes this collection.
        /// </summary>
        private readonly DeferrableObservableCollection<IToolWindowViewModel> toolWindows;
        private readonly IToolWindowViewModelFactory toolWindowViewModelFactory;
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;
        private readonly IWorkbookController workbookController;
        private readonly IWorkbookService workbookService;
        private readonly IXAxisMappingsController xAxisMappingsController;
        /// <summary>
        /// Backing field for AddChildTooltip, which the constructor sets to the new-page title
        /// resource.
        /// </summary>
        private string addChildTooltip;
        private bool hasKeyboardFocus;
        private bool isBusy;
        private bool isFullScreen;
        /// <summary>
        /// Backing field for LastWindowState, which is raised to bindings through SetProperty.
        /// </summary>
        private WindowState lastWindowState;
        /// <summary>
        /// Backing field for MasterTimelineView. Only OnTimelineViewChanged assigns it, through the
        /// private setter.
        /// </summary>
        private ITimelineView masterTimelineView;
        /// <summary>
        /// Backing field for ScopeIdentity. Changes go through the setter so that
        /// HandleScopeIdentityChanged can sync them into the model.
        /// </summary>
        private IScopeIdentity scopeIdentity;
        /// <summary>
        /// Becomes true once Shutdown has run. After that, ExecuteWindowClosingCommand lets the
        /// window close, and both shutdown signal handlers return early.
        /// </summary>
        private bool shutdownHandled;
        private TabOverflowBehavior tabOverflowBehaviour;
        private Side tabStripSide;
        /// <summary>
        /// Backing field for Title. SetTitle and RefreshTitle write the field directly when
        /// building the base text, which raises no change notification on that step.
        /// </summary>
        private string title;
        /// <summary>
        /// Registration id stored on the distance-mode mapping by CreateXAxisDistanceModeMapping.
        /// UpdateBackendDistanceMapSetting searches the workbook's mappings for this id to find
        /// that mapping's parameter identifier.
        /// </summary>
        private static readonly Guid XAxisDistanceModeMappingUniqueId = Guid.Parse("{efcf880f-5a80-4809-80a9-2dd4b65bd5ac}");

        #endregion

        #region Constructors

        /// <summary>
        /// The view model is built with no model (base(null)). Model stays null until SetModel or
        /// InitializeWorkbook supplies a workbook, so code that runs during construction, such as
        /// SetTitle and PrimaryPageGroupName, must cope with a null Model.
        /// </summary>
        public MainWindowViewModel(ISignalBus signalBus,
                                   IAtlasMetrics atlasMetrics,
                                   IHostModelController hostModelController,
                                   IActiveDisplayManager activeDisplayManager,
                                   ISerialisedLayoutProvider serialisedLayoutProvider,
                                   IPageViewModelFactory pageViewModelFactory,
                                   IToolWindowViewModelFactory toolWindowViewModelFactory,
                                   IShutdownProcessRegistry shutdownProcessRegistry,
                                   IMenuManager menuManager,
                                   IMenuRegistry menuRegistry,
                                   IToolbarRegistry toolbarRegistry,
                                   ISessionService sessionService,
                                   IDialogProvider dialogProvider,
                                   ITimelineManager timelineManager,
                                   ILogger logger,
                                   IConfigurationService configurationService,
                                   IViewFactory viewFactory,
                                   IViewRegistry viewRegistry,
                                   IAtlasPluginManager atlasPluginManager,
                                   IXAxisMappingsController xAxisMappingsController,
                                   IKeyHandlingServiceFactory keyHandlingServiceFactory,
                                   IWorkbookController workbookController,
                                   IRecordersService recordersService,
                                   IDispatcherSchedulerProvider schedulerProvider,
                                   IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
                                   IWorkbookService workbookService,
                                   IPageService pageService,
                                   IPageGroupManager pageGroupManager,
                                   IRecorderLowDiskSpaceSignalHandler recorderLowDiskSpaceSignalHandler,
                                   IDisplayPropertiesController displayPropertiesController,
                                   IParameterPropertiesController parameterPropertiesController,
                                   IAppearenceConfigurationService appearenceConfigurationService,
                                   IDistanceModeConfigurationService distanceModeConfigurationService,
                                   IParameterPropertyService parameterPropertyService,
                                   ISessionReferenceService sessionReferenceService,
                                   ILicenceService licenceService,
                                   IApplicationShutDownDoer applicationShutDownDoer) : base(null)
        {
            // InstanceIdentifier is assigned before anything else because the key handling service
            // and every menu registration below are keyed on it.
            InstanceIdentifier = Guid.NewGuid();
            this.atlasMetrics = atlasMetrics;
            this.hostModelController = hostModelController;
            this.activeDisplayManager = activeDisplayManager;
            this.serialisedLayoutProvider = serialisedLayoutProvider;
            this.pageViewModelFactory = pageViewModelFactory;
            this.toolWindowViewModelFactory = toolWindowViewModelFactory;
            this.menuManager = menuManager;
            this.menuRegistry = menuRegistry;
            this.toolbarRegistry = toolbarRegistry;
            this.sessionService = sessionService;
            this.dialogProvider = dialogProvider;
            this.timelineManager = timelineManager;
            this.logger = logger;
            this.configurationService = configurationService;
            this.viewFactory = viewFactory;
            this.viewRegistry = viewRegistry;
            this.atlasPluginManager = atlasPluginManager;
            this.xAxisMappingsController = xAxisMappingsController;
            this.workbookController = workbookController;
            this.recordersService = recordersService;
            this.schedulerProvider = schedulerProvider;
            this.signalBus = signalBus;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.workbookService = workbookService;
            this.pageService = pageService;
            this.pageGroupManager = pageGroupManager;
            this.recorderLowDiskSpaceSignalHandler = recorderLowDiskSpaceSignalHandler;
            this.appearenceConfigurationService = appearenceConfigurationService;
            this.distanceModeConfigurationService = distanceModeConfigurationService;
            this.sessionReferenceService = sessionReferenceService;
            this.licenceService = licenceService;
            this.applicationShutDownDoer = applicationShutDownDoer;
            this.displayPropertiesController = displayPropertiesController;
            this.parameterPropertiesController = parameterPropertiesController;

            // Sets up the subscriber for parameter resets once, at construction. The parameter
            // property service is not kept in a field.
            parameterPropertyService.SetupParameterResetSubscriber();

            // Each main window gets its own key handling service, created for this
            // InstanceIdentifier. All hot-key handlers are registered on it, including the two
            // session reference handlers that follow.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
            RegisterApplicationHotKeys();
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SessionReferenceCopy, HandleSessionReferenceCopyKeyPress);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SessionReferenceLoad, HandleSessionReferenceLoadKeyPress);
            // The window starts with keyboard focus, so the hot keys registered above can take
            // effect without a click first.
            HasKeyboardFocus = true;

            // Stored here and not with the other fields. Only Shutdown uses it, long after
            // construction.
            this.shutdownProcessRegistry = shutdownProcessRegistry;

            // Registers the default toolbar buttons (and the reset-parameter-models view), then
            // reads each toolbar's band position from configuration.
            InitializeToolbars();

            // The three collections must exist before RefreshMenu fills MenuItems and before any
            // page or tool window is added.
            Pages = new DeferrableObservableCollection<IPageViewModel>();
            MenuItems = new DeferrableObservableCollection<IMenuItemViewModel>();
            toolWindows = new DeferrableObservableCollection<IToolWindowViewModel>();

            // Menu items are registered against InstanceIdentifier. RefreshMenu then copies
            // whatever the menu manager holds into MenuItems.
            RegisterDefaultMenuItems();
            // Defaults are registered first, so the theme and layout defaults are in place when
            // InitialiseSettings reads the theme and tab settings.
            RegisterDefaultSettings();
            InitialiseSettings();
            this.workbookController.BuildRecentWorkbooks();
            // Fills MenuItems from the menu manager after the default items and the recent
            // workbooks have been built. Later changes arrive through OnMenuUpdated and
            // HandleRecentWorkbooksChanged.
            RefreshMenu();
            AddChildTooltip = Resources.NewPageTitle;

            // Bound to the window's Closing event. ExecuteWindowClosingCommand cancels the close
            // until shutdown has been handled.
            WindowClosingCommand = new DelegateCommand<CancelEventArgs>(ExecuteWindowClosingCommand);
            // The command sends a CreatePage signal instead of calling CreatePage directly, so
            // button, hot key and menu paths all end in HandleCreatePage or the same CreatePage
            // method.
            NewPageCommand = new DelegateCommand(() => this.signalBus.Send(new CreatePage()));

            // Events are hooked before the timeline plug-in is shown below, so a
            // TimelineViewChanged raised while it shows can reach OnTimelineViewChanged and set
            // MasterTimelineView.
            SubscribeToEvents();

            // The timeline plug-in hands its view to the timeline manager, which makes it the master timeline.
            atlasPluginManager.GetEnabledPluginsOfType<IAtlasTimelinePlugin>().FirstOrDefault()?.Show();

            // Model is still null here, so the ScopeIdentity setter's HandleScopeIdentityChanged
            // does nothing. Initialise later replaces this identity with the workbook's own.
            ScopeIdentity = new ScopeIdentity(WorkbookToolbarName) {TypeName = nameof(MainWindowViewModel)};

            // Signals are subscribed last, after every collection, command and service field they
            // touch has been set.
            SubscribeToSignals();

            // With no Model yet, the title uses the default primary page group name and no file
            // name.
            SetTitle();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Tooltip text for the add-page control, bound to the view.
        /// </summary>
        public string AddChildTooltip
        {
            get { return addChildTooltip; }
            set => SetProperty(ref addChildTooltip, value);
        }

        /// <summary>
        /// Set from outside this class. Nothing in this file reads or assigns it.
        /// </summary>
        public IAtlasStatusBarViewModel AtlasStatusBarViewModel { get; set; }

        /// <summary>
        /// True from construction onwards. Bound to the view so keyboard handling can follow focus.
        /// </summary>
        public bool HasKeyboardFocus
        {
            get { return hasKeyboardFocus; }
            set => SetProperty(ref hasKeyboardFocus, value);
        }

        /// <summary>
        /// Fixed for the lifetime of the instance. It keys the key handling service, the menu
        /// registrations and the open-workbook toolbar button.
        /// </summary>
        public Guid InstanceIdentifier { get; }

        /// <summary>
        /// Set to true by OpenWorkbook and ImportA9Workbook once a load has started, and back to
        /// false by OpenWorkbookComplete.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set => SetProperty(ref isBusy, value);
        }

        /// <summary>
        /// Flipped by HandleShowFullScreen each time a ToggleFullScreen signal arrives.
        /// </summary>
        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set => SetProperty(ref isFullScreen, value);
        }

        public WindowState LastWindowState
        {
            get { return lastWindowState; }
            set => SetProperty(ref lastWindowState, value);
        }

        /// <summary>
        /// The timeline view last reported by the timeline manager. It is null until the first
        /// TimelineViewChanged event.
        /// </summary>
        public ITimelineView MasterTimelineView
        {
            get => masterTimelineView;
            private set => SetProperty(ref masterTimelineView, value);
        }

        /// <summary>
        /// Rebuilt in full by RefreshMenu: cleared, then refilled from the menu manager.
        /// </summary>
        public ObservableCollection<IMenuItemViewModel> MenuItems { get; }

        public ICommand NewPageCommand { get; }

        public DeferrableObservableCollection<IPageViewModel> Pages { get; }

        /// <summary>
        /// Title of the first page group marked IsPrimary. It falls back to the default resource
        /// name when Model is null, when no group is primary, or when that group's Title is null.
        /// </summary>
        private string PrimaryPageGroupName => Model?.PageGroups.FirstOrDefault(pg => pg.IsPrimary)?.Title ?? Resources.DefaultPrimaryPageGroupName;

        /// <summary>
        /// SetProperty returns true only when the value actually changes. Only then does
        /// HandleScopeIdentityChanged push the identity into the model and possibly send
        /// WindowMoved.
        /// </summary>
        public IScopeIdentity ScopeIdentity
        {
            get { return scopeIdentity; }
            set
            {
                if (SetProperty(ref scopeIdentity, value))
                {
                    HandleScopeIdentityChanged();
                }
            }
        }

        /// <summary>
        /// Set from the appearance configuration, both at start-up in InitialiseSettings and later
        /// through HandleTabOverflowChanged.
        /// </summary>
        public TabOverflowBehavior TabOverflowBehavior
        {
            get => tabOverflowBehaviour;
            set => SetProperty(ref tabOverflowBehaviour, value);
        }

        /// <summary>
        /// Set from the appearance configuration, both at start-up in InitialiseSettings and later
        /// through HandleTabStripSideChanged.
        /// </summary>
        public Side TabStripSide
        {
            get => tabStripSide;
            set => SetProperty(ref tabStripSide, value);
        }

        /// <summary>
        /// The window title. SetTitle builds the base text from the file name, primary page group
        /// and licence owner, and RefreshTitle appends the selected page and active display.
        /// </summary>
        public string Title
        {
            get => title;
            private set => SetProperty(ref title, value);
        }

        /// <summary>
        /// Filled once, in InitializeToolbars, from the toolbar registry after the default items
        /// are registered.
        /// </summary>
        public IEnumerable<IToolbarContainerViewModel> Toolbars { get; private set; }

        /// <summary>
        /// The same object as toolWindows, exposed as an IList so that the add, remove and RemoveAt
        /// calls in this class change the bound collection.
        /// </summary>
        public IList<IToolWindowViewModel> ToolWindows => toolWindows;
        public DelegateCommand<CancelEventArgs> WindowClosingCommand { get; }

        #endregion

        #region Private Methods
        /// <summary>
        /// Passes the floating window's unique id to the page group manager, which assigns it where
        /// a page group has none and reports the title through the callback.
        /// </summary>
        public void NotifyFloatingWindowOpened(Guid uniqueId, Action<string> pageGroupTitleCallback)
        {
            pageGroupManager.AssignMissingPageGroupUniqueId(uniqueId, pageGroupTitleCallback);
        }

        /// <summary>
        /// Requires Model to be set, as InitializeWorkbook does first. Because the new identity
        /// copies Model's own values, HandleScopeIdentityChanged finds them equal and sends no
        /// WindowMoved. SetTitle then runs after ProcessModel, so the title reflects the loaded
        /// file name and primary page group.
        /// </summary>
        public void Initialise()
        {
            ScopeIdentity = new ScopeIdentity(Model.Identity) {ParentIdentity = Model.ParentIdentity};
            ProcessModel();
            SetTitle();
        }

        public void RefreshCalculatedParametersForEntireWorkbook()
        {
            // Also bound to the Tools menu and to the CalculatedParameters toolbar button. The
            // display side does the work, based on the mode carried by the signal.
            signalBus.Send(new RefreshCalculatedParametersOnDisplay(RefreshCalculatedParametersMode.EntireWorkbook));
        }

        /// <summary>
        /// The view is created by the name registered in RegisterDefaultToolbarItems. Setting the
        /// host window before ShowDialogAndActivate gives the dialog its owner.
        /// </summary>
        public void ExecuteResetParameterModels()
        {
            IResetParameterModelWindow resetParameterModelWindow = viewFactory.CreateView<IResetParameterModelWindow>(Resources.ResetParameterModelWindowName);
            viewRegistry.SetHostWindowOn(resetParameterModelWindow);
            resetParameterModelWindow.ShowDialogAndActivate();
        }

        /// <summary>
        /// Creates the options window under the name registered in RegisterDefaultMenuItems and
        /// shows it modally over the host window.
        /// </summary>
        private void ShowOptionsWindow()
        {
            IWindow optionsWindow = viewFactory.CreateView<IWindow>(OptionsWindowName);
            viewRegistry.SetHostWindowOn(optionsWindow);
            optionsWindow.ShowDialog();
        }

        /// <summary>
        /// Only sets holding at least one composite session are offered. With none, an error
        /// message is sent and no dialog appears. The active display's set, if there is an active
        /// display, is offered as the preselection.
        /// </summary>
        public void SessionReferenceCopy()
        {
            List<ICompositeSessionContainerController> setsWithSessions = sessionService.CompositeSessionContainerControllers.Where(s => s.CompositeSessions.Any()).ToList();
            if (setsWithSessions.Count == 0)
            {
                signalBus.SendErrorMessage(Resources.SessionReferenceCopyNoSetsWithSessions);
                return;
            }

            string setName = dialogProvider.ShowSetSelectionDialog(setsWithSessions,
                                                                   activeDisplayManager.GetActiveDisplay()?.CompositeSessionContainerController,
                                                                   false,
                                                                   Resources.SessionReferenceCopySelectSetText,
                                                                   Resources.SessionReferenceCopySelectSetDialogTitle);
            // The chosen set name is passed on as returned by the dialog; the session service
            // copies that set's session reference.
            sessionService.SessionReferenceCopy(setName);
        }

        /// <summary>
        /// With no reference given (the hot-key path), the reference is parsed from the clipboard
        /// text. There are three early exits: clipboard access failed, the clipboard text was
        /// empty, or parsing failed. The signal path passes its own reference and skips the
        /// clipboard entirely.
        /// </summary>
        public void SessionReferenceLoad(SessionReference sessionReference = null)
        {
            if (sessionReference == null)
            {
                // TryGetClipboardText has already logged and reported the failure, so only the
                // return is needed here.
                if (!TryGetClipboardText(out string clipboardText))
                {
                    return;
                }

                // TryGetClipboardText also returns an empty string when the clipboard holds no
                // text, so that case is reported here as an empty clipboard.
                if (clipboardText.Equals(string.Empty))
                {
                    signalBus.SendErrorMessage(Resources.SessionReferenceLoadClipboardEmpty);
                    return;
                }

                if (!sessionReferenceService.TryParseSessionReference(clipboardText, signalBus, ref sessionReference))
                {
                    signalBus.SendErrorMessage(Resources.SessionReferenceLoadClipboarContentInvalid);
                    return;
                }
            }

            // Unlike SessionReferenceCopy, every set is offered here, including empty ones, and
            // none is preselected. The dialog text embeds the reference's text.
            string setName = dialogProvider.ShowSetSelectionDialog(sessionService.CompositeSessionContainerControllers,
                                                                   null,
                                                                   true,
                                                                   BuildSessionReferenceLoadSelectSetText(sessionReference.SessionReferenceText),
                                                                   Resources.SessionReferenceLoadSelectSetDialogTitle);
            // An empty set name from the dialog ends the load silently.
            if (setName.Equals(string.Empty))
            {
                return;
            }

            // The target is found by matching DisplayName against the returned name. If several
            // sets share a name, the first one wins.
            ICompositeSessionContainerController targetSet = sessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s.DisplayName.Equals(setName));
            if (targetSet == null)
            {
                logger.Error("Load session reference unable to find a target set named '" + setName + "'.");
                return;
            }

            sessionService.SessionReferenceLoad(sessionReference, targetSet.InstanceIdentifier);
        }

        /// <summary>
        /// Replaces the model without running Initialise. Callers that need the full load path use
        /// InitializeWorkbook instead.
        /// </summary>
        internal void SetModel(Workbook model)
        {
            Model = model;
        }

        /// <summary>
        /// The serialised layout provider is also used as the dock site manager. CreatePageGroup,
        /// CreatePrimaryPageGroup and GetActivePageGroupPages cast it the same way.
        /// </summary>
        private void ActivatePage(IPageViewModel page)
        {
            ((IAtlasDockSiteManager)serialisedLayoutProvider).ActivatePage(page);
        }

        /// <summary>
        /// Builds and initialises a view model for a tool window model and copies the model's
        /// title, width and dock position onto it, then adds it to ToolWindows.
        /// </summary>
        private IToolWindowViewModel AddToolWindow(ToolWindow toolWindow, bool isLoadedFromModel = false)
        {
            // The factory decides the concrete view model from the tool window model.
            IToolWindowViewModel viewModel = toolWindowViewModelFactory.Create(toolWindow);

            viewModel.Initialise();
            viewModel.Title = toolWindow.Title;
            viewModel.Width = toolWindow.Width;
            viewModel.DockPosition = toolWindow.DockPosition;

            // Add to collection.
            ToolWindows.Add(viewModel);

            // If this is not loaded from model then we need to serialise it.
            if (isLoadedFromModel)
            {
                RestorePluginToolWindow(toolWindow);
            }
            else
            {
                SerialiseLayout(Model);
            }

            // Tell other interested plugin(s) that the tool window is activated.
            if (viewModel.IsOpen)
            {
                signalBus.Send(new ToolWindowOpened(viewModel.ScopeIdentity.Identity));
            }
            return viewModel;
        }

        /// <summary>
        /// Restores the workbook-level dock layout stored in Model. An empty or null layout leaves
        /// the current dock state untouched. Otherwise the provider's collection is cleared before
        /// the layout is set under WorkbookToolbarName.
        /// </summary>
        private void ApplyLayout()
        {
            string layout = Model.SerializedLayout;
            if (string.IsNullOrEmpty(layout))
            {
                return;
            }

            serialisedLayoutProvider.ClearCollection();
            serialisedLayoutProvider.SetSerializedLayoutForWindow(WorkbookToolbarName, layout);
        }
        
        /// <summary>
        /// Builds the set selection prompt as part one, a blank line, the reference text, a blank
        /// line, then part two, using carriage returns. For example, with reference text "R1" the
        /// result is part1 + "\r\rR1\r\r" + part2.
        /// </summary>
        private string BuildSessionReferenceLoadSelectSetText(string sessionReferenceText)
        {
            return Resources.SessionReferenceLoadSelectSetPart1 +
                   "\r" +
                   "\r" +
                   sessionReferenceText +
                   "\r" +
                   "\r" +
                   Resources.SessionReferenceLoadSelectSetPart2;
        }

        /// <summary>
        /// CanExecute for the new and open workbook commands; the workbook service decides.
        /// </summary>
        private bool CanChangeWorkbook()
        {
            return workbookService.CanChangeWorkbook();
        }

        /// <summary>
        /// Returns true when shutdown may continue. Only when some recorder in some recorder type
        /// is recording is the user asked, and only a Yes answer continues. The message is
        /// formatted with the current window Title.
        /// </summary>
        private bool CheckForActiveRecorders()
        {
            if (recordersService.RecorderTypeControllers.SelectMany(x => x.Recorders).Any(x => x.IsRecording))
            {
                DialogResult response = dialogProvider.ShowYesNoMessageBox(string.Format(Resources.ConfirmShutdown, Title));
                return response == DialogResult.Yes;
            }
            return true;
        }

        /// <summary>
        /// Returns false at once unless the shutdown data demands immediate termination. Otherwise
        /// it shows the start-up error dialog and returns true. When no initialisation result is
        /// present, the default start-up error text is used in place of its message.
        /// </summary>
        private bool CheckForImmediateTermination(SystemShutdownData data)
        {
            bool requireImmediateTermination = data.RequireImmediateTermination;

            if (!requireImmediateTermination)
            {
                return false;
            }

            string message = data.InitialisationResult == null
                ? Resources.ApplicationStartUpErrorDefault
                : data.InitialisationResult.ErrorMessage;

            dialogProvider.ShowErrorMessageBox(message, Resources.ApplicationStartUpErrorTitle);
            return true;
        }

        /// <summary>
        /// Keeps the first display properties window and the first parameter properties window and
        /// drops any later ones; every other tool window is kept in order. For example, identities
        /// [DP, X, DP, PP, PP] become [DP, X, PP].
        /// </summary>
        private void CleanUpToolWindows()
        {
            List<ToolWindow> validPropertiesToolWindowModels = new List<ToolWindow>();

            bool displayPropertiesViewFound = false;
            bool parameterPropertiesViewFound = false;

            foreach (ToolWindow toolWindowModel in Model.ToolWindows)
            {
                // The found flags make sure only the first window of each properties kind is
                // added.
                if (!displayPropertiesViewFound &&
                    toolWindowModel.Identity == DisplayPropertiesViewName)
                {
                    validPropertiesToolWindowModels.Add(toolWindowModel);
                    displayPropertiesViewFound = true;
                }

                if (!parameterPropertiesViewFound &&
                    toolWindowModel.Identity == ParameterPropertiesViewName)
                {
                    validPropertiesToolWindowModels.Add(toolWindowModel);
                    parameterPropertiesViewFound = true;
                }

                // Windows of neither properties kind always pass this check, so they are never
                // dropped.
                if (toolWindowModel.Identity != DisplayPropertiesViewName &&
                    toolWindowModel.Identity != ParameterPropertiesViewName)
                {
                    validPropertiesToolWindowModels.Add(toolWindowModel);
                }
            }

            // When there are no tool windows, the list is left untouched. Otherwise duplicate
            // properties windows are dropped from the model, and all other tool windows are kept.
            if (validPropertiesToolWindowModels.Count > 0)
            {
                // Model.ToolWindows is replaced by the filtered list, and the layout is then
                // written back so the model and the dock state agree.
                Model.ToolWindows = validPropertiesToolWindowModels;

                SerialiseLayout(Model);
            }
        }

        /// <summary>
        /// View models are disposed before the collections are cleared, while they can still be
        /// reached. The layout provider is cleared before the view collections are emptied.
        /// </summary>
        private void ClearWorkbook()
        {
            // Dispose page view models.
            foreach (IPageViewModel page in Pages)
            {
                page.Dispose();
            }

            // Dispose tool window view models
            foreach (var toolWindow in ToolWindows)
            {
                toolWindow.Dispose();
            }

            serialisedLayoutProvider.ClearCollection();
            ToolWindows.Clear();
            Pages.Clear();
        }

        /// <summary>
        /// Returns false only when the prompt-and-save step returns false. allowCancel false, as in
        /// a forced shutdown, lets the workbook service refuse cancelling, and skipPromptToSave is
        /// passed through. On success the pages and tool windows are cleared and WorkbookClosed is
        /// sent.
        /// </summary>
        private bool CloseWorkbook(bool allowCancel = true, bool skipPromptToSave = false)
        {
            bool saved;

            // saved reports whether the user's choice led to a save; the return value reports
            // whether the close may go ahead.
            if (!workbookService.PromptAndSaveCurrentWorkbook(out saved, allowCancel, skipPromptToSave))
            {
                return false; //Return false if we are cancelling the close.
            }

            // When a save happened, page order and layout are refreshed before ReSaveWorkBook, so
            // the re-saved file carries the current dock layout.
            if (saved)
            {
                EnsurePageOrder();
                SerialiseLayout(workbookService.CurrentWorkbook);
                workbookService.ReSaveWorkBook();
            }

            // The null-conditional chain makes the pattern fail when there is no current workbook.
            // Otherwise ClosedForSession is ORed into the existing flags, so Changed becomes
            // Changed | ClosedForSession.
            if (workbookService?.CurrentWorkbook?.State is WorkbookState state)
            {
                workbookService.CurrentWorkbook.State = state | WorkbookState.ClosedForSession;
            }

            // The view side is cleared only after the save and the state update, because the
            // layout was read from those view models first.
            ClearWorkbook();

            signalBus.Send(new WorkbookClosed());

            return true;
        }

        /// <summary>
        /// The model is created and added to Model.ToolWindows before the view model. AddToolWindow
        /// then serialises the layout, because isLoadedFromModel is false. The plug-in's view is
        /// then set as content, and the window is opened and selected.
        /// </summary>
        private void CreateNewToolWindow(ToolWindowDetails windowDetails)
        {
            ToolWindow toolWindowModel = hostModelController.CreateToolWindow(windowDetails.PluginIdentifier,
                                                                              windowDetails.ViewTypeName,
                                                                              windowDetails.DefaultTitle,
                                                                              ScopeIdentity.Identity);

            toolWindowModel.DockPosition = windowDetails.DefaultDockPosition;
            toolWindowModel.Width = windowDetails.DefaultWidth;

            Model.ToolWindows.Add(toolWindowModel);

            IToolWindowViewModel toolWindowViewModel = AddToolWindow(toolWindowModel);
            SetToolWindowContent(toolWindowViewModel, windowDetails.View, toolWindowModel.Title);

            ShowToolWindow(toolWindowViewModel);
        }

        /// <summary>
        /// Creates the default workbook and gives it one distance-mode x-axis mapping when it has
        /// none, naming that mapping as the global mapping.
        /// </summary>
        private void CreateNewWorkbook()
        {
            Workbook workbook = hostModelController.CreateDefaultWorkbook();
            if (workbook.XAxisMappings == null || !workbook.XAxisMappings.Any())
            {
                workbook.XAxisMappings = new List<XAxisMapping>{ CreateXAxisDistanceModeMapping() };
                SetDefaultXAxisMappingName(workbook);
            }

            // The new workbook becomes the service's current workbook before InitializeWorkbook
            // replaces Model.
            workbookService.SetCurrentWorkbook(workbook);
            // Model is still the previous workbook at this point, so its composite session
            // containers are carried into the new one.
            if (Model != null && Model.CompositeSessionContainerModels.Any())
            {
                workbookService.AddCompositeSessionContainers(Model.CompositeSessionContainerModels);
            }

            // Runs the full load path, which sets Model to the new workbook and processes it.
            InitializeWorkbook(workbook);

            // Initial state of a new workbook is changed.
            workbook.State = WorkbookState.Changed;

            // Sent last, after the workbook's state has been set to Changed.
            signalBus.Send(new WorkbookCreated());
        }

        /// <summary>
        /// Builds a blank page scoped to this workbook's identity and runs it through the shared
        /// CreatePage path.
        /// </summary>
        private void CreatePage()
        {
            CreatePage(() => hostModelController.CreatePage(ScopeIdentity.Identity));
        }

        /// <summary>
        /// Shared by new, duplicated and imported pages. The supplied function produces the page
        /// model, which is registered with the page service between the two metric timer calls. A
        /// view model is then built and associated with a set, added to Pages, activated, and the
        /// layout is written back into Model.
        /// </summary>
        private IPageViewModel CreatePage(Func<Page> getPage)
        {
            atlasMetrics.GetMetricTimer(MetricDefinitions.GenerateNewPageModel);
            Page page = getPage();
            pageService.AddPage(page);
            atlasMetrics.GetMetricTimer(MetricDefinitions.GenerateNewPageModel)
                .Stop();

            // The title is generated while the new page is not yet in Pages, so
            // GenerateNewPageTitle only compares it against existing pages.
            IPageViewModel pageViewModel = CreatePageViewModel(page);
            // Picks the set by the priority order in GetNewPageAssociation.
            pageViewModel.SetCompositeSessionContainer(GetNewPageAssociation());
            Pages.Add(pageViewModel);
            ActivatePage(pageViewModel);

            SerialiseLayout(Model);

            return pageViewModel;
        }

        /// <summary>
        /// Asks first; any answer other than Yes stops. Copies every non-floating page, floats the
        /// first copy's document window out of the main dock site, and attaches the other copies to
        /// it, forming one floating group. A new non-primary page group is then registered and the
        /// layout written back.
        /// </summary>
        private void CreatePageGroup()
        {
            DialogResult userSelection = dialogProvider.ShowYesNoMessageBox(Resources.CreateNewPageGroupText);

            if (userSelection != DialogResult.Yes)
            {
                return;
            }

            IEnumerable<IPageViewModel> pageViewModels = ((IAtlasDockSiteManager)serialisedLayoutProvider).GetNonFloatingPageViewModels();

            List<IPageViewModel> newFloaterPages = pageViewModels.Select(pageViewModel => // Use select instead of for each loop because we want a copy of the collection since we will be moving around the pages.
                                                    {
                                                        // Copies keep their original titles, because
                                                        // appendCopyText is false.
                                                        return DuplicatePage(pageViewModel.Page, appendCopyText: false);
                                                    }).ToList();

            DockSite mainDockSite = ((IAtlasDockSiteManager)serialisedLayoutProvider).GetMainDockSite();

            DocumentWindow floatingWindow = null;
            foreach (IPageViewModel pageViewModel in newFloaterPages)
            {
                // The copy's document window is found in the main dock site by matching its
                // serialisation id to the page's scope identity. Copies without a matching window
                // are skipped.
                DocumentWindow matchingDocumentWindow = mainDockSite.DocumentWindows // We want gather the document windows from the MAIN dock site.
                                                                    .FirstOrDefault(doc => doc.SerializationId == pageViewModel.ScopeIdentity.Identity);
                if (matchingDocumentWindow != null)
                {
                    // The first matched window becomes the floating host; every later match is
                    // attached to it.
                    if (floatingWindow == null)
                    {
                        floatingWindow = matchingDocumentWindow;
                        floatingWindow.Float();
                    }
                    else
                    {
                        matchingDocumentWindow.Attach(floatingWindow);
                    }
                }
            }
            // The true argument is passed to the page group manager along with a group titled with
            // the default page group title.
            pageGroupManager.AddViewModel(new PageGroup{Title= Resources.DefaultPageGroupTitle}, true);
            SerialiseLayout(Model);
        }

        /// <summary>
        /// Untitled pages are renamed through the page service with a generated title before the
        /// view model is built, so the view model sees the final title. The whole step is timed by
        /// the AddNewPage metric.
        /// </summary>
        private IPageViewModel CreatePageViewModel(Page pageModel)
        {
            using (atlasMetrics.GetMetricTimer(MetricDefinitions.AddNewPage))
            {
                if (string.IsNullOrEmpty(pageModel.Title))
                {
                    pageService.RenamePage(pageModel, GenerateNewPageTitle());
                }

                IPageViewModel pageViewModel = pageViewModelFactory.Create(pageModel);
                pageViewModel.Initialise();

                return pageViewModel;
            }
        }

        /// <summary>
        /// Does nothing when a primary page group already exists. Otherwise it creates one whose
        /// UniqueId is the main dock site's id and adds it to the current workbook. SetTitle is
        /// handed over as a callback so that the primary group's title can update the window title.
        /// </summary>
        private void CreatePrimaryPageGroup()
        {
            if (pageGroupManager.PrimaryExists)
            {
                return;
            }
            Guid mainDockSiteUniqueId = ((IAtlasDockSiteManager)serialisedLayoutProvider).GetMainDockSiteUniqueId();
            PageGroup pageGroup = new PageGroup
                                  {
                                      Title = Resources.DefaultPrimaryPageGroupName,
                                      IsPrimary = true,
                                      UniqueId = mainDockSiteUniqueId
                                  };
            workbookService.CurrentWorkbook.PageGroups.Add(pageGroup);
            pageGroupManager.AddPrimary(pageGroup, SetTitle);
        }

        /// <summary>
        /// Builds the distance-mode mapping through SetValue keys. It is marked removable, tagged
        /// with XAxisDistanceModeMappingUniqueId, and points at DefaultDistanceParameterIdentifier.
        /// The "Name" value set here is what SetDefaultXAxisMappingName later reads.
        /// </summary>
        private static XAxisMapping CreateXAxisDistanceModeMapping()
        {
            XAxisMapping newDistanceModeMapping = new XAxisMapping();
            newDistanceModeMapping.SetValue("CanBeRemoved", true);
            newDistanceModeMapping.SetValue("RegistrationUniqueId", XAxisDistanceModeMappingUniqueId);
            newDistanceModeMapping.SetValue("Name", "DistanceModeMapping (sLap)");
            newDistanceModeMapping.SetValue("ParameterIdentifier", DefaultDistanceParameterIdentifier);
            return newDistanceModeMapping;
        }

        /// <summary>
        /// Clones the page and renames the copy, adding the copy suffix when asked. For example, a
        /// page titled "Lap" becomes "Lap" followed by the copy resource text. The copy is then
        /// added through CreatePage.
        /// </summary>
        private IPageViewModel DuplicatePage(Page sourcePage, bool appendCopyText)
        {
            Page newPageModel = ClonePage(sourcePage);
            var pageTitle = appendCopyText ? newPageModel.Title + Resources.CopyText : newPageModel.Title;
            pageService.RenamePage(newPageModel, pageTitle);
            return CreatePage(() => newPageModel);
        }
        /// <summary>
        /// The clone gets the source's parent identity and its own copy of the page layout. The
        /// displays are walked by index, pairing source and clone displays at the same position;
        /// only displays that hold child displays get a duplicated nested layout.
        /// </summary>
        private Page ClonePage(Page sourcePage)
        {
            Page newPageModel = sourcePage.Clone(sourcePage.ParentIdentity);
            newPageModel.SerializedLayout = serialisedLayoutProvider.DuplicateSerialisedLayout(sourcePage, newPageModel);

            // Potential floating window (almost exclusively midStack, but it is possible to drop displays to others).
            for (int i = 0; i < newPageModel.Displays.Count; i++)
            {
                if (newPageModel.Displays[i].Displays.Any())
                {
                    newPageModel.Displays[i].SerializedLayout = serialisedLayoutProvider.DuplicateSerialisedLayout
                    (sourcePage.Displays[i],
                     newPageModel.Displays[i]);
                }
            }
            return newPageModel;
        }

        /// <summary>
        /// Builds a throwaway page view model, adds it to Pages and removes it again at once, then
        /// disposes it through the using block. Pages ends with the same members; only the change
        /// notifications raised by the add and remove remain. It runs before each save.
        /// </summary>
        private void EnsurePageOrder()
        {
            Page page = hostModelController.CreatePage(ScopeIdentity.Identity);
            using (IPageViewModel pageViewModel = pageViewModelFactory.Create(page))
            {
                pageViewModel.Initialise();

                Pages.Add(pageViewModel);
                Pages.Remove(pageViewModel);
            }
        }

        /// <summary>
        ///     We must handle this event ourselves because cancelling <see cref="Window.Closing" /> causes the application to fall
        ///     apart.
        /// </summary>
        private void ExecuteWindowClosingCommand(CancelEventArgs eventArgs)
        {
            // Once Shutdown has set shutdownHandled, the close goes ahead without being cancelled.
            if (shutdownHandled)
            {
                return;
            }

            // The close is always cancelled first. The shutdown signal's handler then decides
            // whether and when to shut down.
            eventArgs.Cancel = true;

            signalBus.Send(new SystemShutdownRequested());
        }

        /// <summary>
        /// Counts up from 1 until "&lt;DefaultPageTitle&gt; &lt;n&gt;" matches no existing page
        /// title. For example, with titles "T 1" and "T 2" present, the loop tries 1, then 2, and
        /// returns "T 3". A gap is filled first: with only "T 2" present, the result is "T 1".
        /// </summary>
        private string GenerateNewPageTitle()
        {
            // Loop through all the page titles until we find one that is unique (cross-thread safe).
            lock (GeneratePageTitleLock)
            {
                var titles = Pages.Select(x => x.Title).ToList();

                var count = 0;
                string newTitle;
                do
                {
                    newTitle = $"{Resources.DefaultPageTitle} {++count}";
                }
                while (titles.Contains(newTitle)); // Stay in the loop until we generate a unique page title.

                return newTitle;
            }
        }

        /// <summary>
        /// Asks the dock site manager for the pages of the page group that is currently active.
        /// </summary>
        private IEnumerable<IPageViewModel> GetActivePageGroupPages()
        {
            IEnumerable<IPageViewModel> activeWindowPageViewModels = ((IAtlasDockSiteManager)serialisedLayoutProvider).GetActivePageGroupPages();

            return activeWindowPageViewModels;
        }

        /// <summary>
        /// Collects the distinct sets of displays that are locked to their association and sit on a
        /// set other than the page's own, then adds the page's own set if one exists. For example,
        /// a page on set 2 with locked displays on sets 3, 3 and 2 yields sets [3, 2].
        /// </summary>
        private IEnumerable<ICompositeSessionContainerController> GetSetsAssociatedToDisplaysInPage(IPageViewModel page)
        {
            int pageSetNumber = page.Page.CompositeSessionContainerSetNumber;
            List <ICompositeSessionContainerController> sets = page.Displays.Where(d => d.CompositeSessionContainerController != null && d.Display.IsLockedToCurrentAssociation
                                                                                        && d.CompositeSessionContainerController.SetNumber != pageSetNumber).Select(d => d.CompositeSessionContainerController).Distinct().ToList();
            // Make sure to include the page association set since it may have no displays associated to it
            var pageSet = sessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s.SetNumber == pageSetNumber);
            if (pageSet != null)
            {
                sets.Add(pageSet);
            }
            return sets;
        }

        /// <summary>
        /// Takes the last character of the key's enum name and converts it with ToInt, passing 0 as
        /// the argument. For example, Key.D3 gives "D3", and its last character "3" gives 3.
        /// </summary>
        private int GetKeyNumber(Key key)
        {
            string keyString = key.ToString();
            return keyString.Substring(keyString.Length - 1).ToInt(0);
        }

        /// <summary>
        /// Chooses the set for a new page in this order: the workbook's own association; a set
        /// shared by every existing page; the first set holding sessions; the first set of any
        /// kind; and finally Empty when there are no sets.
        /// </summary>
        private CompositeSessionContainerIdentifier GetNewPageAssociation()
        {
            // Create the new page with the workbook's current association if it exists
            if (workbookService.CurrentWorkbook.CompositeSessionContainerIdentifier != CompositeSessionContainerIdentifier.Empty)
            {
                return workbookService.CurrentWorkbook.CompositeSessionContainerIdentifier;
            }
            // Use the pages in the workbook to determine if there is a consistent association to
            // use for the new page.
            if (Pages.Any())
            {
                // The first page's set number is the candidate. For example, pages on sets 2, 2
                // and 2 give set 2, while pages on sets 2 and 3 fall through to the later checks.
                int setNumber = Pages[0].Page.CompositeSessionContainerSetNumber;
                bool noneConflict = true;

                // A setNumber of -1 indicates that the page is not assigned to a set so we need
                // to find out if all of the pages are assigned to the same set.
                if (setNumber > 0)
                {
                    for (int i = 1; i < Pages.Count; i++)
                    {
                        if (Pages[i].Page.CompositeSessionContainerSetNumber != setNumber)
                        {
                            noneConflict = false;
                            break;
                        }
                    }
                    if (noneConflict)
                    {
                        // All of the pages are assigned to the same set so we can use that set for the new page.
                        var setController = sessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s.SetNumber == setNumber);
                        if (setController != null)
                        {
                            return setController.InstanceIdentifier;
                        }
                    }
                }
            }

            // Look through the loaded sets to find a set that contains sessions
            var controller = sessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s.CompositeSessions.Any());
            if (controller != null)
            {
                return controller.InstanceIdentifier;
            }

            // No set with sessions was found so try and return the InstanceIdentifier of the first set
            return sessionService.CompositeSessionContainerControllers.FirstOrDefault()?.InstanceIdentifier ?? CompositeSessionContainerIdentifier.Empty;
        }

        /// <summary>
        /// Matches on the view model's scope identity. ShowToolWindow and
        /// HandleUpdateToolWindowViews pass the view type name as the identity.
        /// </summary>
        private IToolWindowViewModel GetToolWindow(string identity)
        {
            return ToolWindows.FirstOrDefault(a => a.ScopeIdentity.Identity.Equals(identity));
        }

        /// <summary>
        /// Any change of active display rebuilds the window title, which shows the active display's
        /// name.
        /// </summary>
        private void HandleActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            RefreshTitle();
        }

        /// <summary>
        /// Any change of active page rebuilds the window title, which shows the selected page's
        /// title.
        /// </summary>
        private void HandleActivePageChanged(object sender, ScopeIdentityEventArgs e)
        {
            RefreshTitle();
        }

        /// <summary>
        /// The payload carries the workbook that was current when the command was sent. If there
        /// was one, it is closed first, and a cancelled close leaves it open with no new workbook
        /// created.
        /// </summary>
        private void HandleCreateNewWorkbook(CreateNewWorkbook payload)
        {
            // Check if we currently have a open workbook.
            if (payload.Data.Workbook != null)
            {
                // If the close was cancelled...
                if (!CloseWorkbook(skipPromptToSave: payload.Data.SkipPromptToSave))
                {
                    return;
                }
            }

            CreateNewWorkbook();
        }

        /// <summary>
        /// Target of every CreatePage signal, from the new-page command, the hot key and other
        /// senders.
        /// </summary>
        private void HandleCreatePage(CreatePage obj)
        {
            CreatePage();
        }
                            
        /// <summary>
        /// A display added anywhere changes the dock layout, so the layout is written back into
        /// Model.
        /// </summary>
        private void HandleDisplayAdded(DisplayAdded obj)
        {
            SerialiseLayout(Model);
        }

        /// <summary>
        /// Moves a display model to its new parent after a WindowMoved signal. The parent is first
        /// looked up as a page. If that fails and the parent identity does not start with "Page",
        /// the parent is searched for as a display inside the loaded pages, which is where floating
        /// windows end up. The display model is then removed from every page and added to the new
        /// parent.
        /// </summary>
        private void HandleDisplayMoved(WindowMoved signal)
        {
            IScopeIdentity movedWindowScopeIdentity = signal.Data;

            Page destinationParentPage = pageService.GetPage(movedWindowScopeIdentity.ParentIdentity);

            bool locatedParentPageByDisplay = false;
            IDisplayViewModel currentParentDisplayViewModel = null;

            //Handle floating windows - currently can only ever find a floating window in mid stack.
            if (destinationParentPage == null &&
                !movedWindowScopeIdentity.ParentIdentity.StartsWith("Page", StringComparison.Ordinal))
            {
                foreach (IPageViewModel pageViewModel in Pages)
                {
                    currentParentDisplayViewModel = pageViewModel.Displays.FirstOrDefault(d => d.ScopeIdentity.Identity == movedWindowScopeIdentity.ParentIdentity);
                    if (currentParentDisplayViewModel != null)
                    {
                        destinationParentPage = pageViewModel.Page;
                        break;
                    }
                }
                // This flag is set even when no parent display was found; in that case
                // destinationParentPage stays null and the error below is logged.
                locatedParentPageByDisplay = true;
            }

            if (destinationParentPage == null)
            {
                logger.Error("Parent page not found.");
                return;
            }

            // Get destination display.
            if (!locatedParentPageByDisplay &&
                destinationParentPage.Displays.Any(d => d.Identity.Equals(signal.Data.Identity)))
            {
                // We only want to remove/re-insert the display when we are actually dealing with a different parent.
                logger.Trace("Parent page has not changed. Moving display within same page.");

                return;
            }
            else
            {
                // The display is looked up across every page's top-level displays by its identity.
                // A display found in none of them ends the move.
                IList<Page> workbookPages = pageService.GetAllPages();
                Display display = workbookPages.SelectMany(p => p.Displays)
                                               .FirstOrDefault(b => b.Identity.Equals(signal.Data.Identity));
                if (display == null)
                {
                    return;
                }

                // Remove from old page/display.
                foreach (Page page in workbookPages)
                {
                    page.Displays.Remove(display);
                }

                // Add to new page/display.
                if (locatedParentPageByDisplay)
                {
                    Display parentDisplay = currentParentDisplayViewModel.Model as Display;
                    parentDisplay?.Displays.Add(display);
                }
                else
                {
                    destinationParentPage.Displays.Add(display);
                }

                // The model now matches the new dock position, and the layout is written back.
                SerialiseLayout(Model);
            }
        }

        /// <summary>
        /// A removed display changes the dock layout, so the layout is written back into Model.
        /// </summary>
        private void HandleDisplayRemoved(DisplayRemoved obj)
        {
            SerialiseLayout(Model);
        }

        /// <summary>
        /// Duplicates requested by signal get the copy suffix in their title, unlike the copies
        /// made by CreatePageGroup.
        /// </summary>
        private void HandleDuplicatePage(DuplicatePage duplicatePage)
        {
            DuplicatePage(duplicatePage.Data, appendCopyText: true);
        }
        /// <summary>
        /// The import, including its file dialog, runs on the background dispatcher. Any exception
        /// there is logged rather than passed back to the sender of the signal.
        /// </summary>
        private void HandleImportPage(ImportPage importPage)
        {
            Scheduler.Schedule(schedulerProvider.BackgroundDispatcher, () =>
                                                                       {
                                                                           try
                                                                           {
                                                                               ImportPage();
                                                                           }
                                                                           catch (Exception loadException)
                                                                           {
                                                                               logger.Error("Error importing a page", loadException);
                                                                           }
                                                                       });
        }

        /// <summary>
        /// Any layout change reported on the signal bus is copied straight into the model.
        /// </summary>
        private void HandleLayoutChanged(LayoutChanged obj)
        {
            SerialiseLayout(Model);
        }

        /// <summary>
        /// Every page holding a display with the requested identity is activated, and that display
        /// is activated within it. If the display has a parameter set with the requested identifier
        /// and that set has a primary, the primary is marked selected.
        /// </summary>
        private void HandleNavigateToDisplay(NavigateToDisplay payLoad)
        {
            foreach (IPageViewModel page in Pages)
            {
                if (page.Displays.FirstOrDefault(a => a.ScopeIdentity.Identity.Equals(payLoad.Data.DisplayIdentity)) is
                    IDisplayViewModel display)
                {
                    ActivatePage(page);
                    page.ActivateDisplay(display);          
                    if (display.ParameterSetProvider.ParameterSetControllers.FirstOrDefault(a => a.Identifier.Equals(payLoad.Data.ParameterIdentifier)) is
                        IParameterSetController parameterSetController && parameterSetController.Primary != null)
                    {
                       
                        parameterSetController.Primary.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Hot-key path for a new page; it goes through the same CreatePage signal as the command.
        /// </summary>
        private void HandleNewPageRequested(object sender, KeyInputInfo keyInputInfo)
        {
            signalBus.Send(new CreatePage());
        }

        /// <summary>
        /// The BuildAllFunctions signal is sent from the task pool rather than on the key handler's
        /// thread.
        /// </summary>
        private void HandleBuildAllFunctions(object sender, KeyInputInfo keyInputInfo)
        {
            Scheduler.Schedule(schedulerProvider.TaskPool, () => signalBus.Send(new BuildAllFunctions()));
        }

        /// <summary>
        /// An empty file name in the signal makes OpenWorkbook ask the user for a file.
        /// </summary>
        private void HandleOpenWorkbook(OpenWorkbook signal)
        {
            OpenWorkbook(signal.Data.Filename, signal.Data.Callback, signal.Data.SkipPromptToSave);
        }

        /// <summary>
        /// The recent workbook list feeds the menu, so the whole menu is rebuilt.
        /// </summary>
        private void HandleRecentWorkbooksChanged(RecentWorkbooksChanged signal)
        {
            RefreshMenu();
        }

        /// <summary>
        /// The signal carries the scope identity of the page that was removed.
        /// </summary>
        private void HandleRemovePage(PageRemoved signal)
        {
            RemovePage(signal.Data);
        }

        /// <summary>
        /// Refreshes page groups, then asks for a file name with the current file name offered. A
        /// cancelled or empty choice saves nothing. Otherwise the layout is written back before the
        /// workbook service saves Model to the new file.
        /// </summary>
        private void HandleSaveWorkbookAs(SaveWorkbookAs signal)
        {
            pageGroupManager.Refresh();

            string filter = string.Format(PlatformResources.SaveFileDialogFilter);

            string saveFileName = dialogProvider.ShowSaveFileDialog(filter, null, Model.Filename);
            if (!string.IsNullOrEmpty(saveFileName))
            {
                SerialiseLayout(Model);
                workbookService.SaveWorkbookAs(Model, saveFileName);
            }
        }
                                        
        /// <summary>
        /// Copies a changed scope identity into Model and announces it with WindowMoved. Nothing
        /// happens while Model is null, or when both the identity and the parent identity already
        /// match.
        /// </summary>
        private void HandleScopeIdentityChanged()
        {
            if (Model != null && ScopeIdentity != null)
            {
                if ((ScopeIdentity.Identity != Model.Identity) ||
                    (ScopeIdentity.ParentIdentity != Model.ParentIdentity))
                {
                    Model.Identity = ScopeIdentity.Identity;
                    Model.ParentIdentity = ScopeIdentity.ParentIdentity;

                    signalBus.Send(new WindowMoved(ScopeIdentity));
                }
            }
        }

        /// <summary>
        /// Hot-key path for copying a session reference; same behaviour as the menu and signal
        /// paths.
        /// </summary>
        private void HandleSessionReferenceCopyKeyPress(object sender, KeyInputInfo keyInputInfo)
        {
            SessionReferenceCopy();
        }

        /// <summary>
        /// Hot-key path: no reference is passed, so SessionReferenceLoad reads it from the
        /// clipboard.
        /// </summary>
        private void HandleSessionReferenceLoadKeyPress(object sender, KeyInputInfo keyInputInfo)
        {
            SessionReferenceLoad();
        }

        /// <summary>
        /// Signal path for copying a session reference; same behaviour as the hot key.
        /// </summary>
        private void HandleSessionReferenceCopySignal(SessionReferenceCopy payload)
        {
            SessionReferenceCopy();
        }

        /// <summary>
        /// Signal path: the reference comes from the payload, so the clipboard is not read unless
        /// the payload holds null.
        /// </summary>
        private void HandleSessionReferenceLoadSignal(ZenteRix.Api.Signals.SessionReferenceLoad payload)
        {
            SessionReferenceLoad(payload.SessionReference);
        }

        /// <summary>
        /// The signal's data is the set number to associate, or null for no association.
        /// </summary>
        private void HandleSetActiveSetAssociation(SetActiveSetAssociation setActiveSetAssociation)
        {
            HandleSetAssociationForActivePageGroup(setActiveSetAssociation.Data);
        }

        /// <summary>
        /// Sets the workbook's association to the set with the given number, or clears it for null.
        /// If no set has that number, the workbook's association is left as it was. Every page of
        /// the active page group is then re-associated. Finally, each set's IsAssociatedToDisplays
        /// flag and timeline presence are brought in line with whether the workbook still
        /// associates that set.
        /// </summary>
        private void HandleSetAssociationForActivePageGroup(int? setIndex)
        {
            // If not the 'none' association, find the CompositeSessionContainerController with the same SetNumber as the key pressed.
            if (setIndex != null)
            {
                ICompositeSessionContainerController set = sessionService.CompositeSessionContainerControllers.FirstOrDefault(s => s.SetNumber == setIndex);
                if (set != null)
                {
                    workbookService.CurrentWorkbook.CompositeSessionContainerIdentifier = set.InstanceIdentifier;
                }
            }
            else
            {
                workbookService.CurrentWorkbook.CompositeSessionContainerIdentifier = CompositeSessionContainerIdentifier.Empty;
            }

            // Set the primary CompositeSessionContainerController options on the active page group.
            foreach (IPageViewModel pageViewModel in GetActivePageGroupPages())
            {
                // The forced set number is passed on, and pages that have no association are not
                // given the active set.
                pageViewModel.SetActiveSetAssociation(assignActiveIfNotAssociated: false, forcedAssignment: setIndex);
            }

            // Set the association on all the other DataLibraries based on the association with the active page group.
            foreach (ICompositeSessionContainerController dataLibrary in sessionService.CompositeSessionContainerControllers)
            {
                // A null setIndex never equals a set number, so with null every set takes the else
                // branch and may be detached.
                if (dataLibrary.SetNumber == setIndex)
                {
                    // Only the chosen set is attached, and only if it was not yet attached and the
                    // workbook service reports it as associated.
                    if (!dataLibrary.IsAssociatedToDisplays)
                    {
                        if (workbookService.IsCompositeSessionContainerAssociated(dataLibrary.SetNumber))
                        {
                            dataLibrary.IsAssociatedToDisplays = true;
                            workbookService.RefreshCompositeSessionContainerIsOnTimeline(dataLibrary, true);
                        }
                    }
                }
                else
                {
                    // Every other set is detached only when it is currently attached and no longer
                    // associated anywhere in the workbook.
                    if (dataLibrary.IsAssociatedToDisplays && !workbookService.IsCompositeSessionContainerAssociated(dataLibrary.SetNumber))
                    {
                        dataLibrary.IsAssociatedToDisplays = false;
                        workbookService.RefreshCompositeSessionContainerIsOnTimeline(dataLibrary, false);
                    }
                }
            }
        }

        /// <summary>
        /// Hot-key path that clears the association of the active page group.
        /// </summary>
        private void HandleSetAssociationToNoneForActivePageGroup(object sender, KeyInputInfo keyInputInfo)
        {
            HandleSetAssociationForActivePageGroup(null);
        }

        /// <summary>
        /// The digit of the pressed key is taken as the set number. For example, D2 gives set 2.
        /// Keys naming a set that does not exist do nothing. A successful change is also announced
        /// with WorkbookAssociationChanged.
        /// </summary>
        private void HandleSetAssociationForActivePageGroup(object sender, KeyInputInfo keyInputInfo)
        {
            int setNumber = GetKeyNumber(keyInputInfo.Key);
            if (sessionService.CompositeSessionContainerControllers.Any(s => s.SetNumber.Equals(setNumber)))
            {
                HandleSetAssociationForActivePageGroup(setNumber);
                signalBus.Send(new WorkbookAssociationChanged(setNumber));
            }
        }

        /// <summary>
        /// The payload carries the identity of the tool window and its new title.
        /// </summary>
        private void HandleSetToolWindowTitle(SetToolWindowTitle payload)
        {
            SetToolWindowTitle(payload.Data);
        }

        /// <summary>
        /// A failed view creation is logged and nothing is shown. Otherwise the window is owned by
        /// the host window, then shown and activated without being modal.
        /// </summary>
        private void HandleShowAboutWindow(ShowAboutWindow signal)
        {
            IAboutWindow aboutWindow = viewFactory.CreateView<IAboutWindow>(Resources.AboutWindow);

            if (aboutWindow == null)
            {
                logger.Error("Failed to create the main about window.");
                return;
            }

            viewRegistry.SetHostWindowOn(aboutWindow);
            aboutWindow.Show();
            aboutWindow.Activate();
        }

        /// <summary>
        /// Each ToggleFullScreen signal flips the flag; the payload itself is not read.
        /// </summary>
        private void HandleShowFullScreen(ToggleFullScreen payload)
        {
            IsFullScreen = !IsFullScreen;
        }

        /// <summary>
        /// Same pattern as the about window, using the view registered under
        /// "SessionBrowserWindow".
        /// </summary>
        private void HandleShowSessionBrowserSignal(ShowSessionBrowser obj)
        {
            IWindow sissionBrowserWindow = viewFactory.CreateView<IWindow>("SessionBrowserWindow");

            if (sissionBrowserWindow == null)
            {
                logger.Error("Failed to create the session browser window.");
                return;
            }

            viewRegistry.SetHostWindowOn(sissionBrowserWindow);
            sissionBrowserWindow.ShowAndActivate();
        }

        /// <summary>
        /// The signal's data describes the tool window to show, including its view type name and
        /// view.
        /// </summary>
        private void HandleShowToolWindow(ShowToolWindow signal)
        {
            ShowToolWindow(signal.Data);
        }

        /// <summary>
        /// Only an existing, open tool window for the view type gets its content and title
        /// replaced. Closed or unknown windows are left alone.
        /// </summary>
        private void HandleUpdateToolWindowViews(UpdateToolWindowView updateToolWindowView)
        {
            ToolWindowDetails details = updateToolWindowView.Data;
            IToolWindowViewModel toolWindowViewModel = GetToolWindow(details.ViewTypeName);

            if (toolWindowViewModel != null && toolWindowViewModel.IsOpen)
            {
                SetToolWindowContent(toolWindowViewModel, details.View, details.DefaultTitle);
            }
        }

        /// <summary>
        /// Forced shutdown. A required immediate termination shows the start-up error and shuts
        /// down at once. Otherwise the page groups are refreshed on the UI dispatcher and the
        /// workbook is closed without allowing cancel. Shutdown runs in the end even if that
        /// cleanup throws, because the exception is only logged.
        /// </summary>
        private void HandleSystemShutdownForced(SystemShutdownForced signal)
        {
            try
            {
                if (CheckForImmediateTermination(signal.Data))
                {
                    Shutdown(signal.Data);
                    return;
                }

                // The destructor of view model has large amount of work which type converts dependency properties(Especially header descriptor will resolve ancestor object).
                // Since this code is run inside a background event handler. We need to save our header view model in somewhere but the dependency property will be destroyed on UI thread. 
                Scheduler.Schedule(schedulerProvider.Dispatcher, () => pageGroupManager.Refresh());

                if (shutdownHandled)
                {
                    return;
                }

                // User might've requested that we exit out forcibly. We must ALWAYS check that we can legally close the workbook.
                CloseWorkbook(allowCancel: false);
            }
            catch (Exception ex)
            {
                logger.Error("HandleSystemShutdownForced: failed during cleanup", ex);
            }

            // Reached after normal cleanup, after an exception in cleanup, and also when
            // shutdownHandled was already set.
            Shutdown(signal.Data);
        }

        /// <summary>
        /// Normal shutdown from the closing command. It stops when shutdown is already handled,
        /// when the user declines while recorders are recording, or when the workbook close is
        /// cancelled. Shutdown runs without data.
        /// </summary>
        private void HandleSystemShutdownRequest(SystemShutdownRequested signal)
        {
            // The destructor of view model has large amount of work which type converts dependency properties(Especially header descriptor will resolve ancestor object).
            // Since this code is run inside a background event handler. We need to save our header view model in somewhere but the dependency property will be destroyed on UI thread. 
            Scheduler.Schedule(schedulerProvider.Dispatcher, () => pageGroupManager.Refresh());

            // Short-circuit evaluation means the recorder prompt is not shown once shutdown has
            // been handled.
            if (shutdownHandled ||
                !CheckForActiveRecorders())
            {
                return;
            }

            if (!CloseWorkbook())
            {
                return;
            }

            Shutdown();
        }

        private void HandleTabOverflowChanged(object sender, TabOverflowEventArgs e)
        {
            TabOverflowBehavior = e.TabOverflowBehavior;
        }

        private void HandleTabStripSideChanged(object sender, TabStripSideEventArgs e)
        {
            TabStripSide = e.TabStripSide;
        }

        /// <summary>
        /// Empty theme names are ignored. A theme that fails to apply is not written to
        /// configuration, so only themes that applied successfully are saved.
        /// </summary>
        private void HandleThemeChangeRequest(ThemeChangeRequest signal)
        {
            if (string.IsNullOrEmpty(signal.Data))
            {
                return;
            }

            if (!SetTheme(signal.Data))
            {
                return;
            }

            configurationService.WriteValue(Resources.SettingsCategoryApplication,
                                            Resources.SettingsSubCategoryGeneral,
                                            Resources.SettingCurrentTheme,
                                            signal.Data);
        }

        /// <summary>
        /// The selected page is toggled at once on the dispatcher this handler is subscribed on.
        /// Every other page's toggle is queued on the background dispatcher.
        /// </summary>
        private void HandleToggleGlobalSessionEnabled(ToggleGlobalSessionEnabled signal)
        {
            foreach (IPageViewModel page in Pages)
            {
                if (page.IsSelected)
                {
                    page.ToggleSessionEnabled(signal.Data.CompositeSessionContainerInstanceIdentifier, signal.Data.CompositeSessionKey, signal.Data.IsEnabled);
                }
                else
                {
                    Scheduler.Schedule(schedulerProvider.BackgroundDispatcher, () => page.ToggleSessionEnabled(signal.Data.CompositeSessionContainerInstanceIdentifier, signal.Data.CompositeSessionKey, signal.Data.IsEnabled));
                }
            }
        }

        /// <summary>
        /// Toggles the enabled state of the session at the given index in the active display's set.
        /// Nothing happens when the index is null, when there is no such session, or when the
        /// session is the primary one. Turning off the only enabled session is refused.
        /// </summary>
        private void HandleToggleSessionForActivePageGroup(int? sessionIndex)
        {
            if (sessionIndex == null)
            {
                return;
            }

            //Get selected session.
            IDisplayViewModel activeDisplayViewModel = activeDisplayManager.GetActiveDisplay();
            ICompositeSessionController session = activeDisplayViewModel?.CompositeSessionContainerController?.CompositeSessions.ElementAtOrDefault(sessionIndex.Value);

            if (session != null && !session.IsPrimary)//If it's primary we cannot toggle it.
            {
                //Check that it is enabled and that there is only 1 session enabled currently.
                if (activeDisplayViewModel.CompositeSessionContainerController?.CompositeSessions.Count(s => s.Enabled) == 1
                    && session.Enabled)
                {
                    return;
                }

                ICompositeSessionContainerController sessionSelector = activeDisplayViewModel.CompositeSessionContainerController;
                sessionSelector?.SetEnabled(session.Key, !session.Enabled);
            }
        }

        /// <summary>
        /// Hot-key path that passes null, which HandleToggleSessionForActivePageGroup treats as
        /// nothing to do.
        /// </summary>
        private void HandleToggleSessionToNoneForActivePageGroup(object sender, KeyInputInfo keyInputInfo)
        {
            HandleToggleSessionForActivePageGroup(null);
        }

        /// <summary>
        /// Keys are 1-based and session indexes 0-based. For example, D1 toggles the session at
        /// index 0, and D0 gives -1, which ElementAtOrDefault turns into no session.
        /// </summary>
        private void HandleToggleSessionForActivePageGroup(object sender, KeyInputInfo keyInputInfo)
        {
            HandleToggleSessionForActivePageGroup(GetKeyNumber(keyInputInfo.Key) - 1);
        }

        /// <summary>
        /// The closed window is removed from both the view collection and the workbook model, and
        /// the model removal writes the layout back.
        /// </summary>
        private void HandleToolWindowClosed(ToolWindowClosed payload)
        {
            RemoveToolWindowFromViewModel(payload);
            RemoveToolWindowFromWorkbook(payload);
        }

        /// <summary>
        /// Uses Save As when the state is exactly Changed or when the workbook has no file path
        /// yet; otherwise it saves in place. The comparison is exact, so a state with other flags
        /// combined takes the in-place path.
        /// </summary>
        private void HandleWantToSaveWorkbook(WantToSaveWorkbook wantToSaveWorkbook = null)
        {
            if (workbookService.CurrentWorkbook.State == WorkbookState.Changed ||
                string.IsNullOrEmpty(workbookService.CurrentWorkbook.FilePath))
            {
                SaveWorkbookAs();
                return;
            }

            SaveWorkbook();
        }

        /// <summary>
        /// Loaded workbooks go through the same InitializeWorkbook path as newly created ones.
        /// </summary>
        private void HandleWorkbookLoaded(WorkbookLoaded payload)
        {
            InitializeWorkbook(payload.Data);
        }

        /// <summary>
        /// The saved workbook replaces Model, so its new file name shows in the title. It is then
        /// added to the recent workbooks list.
        /// </summary>
        private void HandleWorkbookSaved(WorkbookSaved signal)
        {
            Workbook workbook = signal.Data;
            Model = workbook;
            SetTitle();
            workbookController.AddToRecentWorkbooks(workbook);
        }

        /// <summary>
        /// Only in the state right after a new workbook is created is the single page tied to the
        /// single loaded set: exactly one page with no displays, and exactly one set that holds no
        /// sessions yet.
        /// </summary>
        private void HandleWorkbookSessionsLoaded(WorkbookSessionsLoaded signal)
        {
            // If this is the first Load Set after creating a new Workbook and not pulling in a set from defaults then set the page to be associated with the new DataLibrary.
            if (Pages.Count == 1 && Pages[0].Displays.Count == 0 && 
                sessionService.CompositeSessionContainerControllers.Count == 1 && sessionService.CompositeSessionContainerControllers.First().CompositeSessions.Count == 0)
            {
                Pages[0].SetCompositeSessionContainer(sessionService.CompositeSessionContainerControllers.First().InstanceIdentifier);
            }
        }

        private void HandleWorkbookStateChanged(WorkbookStateChanged signal)
        {
            SetTitle();
        }

        /// <summary>
        /// Shows the open dialog and hands the chosen file to the workbook service. A null display
        /// from the import ends the action silently; otherwise the display is placed on the active
        /// page.
        /// </summary>
        private void ImportA9Display()
        {
            var fileName = dialogProvider.ShowOpenFileDialog
                            (Resources.ImportA9DisplayDialogFilter, workbookService.GetWorkbookFolderPath());
            Display newModel = workbookService.ImportA9Display(fileName);
            if (newModel == null)
            {
                return;
            }

            PublishAddDisplaySignal(newModel);
        }

        /// <summary>
        /// A cancelled dialog ends the action silently, but a failed import reports an error
        /// status. A successful import goes through CreatePage and reports success with the page
        /// title.
        /// </summary>
        private void ImportA9Page()
        {
            var fileName = dialogProvider.ShowOpenFileDialog
                            (Resources.ImportA9PageFilter, workbookService.GetWorkbookFolderPath());
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            Page page = workbookService.ImportA9Page(fileName);

            if (page == null)
            {
                signalBus.SendStatusMessage("Failed to import A9 page", StatusMessageState.Error);
                return;
            }

            CreatePage(() => page);

            signalBus.SendStatusMessage("A9 Page " + page.Title + " Successfully Imported", StatusMessageState.Good);
        }

        /// <summary>
        /// A cancelled dialog, a cancelled close or a refused load each end the import. Once
        /// loading starts, IsBusy is set and a busy status shown. OpenWorkbookComplete clears them
        /// when the load finishes.
        /// </summary>
        private void ImportA9Workbook()
        {
            string filter = string.Format(Resources.ImportA9WorkbookFilter);
            var fileName = dialogProvider.ShowOpenFileDialog
                            (filter, workbookService.GetWorkbookFolderPath());
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            // A cancelled close stops the import before anything is loaded.
            if (!CloseWorkbook(skipPromptToSave: false))
            {
                return;
            }
            if (!workbookController.LoadWorkbook(fileName, OpenWorkbookComplete))
            {
                return;
            }

            IsBusy = true;

            signalBus.SendStatusMessage("Importing workbook " + fileName + "...", StatusMessageState.Busy);
        }
        /// <summary>
        /// Same as ImportA9Display, but the open dialog starts in the workbooks folder from the
        /// environment rather than the current workbook's folder.
        /// </summary>
        private void ImportDisplay()
        {
            var fileName = dialogProvider.ShowOpenFileDialog
                            (Resources.ImportDisplayDialogFilter, atlasEnvironmentInfoProvider.WorkbooksFolderPath);
            Display newModel = workbookService.ImportDisplay(fileName);
            if (newModel == null)
            {
                return;
            }

            PublishAddDisplaySignal(newModel);
        }

        /// <summary>
        /// The imported page is cloned before use, so its layouts are duplicated the same way as
        /// for a duplicated page. A failed import reports an error status; otherwise the clone goes
        /// through CreatePage.
        /// </summary>
        private void ImportPage()
        {
            var filename = dialogProvider.ShowOpenFileDialog(Resources.PageDialogFilter, workbookService.GetWorkbookFolderPath());
            if (string.IsNullOrEmpty(filename))
            {
                return;
            }
            Page importedPage = workbookService.ImportPage(filename);
            var page = importedPage == null ? null : ClonePage(importedPage);
            if (page == null)
            {
                signalBus.SendStatusMessage("Failed to import page", StatusMessageState.Error);
                return;
            }

            CreatePage(() => page);

            signalBus.SendStatusMessage("Page " + page.Title + " Successfully Imported", StatusMessageState.Good);
        }

        /// <summary>
        /// A stored theme name is applied when the setting can be read, and a failure there is only
        /// logged by SetTheme. The tab strip side and overflow behaviour then come from the
        /// appearance configuration.
        /// </summary>
        private void InitialiseSettings()
        {
            if (configurationService.TryGetStringValue(Resources.SettingsCategoryApplication,
                                                       Resources.SettingsSubCategoryGeneral,
                                                       Resources.SettingCurrentTheme,
                                                       out string themeName))
            {
                SetTheme(themeName);
            }

            TabStripSide = appearenceConfigurationService.GetTabStripSideSetting();
            TabOverflowBehavior = appearenceConfigurationService.GetTabOverflowSetting();
        }
                            
        /// <summary>
        /// Default items must be registered before RetrieveAll, or they would be missing from
        /// Toolbars. Each container's band settings are then loaded.
        /// </summary>
        private void InitializeToolbars()
        {
            RegisterDefaultToolbarItems();

            Toolbars = toolbarRegistry.RetrieveAll();

            foreach (IToolbarContainerViewModel container in Toolbars)
            {
                LoadToolbarSettings(container);
            }
        }

        /// <summary>
        /// Order matters: Model must be set before the mappings are loaded from it, and Initialise
        /// then processes the model. UpdateBackendDistanceMapSetting reads
        /// workbookService.CurrentWorkbook, not Model.
        /// </summary>
        private void InitializeWorkbook(Workbook workbook)
        {
            Model = workbook;
            LoadXAxisMappingsFromModel();
            Initialise();
        }

        /// <summary>
        /// Clears the manager and re-adds every group from Model, sending a status message for
        /// each. Primary groups also get SetTitle as a callback. ToList takes a snapshot before the
        /// groups are handed to the manager.
        /// </summary>
        private void LoadPageGroups()
        {
            pageGroupManager.Clear();
            foreach (PageGroup pageGroup in Model.PageGroups.ToList())
            {
                signalBus.SendStatusMessage($"{Resources.StatusLoadingPageGroup} {pageGroup.Title}");
                if (pageGroup.IsPrimary)
                {
                    pageGroupManager.AddPrimary(pageGroup, SetTitle);
                }
                else
                {
                    pageGroupManager.AddViewModel(pageGroup);
                }
            }
        }

        /// <summary>
        /// Page selection is disabled while pages load. Pages are built in ascending Index order
        /// and renumbered 0, 1, 2 and so on, so stored indexes 2, 5 and 9 become 0, 1 and 2. They
        /// are added to Pages in one AddRange, then the visible ones are activated before selection
        /// is turned back on.
        /// </summary>
        private void LoadPages()
        {
            List<IPageViewModel> pagesToActivateAfterLoadingModel = new List<IPageViewModel>();
            List<IPageViewModel> pageViewModels = new List<IPageViewModel>();

            logger.Debug("[PagePerf] Loading Pages ...");
            pageService.DisablePageSelection = true;
            // Populate pages with page window view models.
            foreach (Page pageModel in Model.Pages.OrderBy(p => p.Index))
            {
                //Display status text on board...
                signalBus.SendStatusMessage("Loading Page " + pageModel.Title);

                IPageViewModel pageViewModel = CreatePageViewModel(pageModel);

                if (pageViewModel?.Page != null)
                {
                    pageViewModel.Page.Index = pageViewModels.Count;
                }

                if (pageModel.IsVisible)
                {
                    pagesToActivateAfterLoadingModel.Add(pageViewModel);
                }
                pageViewModels.Add(pageViewModel);
            }

            // Add the view models to the page collections.
            Pages.AddRange(pageViewModels);

            // Activate pages we want loaded.
            foreach (IPageViewModel page in pagesToActivateAfterLoadingModel)
            {
                ActivatePage(page);
            }
            pageService.DisablePageSelection = false;
            
            logger.Debug("[PagePerf] Loading Pages complete.");
        }

        private void LoadToolbarSettings(IToolbarContainerViewModel toolbarContainerViewModel)
        {
            // When no stored settings exist for this toolbar, band 0 and band index 0 are written
            // to configuration and also used locally, and a warning is logged.
            if (!configurationService.TryGetInstanceSettings(Resources.SettingsCategoryApplication, Resources.SettingsSubCategoryLayout, 
                    Resources.SettingsInstanceNameToolbars, toolbarContainerViewModel.Name, 
                    out IDictionary<string, string> settingsForToolbar))
            {
                // Create the settings so any toolbars added here will be moved to the correct place.
                // Also create default settings where required.
                settingsForToolbar = new Dictionary<string, string>();
                WriteToolbarSetting(Resources.SettingBand, toolbarContainerViewModel.Name, "0");
                settingsForToolbar.Add(Resources.SettingBand, "0");
                WriteToolbarSetting(Resources.SettingBandIndex, toolbarContainerViewModel.Name, "0");
                settingsForToolbar.Add(Resources.SettingBandIndex, "0");

                logger.Warning("Failed to read Application toolbar settings for {0}, Default settings created.",
                               toolbarContainerViewModel.Name);
            }

            // Values that fail to parse leave the container's Band and BandIndex as they were.
            if (int.TryParse(settingsForToolbar[Resources.SettingBand], out int band))
            {
                toolbarContainerViewModel.Band = band;
            }

            if (int.TryParse(settingsForToolbar[Resources.SettingBandIndex], out int bandIndex))
            {
                toolbarContainerViewModel.BandIndex = bandIndex;
            }
        }

        /// <summary>
        /// Duplicate properties windows are removed first. Every remaining tool window model then
        /// gets a view model through AddToolWindow, with isLoadedFromModel true, so its plug-in is
        /// shown again and no layout is written back.
        /// </summary>
        private void LoadToolWindows()
        {
            CleanUpToolWindows();

            bool displayPropertiesViewFound = false;
            bool parameterPropertiesViewFound = false;

            foreach (ToolWindow toolWindowModel in Model.ToolWindows)
            {
                if (!displayPropertiesViewFound &&
                    toolWindowModel.Identity == DisplayPropertiesViewName)
                {
                    displayPropertiesViewFound = true;
                }

                if (!parameterPropertiesViewFound &&
                    toolWindowModel.Identity == ParameterPropertiesViewName)
                {
                    parameterPropertiesViewFound = true;
                }

                signalBus.SendStatusMessage("Loading Tool Window " + toolWindowModel.Title);

                AddToolWindow(toolWindowModel, true);
            }
        }

        /// <summary>
        /// A workbook without mappings gets a fresh distance-mode mapping. Its parameter identifier
        /// is then passed to UpdateBackendDistanceMapSetting. The generated list goes only to the
        /// mappings controller; Model.XAxisMappings is not assigned here.
        /// </summary>
        private void LoadXAxisMappingsFromModel()
        {
            List<XAxisMapping> loadedMappings = Model.XAxisMappings;
            string parameterIdentifier = null;

            if (loadedMappings == null || !loadedMappings.Any())
            {
                //If we are loading a reset workbook then we need to shove in the distance map setting.
                XAxisMapping newDistanceModeMapping = CreateXAxisDistanceModeMapping();
                loadedMappings = new List<XAxisMapping>{ newDistanceModeMapping };
                // The ParameterIdentifier value set on the new mapping is passed here.
                parameterIdentifier = newDistanceModeMapping.GetValue<string>("ParameterIdentifier");
            }

            // When the workbook already has mappings, parameterIdentifier stays null, and
            // UpdateBackendDistanceMapSetting looks the identifier up itself.
            xAxisMappingsController.LoadMappingsFromModel(loadedMappings);

            UpdateBackendDistanceMapSetting(parameterIdentifier);
        }

        /// <summary>
        /// false here means the next gear shift; MoveToPreviousGearShift passes true.
        /// </summary>
        private void MoveToNextGearShift(object sender, KeyInputInfo keyInputInfo)
        {
            signalBus.Send(new MoveGearShiftSignal(false));
        }

        private void MoveToPreviousGearShift(object sender, KeyInputInfo keyInputInfo)
        {
            signalBus.Send(new MoveGearShiftSignal(true));
        }

        /// <summary>
        /// isGoingLeftwards true steps to the previous event tracking mask; the next-mask handler
        /// passes false.
        /// </summary>
        private void MoveToPreviousEventTrackingMask(object sender, KeyInputInfo keyInputInfo)
        {
            signalBus.Send(new MoveEventTrackingMaskSignal(isGoingLeftwards: true));
        }

        private void MoveToNextEventTrackingMask(object sender, KeyInputInfo keyInputInfo)
        {
            signalBus.Send(new MoveEventTrackingMaskSignal(isGoingLeftwards: false));
        }

        /// <summary>
        /// A set that has just received its first session and is not yet attached is attached, but
        /// only if the workbook associates its set number. If the timeline refresh reports true,
        /// the loaded session is also placed on the timeline.
        /// </summary>
        private void OnCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs eventArgs)
        {
            var setController = eventArgs.CompositeSessionContainerController;
            if (setController != null)
            {
                // New sets get marked as associated, if one is already associated don't mark this one
                if (setController.CompositeSessions.Count == 1 && !setController.IsAssociatedToDisplays)
                {
                    if (workbookService.IsCompositeSessionContainerAssociated(setController.SetNumber))
                    {
                        setController.IsAssociatedToDisplays = true;
                        if (workbookService.RefreshCompositeSessionContainerIsOnTimeline(setController, true))
                        {
                            sessionService.SetLoadedSessionIsOnTimeLine(setController);
                        }                                                                    
                    }
                }
            }
        }

        /// <summary>
        /// Any menu change rebuilds MenuItems from the menu manager.
        /// </summary>
        private void OnMenuUpdated(object sender, EventArgs eventArgs)
        {
            RefreshMenu();
        }

        /// <summary>
        /// Takes whatever timeline view the timeline manager now reports as current.
        /// </summary>
        private void OnTimelineViewChanged(object sender, TimelineViewChangedEventArgs e)
        {
            MasterTimelineView = e.NewTimelineView;
        }

        /// <summary>
        /// With no file name, the user picks one; a cancelled dialog ends here. The current
        /// workbook is closed first, and a cancelled close keeps it.
        /// </summary>
        private void OpenWorkbook(string filename, Action<Workbook> callbackAction = null, bool skipPromptToSave = false)
        {
            if (string.IsNullOrEmpty(filename))
            {
                string filter = string.Format(Resources.LoadWorkbookFilter);

                filename = dialogProvider.ShowOpenFileDialog(filter,
                                                             workbookService.GetWorkbookFolderPath());
                if (string.IsNullOrEmpty(filename))
                {
                    return;
                }
            }

            if (!CloseWorkbook(skipPromptToSave: skipPromptToSave))
            {
                return;
            }

            // The two delegates are combined, so OpenWorkbookComplete runs first, then the
            // caller's callback. With a null callback, the combination is just
            // OpenWorkbookComplete.
            if (!workbookController.LoadWorkbook(filename, OpenWorkbookComplete + callbackAction))
            {
                return;
            }

            // The busy state lasts until OpenWorkbookComplete runs, and it is set only if the
            // controller accepted the load.
            IsBusy = true;

            signalBus.SendStatusMessage("Loading workbook " + filename + "...", StatusMessageState.Busy);
        }

        /// <summary>
        /// IsBusy is always cleared. The ready status is sent only when a workbook was actually
        /// loaded.
        /// </summary>
        private void OpenWorkbookComplete(Workbook workbook)
        {
            IsBusy = false;

            if (workbook != null)
            {
                signalBus.SendStatusMessageReady();
            }
        }

        /// <summary>
        /// The order matters. The layout is applied before any view models exist; tool windows,
        /// page groups and pages are then built; the primary group is created only if loading
        /// supplied none. Parameters on visible pages are gathered before the background session
        /// processing is scheduled. The metric stopped depends on whether the workbook has a file
        /// path.
        /// </summary>
        private void ProcessModel()
        {
            signalBus.Send(new WorkbookModelProcessing());

            ApplyLayout();

            LoadToolWindows();
            LoadPageGroups();
            LoadPages();
            CreatePrimaryPageGroup();

            IList<string> visibleParameters = workbookService.GetAllParametersOnVisiblePages();

            // Create sessions etc in background.
            sessionService.ScheduleBackgroundWorkbookProcessing(Model, visibleParameters);

            if (string.IsNullOrEmpty(Model.FilePath))
            {
                atlasMetrics.GetMetricTimer(MetricDefinitions.CreateWorkbook, "NewWorkBook")
                    .Stop();
            }
            else
            {
                atlasMetrics.GetMetricTimer(MetricDefinitions.LoadWorkbook, Model.FilePath)
                    .Stop();
            }
        }

        /// <summary>
        /// The display is parented to the active page, or to the first page when no page is active.
        /// With no pages at all, First throws InvalidOperationException.
        /// </summary>
        private void PublishAddDisplaySignal(Display display)
        {
            IScopeIdentity activePageScopeIdentity = activeDisplayManager.GetActivePageScopeIdentity();

            if (activePageScopeIdentity == null)
            {
                activePageScopeIdentity = Pages.First().ScopeIdentity;
            }

            display.ParentIdentity = activePageScopeIdentity.Identity;
            signalBus.Send(new AddImportedDisplay(new AddImportedDisplayArgs(display)));
        }

        /// <summary>
        /// Refreshes calculated parameters only in the current display; bound to the Tools menu.
        /// </summary>
        private void RefreshCalculatedParametersInCurrentDisplay()
        {
            signalBus.Send(new RefreshCalculatedParametersOnDisplay(RefreshCalculatedParametersMode.CurrentDisplay));
        }

        /// <summary>
        /// Refreshes calculated parameters on the visible pages; bound to the Tools menu.
        /// </summary>
        private void RefreshCalculatedParametersOnVisiblePages()
        {
            signalBus.Send(new RefreshCalculatedParametersOnPage());
        }

        /// <summary>
        /// A full rebuild: clear, then add everything the menu manager currently holds.
        /// </summary>
        private void RefreshMenu()
        {
            MenuItems.Clear();
            MenuItems.AddRange(menuManager.MenuItems);
        }

        /// <summary>
        /// Runs on the background dispatcher. The base title is rebuilt into the field, then the
        /// selected page's title and the active display's name are each appended in brackets when
        /// present. For example, "App - [Main] - Owner [Page 1] [Speed]".
        /// </summary>
        private void RefreshTitle()
        {
            Scheduler.Schedule(schedulerProvider.BackgroundDispatcher, () =>
                                                                       {
                                                                           string activeDisplayName = activeDisplayManager.GetActiveDisplayTitle();
                                                                           IPageViewModel activePageResponse = Pages.Any() ? Pages.FirstOrDefault(a => a.IsSelected) : null;
                                                                           title = string.IsNullOrEmpty(Model?.Filename) ?
                                                                                       $"{Resources.ApplicationTitle} - [{PrimaryPageGroupName}] - {licenceService.LicenceOwnerName}" :
                                                                                       $"{Resources.ApplicationTitle} - [{PrimaryPageGroupName}] - {licenceService.LicenceOwnerName} - {Model.Filename}";
                                                                           Title += activePageResponse != null ? " [" + activePageResponse.Title + "]" : string.Empty;
                                                                           Title += !string.IsNullOrEmpty(activeDisplayName) ? " [" + activeDisplayName + "]" : string.Empty;
                                                                       });
        }

        /// <summary>
        /// Binds each input command id to its handler on this window's key service. The four move
        /// commands pass an extra true argument that the others leave out.
        /// </summary>
        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.NewPage, HandleNewPageRequested);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SetAssociationToNoneForActivePageGroup, HandleSetAssociationToNoneForActivePageGroup);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ToggleSessionToNoneForActivePageGroup, HandleToggleSessionToNoneForActivePageGroup);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SetAssociationForActivePageGroup, HandleSetAssociationForActivePageGroup);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ToggleSessionForActivePageGroup, HandleToggleSessionForActivePageGroup);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.MoveToNextGearShift, MoveToNextGearShift, true);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.MoveToPreviousGearShift, MoveToPreviousGearShift, true);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.MoveToNextEventTrackingMask, MoveToNextEventTrackingMask, true);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.MoveToPreviousEventTrackingMask, MoveToPreviousEventTrackingMask, true);

            keyHandlingService.RegisterKeyInputHandler(InputCommandId.BuildAllFunctions, HandleBuildAllFunctions);
        }

        /// <summary>
        /// Registers an integer default under the application's layout subcategory.
        /// </summary>
        private void RegisterDefaultLayoutSetting(string setting, int value) => configurationService.RegisterDefaultValue(Resources.SettingsCategoryApplication,
                                                                                                                         Resources.SettingsSubCategoryLayout,
                                                                                                                         setting,
                                                                                                                         value);

        /// <summary>
        /// Builds the default File, Help and Tools menus. The integers are the order values passed
        /// to the registry, and the trailing strings are the menu path. Entries with a null command
        /// carry no action of their own.
        /// </summary>
        private void RegisterDefaultMenuItems()
        {
            #region File Menu

            #region New
            // New Workbook sends CreateNewWorkbook with the current workbook, and it is enabled
            // only while CanChangeWorkbook returns true.
            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(() => signalBus.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(workbookService.CurrentWorkbook)))
                                                     , CanChangeWorkbook),
                                   2,
                                   Resources.MenuFile,
                                   Resources.MenuFileNew,
                                   Resources.MenuFileNewWorkbook);

            menuRegistry.Register(InstanceIdentifier,
                                   null,
                                   3,
                                   Resources.MenuFile,
                                   Resources.MenuFileNew,
                                   Resources.MenuFileNewDisplay);

            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(CreatePage),
                                   null,
                                   Resources.NewPageGesture,
                                   true,
                                   false,
                                   4,
                                   Resources.MenuFile,
                                   Resources.MenuFileNew,
                                   Resources.MenuFileNewPage);

            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(CreatePageGroup),
                                   5,
                                   Resources.MenuFile,
                                   Resources.MenuFileNew,
                                   Resources.MenuFileNewPageGroup);
            #endregion

            #region Import
            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(ImportPage),
                                   6,
                                   Resources.MenuFile,
                                   Resources.MenuFileImport,
                                   Resources.MenuFileImportPage);


            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(ImportDisplay),
                                   6,
                                   Resources.MenuFile,
                                   Resources.MenuFileImport,
                                   Resources.MenuFileImportDisplay);

            menuRegistry.Register(InstanceIdentifier,
                                   null,
                                   7,
                                   Resources.MenuFile,
                                   Resources.MenuFileImport,
                                   Resources.MenuFileImportA9);
            // The A9 import entries sit one level deeper, under the Import A9 entry registered
            // just above with no command.
            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(ImportA9Workbook),
                                   8,
                                   Resources.MenuFile,
                                   Resources.MenuFileImport,
                                   Resources.MenuFileImportA9,
                                   Resources.MenuFileImportA9Workbook);

            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(ImportA9Page),
                                   8,
                                   Resources.MenuFile,
                                   Resources.MenuFileImport,
                                   Resources.MenuFileImportA9,
                                   Resources.MenuFileImportA9Page);

            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(ImportA9Display),
                                   8,
                                   Resources.MenuFile,
                                   Resources.MenuFileImport,
                                   Resources.MenuFileImportA9,
                                   Resources.MenuFileImportA9Display);
            #endregion

            #endregion

            #region Help Menu
            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(HelpProvider.ShowHelpTableOfContents),
                                   Resources.MenuHelpViewHelpShortcut,
                                   true,
                                   false,
                                   1,
                                   Resources.MenuHelp,
                                   Resources.MenuHelpViewHelp);

            menuRegistry.Register(InstanceIdentifier,
                                   null,
                                   2,
                                   Resources.MenuHelp,
                                   Resources.MenuSeparator);

            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(() => signalBus.Send(new ShowAboutWindow())),
                                   3,
                                   Resources.MenuHelp,
                                   Resources.AboutWindow);


            #endregion

            #region Tools Menu

            // The refresh group takes order values 312 to 315, and the Options entry after it
            // takes 316.
            int refreshOrder = 312;

            menuRegistry.Register(InstanceIdentifier,
                null,
                refreshOrder++,
                Resources.MenuTools,
                Resources.RefreshCalculatedParametersTitle);

            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(RefreshCalculatedParametersInCurrentDisplay),
                                   refreshOrder++,
                                   Resources.MenuTools,
                                   Resources.RefreshCalculatedParametersTitle,
                                   Resources.InCurrentDisplayTitle);

            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(RefreshCalculatedParametersOnVisiblePages),
                                   refreshOrder++,
                                   Resources.MenuTools,
                                   Resources.RefreshCalculatedParametersTitle,
                                   Resources.OnVisiblePagesTitle);

            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(RefreshCalculatedParametersForEntireWorkbook),
                                   refreshOrder,
                                   Resources.MenuTools,
                                   Resources.RefreshCalculatedParametersTitle,
                                   Resources.ForEntireWorkbookTitle);

            // The plug-ins' configuration pages, in one options window.
            viewRegistry.RegisterView(OptionsWindowName, typeof(Views.OptionsWindow), typeof(OptionsWindowViewModel));
            menuRegistry.Register(InstanceIdentifier,
                                   new DelegateCommand(ShowOptionsWindow),
                                   refreshOrder + 1,
                                   Resources.MenuTools,
                                   OptionsMenuItemName);

            #endregion
        }

        /// <summary>
        /// The default window is 1024 by 768 at the top-left corner, maximised, and uses the
        /// MetroDark theme.
        /// </summary>
        private void RegisterDefaultSettings()
        {
            RegisterDefaultLayoutSetting(Resources.SettingHeight, 768);
            RegisterDefaultLayoutSetting(Resources.SettingWidth, 1024);
            RegisterDefaultLayoutSetting(Resources.SettingTop, 0);
            RegisterDefaultLayoutSetting(Resources.SettingLeft, 0);
            RegisterDefaultLayoutSetting(Resources.SettingWindowState, (int)WindowState.Maximized);

            configurationService.RegisterDefaultValue(Resources.SettingsCategoryApplication, Resources.SettingsSubCategoryGeneral, Resources.SettingCurrentTheme, ThemeName.MetroDark.ToString());
        }


        /// <summary>
        /// Registers the Workbook, CalculatedParameters and ResetParameterModels toolbar buttons.
        /// Most use a fresh Guid, but Open Workbook uses InstanceIdentifier. New and Open are
        /// enabled only while CanChangeWorkbook returns true.
        /// </summary>
        private void RegisterDefaultToolbarItems()
        {
             toolbarRegistry.Register(Guid.NewGuid(), 
                                              new DelegateCommand(() => signalBus.Send(new CreateNewWorkbook(new CreateNewWorkbookDetails(workbookService.CurrentWorkbook)))
                                                                , CanChangeWorkbook),
                                              new Uri("pack://application:,,,/ZenteRix.Host;component/Resources/Images/MetroDark/NewWorkbook16x16.png"),
                                              WorkbookToolbarName,
                                              string.Empty,
                                              Resources.NewWorkbookToolTip);

            toolbarRegistry.Register(InstanceIdentifier,
                                              new DelegateCommand(() => OpenWorkbook(null)
                                              , CanChangeWorkbook),
                                              new Uri("pack://application:,,,/ZenteRix.Host;component/Resources/Images/MetroDark/OpenWorkbook16x16.png"),
                                              WorkbookToolbarName,
                                              string.Empty,
                                              Resources.OpenWorkbookToolTip);

            toolbarRegistry.Register(Guid.NewGuid(),
                                              new DelegateCommand(() => HandleWantToSaveWorkbook()),
                                              new Uri("pack://application:,,,/ZenteRix.Host;component/Resources/Images/MetroDark/SaveWithOffset16x16.png"),
                                              WorkbookToolbarName,
                                              string.Empty,
                                              Resources.SaveWorkbookToolTip);

            toolbarRegistry.Register(Guid.NewGuid(),
                                              new DelegateCommand(SaveWorkbookAs),
                                              new Uri("pack://application:,,,/ZenteRix.Host;component/Resources/Images/MetroDark/SaveAsAction16x16.png"),
                                              WorkbookToolbarName,
                                              string.Empty,
                                              Resources.SaveAsWorkbookToolTip);

            toolbarRegistry.Register(Guid.NewGuid(),
                                              new DelegateCommand(CreatePage),
                                              new Uri("pack://application:,,,/ZenteRix.Host;component/Resources/Images/MetroDark/NewPage16x16.png"),
                                              WorkbookToolbarName,
                                              string.Empty,
                                              Resources.AddNewPageToolTip);
            #region CalculatedParameters
            toolbarRegistry.Register(Guid.NewGuid(),
                                              new DelegateCommand(RefreshCalculatedParametersForEntireWorkbook),
                                              new Uri("pack://application:,,,/ZenteRix.Host;component/Resources/Images/MetroDark/Refresh16x16.png"),
                                              CalculatedParametersToolbarName,
                                              string.Empty,
                                              Resources.RefreshCalculatedParametersForEntireWorkbookToolTip);
            #endregion

            #region ResetParameterModels
            toolbarRegistry.Register(Guid.NewGuid(),
                                      new DelegateCommand(ExecuteResetParameterModels),
                                      new Uri("pack://application:,,,/ZenteRix.Host;component/Resources/Images/MetroDark/ResetParameters16x16.png"),
                                      ResetParameterModelsToolbarName,
                                      string.Empty,
                                      Resources.ResetParameterModelsToolTip);

            // Registered here so that ExecuteResetParameterModels can create the window by name.
            viewRegistry.RegisterView(Resources.ResetParameterModelWindowName,
                                           typeof(IResetParameterModelWindow),
                                           typeof(IResetParameterModelViewModel));
            #endregion
        }

        /// <summary>
        /// Removes the page whose scope identity equals the given one. The sets tied to it are
        /// gathered first, because they cannot be read after disposal. The page's model is then
        /// removed, the layout written back, and any gathered set no longer associated anywhere is
        /// detached from displays and the timeline.
        /// </summary>
        private void RemovePage(IScopeIdentity pageScopeIdentity)
        {
            // The match depends on how the scope identity implements Equals.
            IPageViewModel page = Pages.FirstOrDefault(a => a.ScopeIdentity.Equals(pageScopeIdentity));

            if (page == null)
            {
                return;
            }

            IEnumerable<ICompositeSessionContainerController> setsAssociatedToPage;

            // Check if we are associated to a set and use its display set if so
            if (page.Page.CompositeSessionContainerSetNumber != -1)
            {
                setsAssociatedToPage = GetSetsAssociatedToDisplaysInPage(page);
            }
            else
            {
                // If not associated to a set then look through the displays to get their association
                setsAssociatedToPage = page.Displays.Where(d => d.CompositeSessionContainerController != null)
                                           .Select(d => d.CompositeSessionContainerController).Distinct().ToList();
            }

            // Remove the page
            Pages.Remove(page);
            // The view model is removed and disposed before the model lookup, so an unknown model
            // still leaves the page gone from the view.
            page.Dispose();

            Page pageModel = pageService.GetPage(pageScopeIdentity.Identity, pageScopeIdentity.ParentIdentity);
            if (pageModel == null)
            {
                logger.Error("Unable to remove Page {0}", pageScopeIdentity.Identity);
                return;
            }

            pageService.RemovePage(pageModel);
            SerialiseLayout(Model);

            // Check if any sets are no longer associated
            foreach (var set in setsAssociatedToPage)
            {
                if (!workbookService.IsCompositeSessionContainerAssociated(set.SetNumber))
                {
                    set.IsAssociatedToDisplays = false;
                    workbookService.RefreshCompositeSessionContainerIsOnTimeline(set, false);
                }
            }
        }

        /// <summary>
        /// Only the first tool window view model with a matching identity is removed.
        /// </summary>
        private void RemoveToolWindowFromViewModel(ToolWindowClosed payload)
        {
            for (var i = 0; i < ToolWindows.Count; i++)
            {
                if (ToolWindows[i].ScopeIdentity.Identity == payload.Data)
                {
                    ToolWindows.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Only the first tool window model with a matching identity is removed. The layout is
        /// written back even when nothing matched.
        /// </summary>
        private void RemoveToolWindowFromWorkbook(ToolWindowClosed payload)
        {
            for (var i = 0; i < Model.ToolWindows.Count; i++)
            {
                if (Model.ToolWindows[i].Identity == payload.Data)
                {
                    Model.ToolWindows.RemoveAt(i);
                    break;
                }
            }

            SerialiseLayout(Model);
        }

        /// <summary>
        /// Searches every plug-in group for a tool plug-in whose Identifier equals the window's
        /// plug-in identifier and shows it. A missing plug-in only produces a trace log.
        /// </summary>
        private void RestorePluginToolWindow(ToolWindow toolWindow)
        {
            IAtlasToolPlugin atlasToolPlugin = atlasPluginManager.GetAllPluginGroups()
                                                                 .SelectMany(g => g.AtlasPlugins)
                                                                 .OfType<IAtlasToolPlugin>()
                                                                 .FirstOrDefault(p => p.Identifier.Equals(toolWindow.PluginIdentifier));
            if (atlasToolPlugin == null)
            {
                logger.Trace("RestorePluginToolWindow failed to find plugin: {0} {1}", toolWindow.Identity,
                             toolWindow.PluginIdentifier);
                return;
            }

            atlasToolPlugin.Show();
        }

        /// <summary>
        /// Refreshes page groups and page order and writes the layout into the current workbook,
        /// then asks for an in-place save at the workbook's existing path through the SaveWorkbook
        /// signal.
        /// </summary>
        private void SaveWorkbook()
        {
            pageGroupManager.Refresh();
            EnsurePageOrder();
            SerialiseLayout(workbookService.CurrentWorkbook);
            signalBus.Send(new SaveWorkbook(new SaveWorkbookPayload(workbookService.CurrentWorkbook, false, workbookService.CurrentWorkbook.FilePath)));
        }

        /// <summary>
        /// Only refreshes the page order and sends SaveWorkbookAs. HandleSaveWorkbookAs then asks
        /// for the file name and writes the layout.
        /// </summary>
        private void SaveWorkbookAs()
        {
            EnsurePageOrder();
            signalBus.Send(new SaveWorkbookAs());
        }

        /// <summary>
        /// Copies the dock layout of the workbook window, each page and each page's top-level
        /// displays into the model. Empty layouts from the provider never overwrite a stored one,
        /// and child displays inside displays are not visited.
        /// </summary>
        private void SerialiseLayout(Workbook workbook)
        {
            string workbookSerializedLayout = serialisedLayoutProvider.GetSerialisedLayoutForWindow(workbook.Identity);

            if (!string.IsNullOrEmpty(workbookSerializedLayout))
            {
                workbook.SerializedLayout = workbookSerializedLayout;
            }

            foreach (Page page in workbook.Pages)
            {
                string pageSerializedLayout = serialisedLayoutProvider.GetSerialisedLayoutForWindow(page.Identity);

                if (!string.IsNullOrEmpty(pageSerializedLayout))
                {
                    page.SerializedLayout = pageSerializedLayout;
                }

                foreach (Display display in page.Displays)
                {
                    string displaySerializedLayout = serialisedLayoutProvider.GetSerialisedLayoutForWindow(display.Identity);

                    if (!string.IsNullOrEmpty(displaySerializedLayout))
                    {
                        display.SerializedLayout = displaySerializedLayout;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the "Name" value of the first mapping, which CreateNewWorkbook has just set to the
        /// distance-mode mapping.
        /// </summary>
        private static void SetDefaultXAxisMappingName(Workbook workbook)
        {
            workbook.GlobalXAxisMappingName = workbook.XAxisMappings.First().GetValue<string>("Name");
        }

        /// <summary>
        /// Returns false and logs when the application throws while applying the theme, so callers
        /// such as HandleThemeChangeRequest skip saving it.
        /// </summary>
        private bool SetTheme(string themeName)
        {
            try
            {
                App.SetTheme(themeName);
            }
            catch (Exception)
            {
                logger.Error("Failed to set application theme to {0}", themeName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the base title from the file name, primary page group and licence owner. The
        /// title is written into Model when present, then RefreshTitle appends the page and display
        /// parts on the background dispatcher.
        /// </summary>
        private void SetTitle()
        {
            title = string.IsNullOrEmpty(Model?.Filename) ?
                        $"{Resources.ApplicationTitle} - [{PrimaryPageGroupName}] - {licenceService.LicenceOwnerName}" :
                        $"{Resources.ApplicationTitle} - [{PrimaryPageGroupName}] - {licenceService.LicenceOwnerName} - {Model.Filename}";
            if (Model != null)
            {
                Model.Title = title;
            }
            RefreshTitle();
        }

        /// <summary>
        /// The title is set before the content.
        /// </summary>
        private static void SetToolWindowContent(IToolWindowViewModel viewModel, IView content, string toolWindowTitle)
        {
            viewModel.Title = toolWindowTitle;
            viewModel.Content = content;
        }

        /// <summary>
        /// Unknown identities are ignored.
        /// </summary>
        private void SetToolWindowTitle(SetToolWindowTitleDetails details)
        {
            IToolWindowViewModel viewModel = GetToolWindow(details.Identity);

            if (viewModel != null)
            {
                viewModel.Title = details.Title;
            }
        }

        /// <summary>
        /// Content and title are always replaced. The window is opened and selected only when the
        /// new content is an auto-hide properties popout.
        /// </summary>
        private static void ShowExistingToolWindow(IToolWindowViewModel viewModel, IView view, string title)
        {
            SetToolWindowContent(viewModel, view, title);

            if (viewModel.Content is IPropertiesContainerAutoHidePopout)
            {
                ShowToolWindow(viewModel);
            }
        }

        /// <summary>
        /// Opens a closed window and selects it in either case.
        /// </summary>
        private static void ShowToolWindow(IToolWindowViewModel viewModel)
        {
            if (!viewModel.IsOpen)
            {
                viewModel.IsOpen = true;
            }

            viewModel.IsSelected = true;
        }

        /// <summary>
        /// An existing window for the view type is updated. Otherwise a new one is created, but
        /// only when a view is supplied; with no view and no window, nothing happens.
        /// </summary>
        private void ShowToolWindow(ToolWindowDetails windowDetails)
        {
            IToolWindowViewModel viewModel = GetToolWindow(windowDetails.ViewTypeName);

            if (viewModel != null)
            {
                ShowExistingToolWindow(viewModel, windowDetails.View, windowDetails.DefaultTitle);
            }
            else if (windowDetails.View != null)
            {
                CreateNewToolWindow(windowDetails);
            }
        }

        /// <summary>
        /// Sends SystemShutdown, runs the registered shutdown processes and saves configuration
        /// inside the shutdown metric timer, then sends PluginsShutdownCompleted. Exceptions there
        /// are logged, and the method goes on. shutdownHandled is then set so that the window can
        /// close.
        /// </summary>
        private void Shutdown(SystemShutdownData data = null)
        {
            try
            {
                signalBus.Send(new SystemShutdown());

                using (atlasMetrics.GetMetricTimer(MetricDefinitions.ApplicationShutdown, hostModelController))
                {
                    shutdownProcessRegistry.Shutdown();

                    configurationService.SaveChanges();
                }

                signalBus.Send(new PluginsShutdownCompleted());
            }
            catch (Exception ex)
            {
                logger.Error($"Shutdown: failed during cleanup", ex);
            }

            shutdownHandled = true;
            // Without shutdown data, the crash dump path and exception text are empty strings.
            string crashDumpFile = data != null ? data.CrashDumpPath : string.Empty;
            string unhandledExceptionString = data?.UnhandledException != null ? data.UnhandledException.ToString() : string.Empty;

            // The watchdog is told about the crash dump and exception text, both possibly empty.
            Watchdog.DisconnectFromWatchdogServer(App.WatchdogService, crashDumpFile, unhandledExceptionString);

            // When an unhandled exception came with the data, the method stops after the watchdog
            // call and never reaches applicationShutDownDoer.
            if (!string.IsNullOrWhiteSpace(unhandledExceptionString))
            {
                return;
            }

            applicationShutDownDoer.ShutDown(data);
        }

        /// <summary>
        /// The view model subscribes to these services' events and never unsubscribes within this
        /// class.
        /// </summary>
        private void SubscribeToEvents()
        {
            menuManager.MenuUpdated += OnMenuUpdated;
            timelineManager.TimelineViewChanged += OnTimelineViewChanged;
            sessionService.CompositeSessionLoaded += OnCompositeSessionLoaded;
            activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayChanged;
            activeDisplayManager.ActivePageChanged += HandleActivePageChanged;
            appearenceConfigurationService.TabOverflowChanged += HandleTabOverflowChanged;
            appearenceConfigurationService.TabStripSideChanged += HandleTabStripSideChanged;
        }

        /// <summary>
        /// Every handler here runs on the bus's default delivery, except
        /// ToggleGlobalSessionEnabled, which is delivered on the UI dispatcher scheduler.
        /// </summary>
        private void SubscribeToSignals()
        {
            signalBus.Subscribe<CreatePage>(HandleCreatePage);
            signalBus.Subscribe<CreateNewWorkbook>(HandleCreateNewWorkbook);
            signalBus.Subscribe<DuplicatePage>(HandleDuplicatePage);
            signalBus.Subscribe<ImportPage>(HandleImportPage);
            signalBus.Subscribe<ImportDisplay>(_ => ImportDisplay());
            signalBus.Subscribe<OpenWorkbook>(HandleOpenWorkbook);
            signalBus.Subscribe<PageRemoved>(HandleRemovePage);
            signalBus.Subscribe<RecentWorkbooksChanged>(HandleRecentWorkbooksChanged);
            signalBus.Subscribe<WantToSaveWorkbook>(HandleWantToSaveWorkbook);
            signalBus.Subscribe<SaveWorkbookAs>(HandleSaveWorkbookAs);
            signalBus.Subscribe<SetToolWindowTitle>(HandleSetToolWindowTitle);
            signalBus.Subscribe<ShowAboutWindow>(HandleShowAboutWindow);
            signalBus.Subscribe<ShowToolWindow>(HandleShowToolWindow);
            signalBus.Subscribe<SystemShutdownForced>(HandleSystemShutdownForced);
            signalBus.Subscribe<SystemShutdownRequested>(HandleSystemShutdownRequest);
            signalBus.Subscribe<UpdateToolWindowView>(HandleUpdateToolWindowViews);
            signalBus.Subscribe<ThemeChangeRequest>(HandleThemeChangeRequest);
            signalBus.Subscribe<ToggleFullScreen>(HandleShowFullScreen);
            signalBus.Subscribe<ToolWindowClosed>(HandleToolWindowClosed);
            signalBus.Subscribe<WorkbookSaved>(HandleWorkbookSaved);
            signalBus.Subscribe<WindowMoved>(HandleDisplayMoved);
            signalBus.Subscribe<WorkbookStateChanged>(HandleWorkbookStateChanged);
            signalBus.Subscribe<WorkbookLoaded>(HandleWorkbookLoaded);
            signalBus.Subscribe<LayoutChanged>(HandleLayoutChanged);
            signalBus.Subscribe<DisplayAdded>(HandleDisplayAdded);
            signalBus.Subscribe<DisplayRemoved>(HandleDisplayRemoved);
            signalBus.Subscribe<NavigateToDisplay>(HandleNavigateToDisplay);
            signalBus.Subscribe<WorkbookSessionsLoaded>(HandleWorkbookSessionsLoaded);
            signalBus.Subscribe<ToggleGlobalSessionEnabled>(HandleToggleGlobalSessionEnabled, schedulerProvider.Dispatcher);
            signalBus.Subscribe<SetActiveSetAssociation>(HandleSetActiveSetAssociation);
            signalBus.Subscribe<SessionReferenceCopy>(HandleSessionReferenceCopySignal);
            signalBus.Subscribe<ZenteRix.Api.Signals.SessionReferenceLoad>(HandleSessionReferenceLoadSignal);
            signalBus.Subscribe<ShowSessionBrowser>(HandleShowSessionBrowserSignal);
        }

        /// <summary>
        /// Returns true with the clipboard's text, or with an empty string when it holds no text.
        /// Any exception while reading is logged and reported, and the method then returns false
        /// with an empty string.
        /// </summary>
        private bool TryGetClipboardText(out string text)
        {
            try
            {
                text = Clipboard.ContainsText(TextDataFormat.Text) ? Clipboard.GetText(TextDataFormat.Text) : string.Empty;
                return true;
            }
            catch (Exception e)
            {
                logger.Error("Error accessing clipboard when trying to load a session reference", e);
                signalBus.SendErrorMessage(Resources.SessionReferenceLoadClipboardError);
                text = string.Empty;
                return false;
            }
        }
        /// <summary>
        ///     Updates the selected distance mapping to the supplied one or the one already set on the workbook.
        /// </summary>
        private void UpdateBackendDistanceMapSetting(string parameterIdentifier)
        {
            // With no identifier passed in, it looks in the current workbook's mappings for the
            // one tagged XAxisDistanceModeMappingUniqueId and takes its parameter identifier.
            // Missing mappings or no tagged mapping leave it null.
            parameterIdentifier ??= workbookService.CurrentWorkbook.XAxisMappings?.FirstOrDefault(a =>
            {
                var id = a.GetValue<Guid>("RegistrationUniqueId");
                return id == XAxisDistanceModeMappingUniqueId;
            })?.GetValue<string>("ParameterIdentifier");

            // The default parameter identifier is used whenever no identifier was found, so the
            // service always receives a value.
            distanceModeConfigurationService.UpdateDistanceModeMapping(parameterIdentifier ?? DefaultDistanceParameterIdentifier);
        }

        /// <summary>
        /// Writes one per-toolbar layout setting, keyed by the toolbar's name. The trailing true
        /// argument is passed to the configuration service unchanged.
        /// </summary>
        private void WriteToolbarSetting(string settingName, string toolBarName, string value) => configurationService.WriteInstanceValue(Resources.SettingsCategoryApplication,
                                                                                                                   Resources.SettingsSubCategoryLayout,
                                                                                                                   Resources.SettingsInstanceNameToolbars,
                                                                                                                   toolBarName,
                                                                                                                   settingName,
                                                                                                                   value, true);
        #endregion
    }
}
