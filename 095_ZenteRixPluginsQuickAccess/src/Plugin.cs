/*
 * Shows a keyboard-driven search popup for parameters, new-page and new-display actions, and web
 * favourites. Registers key commands and a toolbar command, and keeps a per-container cache of
 * searchable parameter sets that session and container events refresh. ShowQuickAccess builds a
 * fresh WinForms popup positioned over the main WPF window and hands it the cache, the favourites
 * and the action list. Events from the form come back here to add a parameter to the active
 * display, open the parameter browser, or send page and display signals. A parameter missing from
 * the active session can be queued and is retried on each parameter change for up to 20 seconds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Plugins;
using ZenteRix.Api.Presentation.Toolbar;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Search;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.Controls.Helpers;
using ZenteRix.Plugins.QuickAccess.Control;
using ZenteRix.Plugins.QuickAccess.Input;
using ZenteRix.Plugins.QuickAccess.Interfaces;
using ZenteRix.Plugins.QuickAccess.Models;
using ZenteRix.Plugins.QuickAccess.Properties;
using ZenteRix.Plugins.WebBrowser.Common;
using ZenteRix.Plugins.Controls;
using System.Reactive.Disposables;
using FormClosingEventArgs = System.Windows.Forms.FormClosingEventArgs;
using Rectangle = System.Drawing.Rectangle;
using WinFormsFormStartPosition = System.Windows.Forms.FormStartPosition;

namespace ZenteRix.Plugins.QuickAccess
{
    /// <summary>
    ///     Implements a plugin that allows users to search for specific parameters.
    /// </summary>
    internal sealed class Plugin : AtlasPluginBase, IQuickAccess
    {
        #region Constants

        /// <summary>
        /// Returned by Identifier and also passed to the key handling factory, so the key bindings
        /// and the toolbar entry share one plugin identity.
        /// </summary>
        private static readonly Guid PluginGuid = new Guid("88555F9B-E0F3-48BC-8706-E42AC8277087");

        private const string PluginName = "QuickAccess";
        private const string PluginDescription = "Quick Access Assistant";
        private const string ViewName = "QuickAccessWindow";

        private const string PluginInitialiseDebug = "Initialising new Quick Access Plugin";

        /// <summary>
        /// Pack URI that resolves to an image resource inside this plugin's assembly; it is used
        /// only as the toolbar icon in Initialise.
        /// </summary>
        private const string PluginToolbarIconPath = "pack://application:,,,/ZenteRix.Plugins.QuickAccess;component/Resources/Images/MetroDark/QuickAccess_16x16.png";

        /// <summary>
        /// Used only to centre the popup horizontally. The form's real width is not read, so a
        /// wider form sits off-centre to the right.
        /// </summary>
        private const int QuickAccessControlDefaultWidth = 480;
        /// <summary>
        /// Lifts the popup above the vertical centre of the main window. For a window at Top 100
        /// with Height 800, the popup's Top is 100 + 400 - 180 = 320.
        /// </summary>
        private const int VerticalPositioningOffset = 180;

        #endregion

        #region Fields

        private readonly IParameterFilterService parameterFilterService;
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private readonly IAtlasPluginManager pluginManager;

        private readonly IToolbarRegistry toolbarRegistry;

        private readonly IDisplayRegistry displayRegistry;

        private readonly ISessionService sessionService;

        private readonly IViewRegistry viewRegistry;

        private readonly ISignalBus signalBus;

        /// <summary>
        /// Maps each container identifier to the parameter sets the popup can search. The same
        /// dictionary instance is handed to every QuickAccessForm, and every write in this class
        /// happens under cacheLock.
        /// </summary>
        private readonly Dictionary<CompositeSessionContainerIdentifier, List<IParameterSetSearch>> compositeSessionParameterCache;

        private readonly ILogger logger;

        /// <summary>
        /// Parameters that could not be found in the active session. The key is
        /// Environment.TickCount at queue time, which also serves as the age stamp for the 20
        /// second retry window.
        /// </summary>
        private readonly Dictionary<long, QuickAccessStructs.ParameterToAdd> parametersToAddToDisplaysQueue;

        private readonly IFunctionConstants functionConstants;
        private readonly IFunctionsFactory functionsFactory;

        /// <summary>
        /// Guards every write to compositeSessionParameterCache made by the session event handlers.
        /// </summary>
        private readonly object cacheLock = new object();

        /// <summary>
        /// Built lazily by BuildActionList on the first call and reused afterwards.
        /// </summary>
        private List<QuickAccessStructs.ResultsDisplayItem> actionResultDisplayItems;

        /// <summary>
        /// The single popup currently shown. ShowQuickAccess closes it and replaces it with a new
        /// instance each time.
        /// </summary>
        private QuickAccessForm quickAccessForm;

        /// <summary>
        /// Set once the main window's size, state and location handlers are attached, so they are
        /// attached only once.
        /// </summary>
        private bool haveMainWindowInstance;

        #region WebBrowser

        /// <summary>
        /// Set the first time the favourites provider plugin is found, so later calls skip the
        /// plugin lookup.
        /// </summary>
        private IFavourites webFavouritesInterface;

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        ///     Creates a new instance of this plugin.
        /// </summary>
        public Plugin(IKeyHandlingServiceFactory keyHandlingServiceFactory, IParameterFilterService parameterFilterService, IActiveDisplayManager activeDisplayManager, IAssemblyInfoProvider assemblyInfoProvider, IAtlasPluginManager pluginManager, IToolbarRegistry toolbarRegistry, IDisplayRegistry displayRegistry, ISessionService sessionService, IPluginVersion pluginVersion, IViewRegistry viewRegistry, ISignalBus signalBus, ILogger logger, IFunctionConstants functionConstants, IFunctionsFactory functionsFactory)
            : base(pluginVersion, assemblyInfoProvider)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.viewRegistry = viewRegistry;
            this.pluginManager = pluginManager;
            this.sessionService = sessionService;
            this.displayRegistry = displayRegistry;
            this.toolbarRegistry = toolbarRegistry;
            this.activeDisplayManager = activeDisplayManager;
            this.parameterFilterService = parameterFilterService;
            this.functionConstants = functionConstants;
            this.functionsFactory = functionsFactory;

            //Create a queue to store any parameters added from TailoredQuickAccess
            //that aren't available in a new session.
            //The are added to the active display once possible.
            parametersToAddToDisplaysQueue = new Dictionary<long, QuickAccessStructs.ParameterToAdd>();

            compositeSessionParameterCache = new Dictionary<CompositeSessionContainerIdentifier, List<IParameterSetSearch>>();

            // Key commands are routed to the (sender, KeyInputInfo) overloads below, which forward
            // to the popup or to ShowQuickAccess.
            IKeyHandlingService keyHandlingService = keyHandlingServiceFactory.Create(PluginGuid);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.CloseQuickAccess, CloseQuickAccess, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SelectPreviousItem, SelectPreviousItem, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SelectNextItem, SelectNextItem, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.SelectCurrentItem, SelectCurrentItem, false);
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowQuickAccess, ShowQuickAccess, false);

            // The signal subscription is held in disposables. Each newly added container then has
            // its session removing and unloaded events watched.
            disposables.AddSubscription<CompositeSessionContainerAdded>(this.signalBus, HandleCompositeSessionContainerAdded);

            // A loaded session seeds the cache and attaches the parameter handlers. A container
            // that is being removed has its session handlers detached.
            this.sessionService.CompositeSessionLoaded += HandleSessionServiceCompositeSessionLoaded;
            this.sessionService.CompositeSessionContainerRemoving += HandleSessionServiceCompositeSessionContainerRemoving;
        }

        #endregion

        #region Event Handlers

        #region Plugin

        /// <inheritdoc />
        public override string Name { get; protected set; }

        /// <inheritdoc />
        public override string DisplayName { get; protected set; }

        /// <inheritdoc />
        public override Guid Identifier => PluginGuid;

        /// <inheritdoc />
        public override void Initialise()
        {
            logger.Debug(PluginInitialiseDebug);

            // Name and DisplayName have no value until Initialise runs.
            Name = PluginName;
            DisplayName = PluginDescription;

            viewRegistry.RegisterView(ViewName, typeof(IQuickAccessWindow), typeof(IQuickAccessViewModel));
            toolbarRegistry.Register(Identifier,
                                     new DelegateCommand(ShowQuickAccess),
                                     new Uri(PluginToolbarIconPath),
                                     PluginName,
                                     PluginDescription);
        }

        /// <summary>
        /// Close raises FormClosing, whose handler detaches this plugin's handlers from the form
        /// before Dispose runs.
        /// </summary>
        private void CloseQuickAccess()
        {
            if (quickAccessForm != null)
            {
                quickAccessForm.Close();
                quickAccessForm.Dispose();
            }
        }

        public void ShowQuickAccess()
        {
            // On the first show, the main window's move, resize and state handlers are attached.
            // After that, any of those changes closes the popup, so its computed position never
            // goes stale.
            if (!haveMainWindowInstance)
            {
                Window mainWindow = Application.Current.MainWindow;
                mainWindow.SizeChanged += HandleMainWindowSizeChanged;
                mainWindow.StateChanged += HandleMainWindowStateChanged;
                mainWindow.LocationChanged += HandleMainWindowLocationChanged;
                haveMainWindowInstance = true;
            }

            // When the helper reports a main window height of 0, no popup is built or shown.
            Rectangle mainWindowRectangle = WindowHelper.GetMainWindowRectangle();
            if (mainWindowRectangle.Height == 0)
            {
                return;
            }

            BuildActionList();
            // This is null when no enabled favourites provider implementing IFavourites is found.
            IList<FavoriteItem> favourites = GetWebFavourites();
            List<QuickAccessStructs.ResultsDisplayItem> actionList = BuildActionList();

            // Any popup that is already open is closed first, so only one exists at a time.
            CloseQuickAccess();

            // Top and Left are absolute screen coordinates. For a main window at Left 0 and Width
            // 1920, Left is 0 + 960 - 240 = 720.
            quickAccessForm = new QuickAccessForm(compositeSessionParameterCache,
                                                  favourites,
                                                  actionList,
                                                  activeDisplayManager,
                                                  QuickAccessInitialiser.FunctionService,
                                                  parameterFilterService,
                                                  signalBus,
                                                  logger,
                                                  functionConstants,
                                                  functionsFactory)
                {
                    StartPosition = WinFormsFormStartPosition.Manual,
                    Top = mainWindowRectangle.Top + (mainWindowRectangle.Height / 2) - VerticalPositioningOffset,
                    Left = mainWindowRectangle.Left + (mainWindowRectangle.Width /2) - (QuickAccessControlDefaultWidth /2) //Always set a default width of 480
                };

            // Reading quickAccessForm.Handle creates the form's native window before Show. That
            // handle and the main window's handle are then passed to
            // SetWindowParent.SetWindowLongPtr.
            var interopWindow = new WindowInteropHelper(Application.Current.MainWindow);
            SetWindowParent.SetWindowLongPtr(new HandleRef(quickAccessForm, quickAccessForm.Handle), interopWindow.Handle);
            // These handlers are attached per form instance and are detached again in
            // HandleQuickAccessFormFormClosing.
            quickAccessForm.AddParameterToDisplay += HandleQuickAccessFormAddParameterToDisplay;
            quickAccessForm.ShowParameterBrowser += HandleQuickAccessFormShowParameterBrowser;
            quickAccessForm.ProcessNewAction += HandleQuickAccessFormProcessNewAction;
            quickAccessForm.VisibleChanged += HandleQuickAccessFormVisibleChanged;
            quickAccessForm.FormClosing += HandleQuickAccessFormFormClosing;

            quickAccessForm.Show();
        }

        #endregion

        #region SessionService

        /// <summary>
        /// Watches the sessions of each new container, so that session handlers can be detached and
        /// the cache updated when sessions leave.
        /// </summary>
        private void HandleCompositeSessionContainerAdded(CompositeSessionContainerAdded payload)
        {
            payload.Data.CompositeSessionContainer.CompositeSessionRemoving += HandleCompositeSessionContainerCompositeSessionRemoving;
            payload.Data.CompositeSessionContainer.CompositeSessionUnloaded += HandleCompositeSessionContainerCompositeSessionUnloaded;
        }

        /// <summary>
        /// The container is looked up among the controllers the service still lists. If it is no
        /// longer listed, its session handlers stay attached.
        /// </summary>
        private void HandleSessionServiceCompositeSessionContainerRemoving(object sender, IdentifierEventArgs<CompositeSessionContainerIdentifier> e)
        {
            ICompositeSessionContainerController compositeSessionContainer = sessionService.CompositeSessionContainerControllers.FirstOrDefault(p => p.InstanceIdentifier == e.Identifier);
            //If we find the container we were watching then we need to stop watching it
            if (compositeSessionContainer != null)
            {
                compositeSessionContainer.CompositeSessionRemoving -= HandleCompositeSessionContainerCompositeSessionRemoving;
                compositeSessionContainer.CompositeSessionUnloaded -= HandleCompositeSessionContainerCompositeSessionUnloaded;
            }
        }

        /// <summary>
        /// Both the container and the session are looked up by identifier. If either is not found,
        /// no handler is detached.
        /// </summary>
        private void HandleCompositeSessionContainerCompositeSessionRemoving(object sender, CompositeSessionRemovedEventArgs e)
        {
            ICompositeSessionContainerController compositeSessionContainer = sessionService.CompositeSessionContainerControllers.FirstOrDefault(p => p.InstanceIdentifier == e.CompositeSessionContainerInstanceIdentifier);

            ICompositeSessionController compositeSessionInstance = compositeSessionContainer?.CompositeSessions.FirstOrDefault(p => p.InstanceIdentifier == e.CompositeSessionInstanceIdentifier);

            if (compositeSessionInstance == null)
            {
                return;
            }

            compositeSessionInstance.ParametersChanged -= HandleCompositeSessionControllerParametersChanged;
            compositeSessionInstance.ShowFunctionsChanged -= HandleCompositeSessionControllerShowFunctionsChanged;
            compositeSessionInstance.ShowSlowRowParametersChanged -= HandleCompositeSessionControllerShowSlowRowParametersChanged;
            compositeSessionInstance.ShowVirtualParametersChanged -= HandleCompositeSessionControllerShowVirtualParametersChanged;
        }

        /// <summary>
        ///     Handles CompositeSessionUnloaded event
        ///     Checks if this composite session is the only composite session in a container and removes the cached parameters.
        /// </summary>
        private void HandleCompositeSessionContainerCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            // There are three outcomes. With no containers left, the whole cache is cleared. When
            // the container is gone, only its entry is removed. When it remains, its entry is
            // rebuilt from its current parameters.
            IReadOnlyCollection<ICompositeSessionContainerController> compositeSessionContainerControllers = sessionService.CompositeSessionContainerControllers;

            if (compositeSessionContainerControllers == null || compositeSessionContainerControllers.Count == 0)
            {
                //We don't have any composite session, clear out all the cached parameters
                lock (cacheLock)
                {
                    compositeSessionParameterCache.Clear();
                }
                return;
            }

            bool cachedIdentifierFound = false;
            foreach (ICompositeSessionContainerController compositeSessionContainerController in compositeSessionContainerControllers)
            {
                if (compositeSessionContainerController.InstanceIdentifier == e.CompositeSessionContainerInstanceIdentifier)
                {
                    cachedIdentifierFound = true;
                    break;
                }
            }

            if (!cachedIdentifierFound)
            {
                lock (cacheLock)
                {
                    compositeSessionParameterCache.Remove(e.CompositeSessionContainerInstanceIdentifier);
                }
            }
            else
            {
                // First succeeds here because the loop above found a controller with this
                // identifier.
                IReadOnlyList<IParameterSet> parameterSets = compositeSessionContainerControllers.First(p => p.InstanceIdentifier == e.CompositeSessionContainerInstanceIdentifier).Parameters;

                ProcessContainerParameterCollection(e.CompositeSessionContainerInstanceIdentifier, parameterSets);
            }
        }

        /// <summary>
        /// Attaches the session's change handlers, then caches the container's full parameter list
        /// so the popup can search it at once.
        /// </summary>
        private void HandleSessionServiceCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            e.CompositeSessionController.ParametersChanged += HandleCompositeSessionControllerParametersChanged;
            e.CompositeSessionController.ShowFunctionsChanged += HandleCompositeSessionControllerShowFunctionsChanged;
            e.CompositeSessionController.ShowSlowRowParametersChanged += HandleCompositeSessionControllerShowSlowRowParametersChanged;
            e.CompositeSessionController.ShowVirtualParametersChanged += HandleCompositeSessionControllerShowVirtualParametersChanged;
            ProcessContainerParameterCollection(e.CompositeSessionContainerController.InstanceIdentifier, e.CompositeSessionContainerController.Parameters);
        }

        /// <summary>
        /// Rebuilds the container's cache entry. When ShowParameterGroup is false, sets with
        /// IsFunction are left out. Only this group's flag is applied; the other show settings are
        /// not consulted here.
        /// </summary>
        private void HandleCompositeSessionControllerShowFunctionsChanged(object sender, ShowParameterGroupEventArgs e)
        {
            ICompositeSessionController compositeSessionController = (ICompositeSessionController)sender;
            ICompositeSessionContainerController compositeSessionContainer = sessionService.CompositeSessionContainerControllers.FirstOrDefault(p => p.InstanceIdentifier == compositeSessionController.CompositeSessionContainerInstanceIdentifier);
            if (compositeSessionContainer == null)
            {
                return;
            }

            IEnumerable<IParameterSet> parameterSets = compositeSessionContainer.Parameters;
            if (!e.ShowParameterGroup)
            {
                parameterSets = compositeSessionContainer.Parameters.Where(p => !p.IsFunction);
            }

            ProcessContainerParameterCollection(compositeSessionContainer.InstanceIdentifier, parameterSets);
        }

        /// <summary>
        /// Same rebuild as for functions, but when the group is hidden it leaves out sets with
        /// IsSlowRow.
        /// </summary>
        private void HandleCompositeSessionControllerShowSlowRowParametersChanged(object sender, ShowParameterGroupEventArgs e)
        {
            ICompositeSessionController compositeSessionController = (ICompositeSessionController)sender;
            ICompositeSessionContainerController compositeSessionContainer = sessionService.CompositeSessionContainerControllers.FirstOrDefault(p => p.InstanceIdentifier == compositeSessionController.CompositeSessionContainerInstanceIdentifier);
            if (compositeSessionContainer == null)
            {
                return;
            }

            IEnumerable<IParameterSet> parameterSets = compositeSessionContainer.Parameters;
            if (!e.ShowParameterGroup)
            {
                parameterSets = compositeSessionContainer.Parameters.Where(p => !p.IsSlowRow);
            }

            ProcessContainerParameterCollection(compositeSessionContainer.InstanceIdentifier, parameterSets);
        }

        /// <summary>
        /// Same rebuild again, but when the group is hidden it leaves out sets with IsVirtual.
        /// </summary>
        private void HandleCompositeSessionControllerShowVirtualParametersChanged(object sender, ShowParameterGroupEventArgs e)
        {
            ICompositeSessionController compositeSessionController = (ICompositeSessionController)sender;
            ICompositeSessionContainerController compositeSessionContainer = sessionService.CompositeSessionContainerControllers.FirstOrDefault(p => p.InstanceIdentifier == compositeSessionController.CompositeSessionContainerInstanceIdentifier);
            if (compositeSessionContainer == null)
            {
                return;
            }

            IEnumerable<IParameterSet> parameterSets = compositeSessionContainer.Parameters;
            if (!e.ShowParameterGroup)
            {
                parameterSets = compositeSessionContainer.Parameters.Where(p => !p.IsVirtual);
            }

            ProcessContainerParameterCollection(compositeSessionContainer.InstanceIdentifier, parameterSets);
        }

        /// <summary>
        /// Replaces the container's cache entry with its unfiltered parameters, then retries queued
        /// additions, since a newly arrived parameter may now be in the active session.
        /// </summary>
        private void HandleCompositeSessionControllerParametersChanged(object sender, EventArgs e)
        {
            // A sender that is not a session controller is ignored, unlike the show handlers,
            // which cast directly.
            ICompositeSessionController compositeSessionController = sender as ICompositeSessionController;

            if (compositeSessionController == null)
            {
                return;
            }

            ICompositeSessionContainerController compositeSessionContainer = sessionService.CompositeSessionContainerControllers.FirstOrDefault(p => p.InstanceIdentifier == compositeSessionController.CompositeSessionContainerInstanceIdentifier);
            if (compositeSessionContainer == null)
            {
                return;
            }

            ProcessContainerParameterCollection(compositeSessionContainer.InstanceIdentifier, compositeSessionContainer.Parameters);
            ProcessParameterAddToDisplayQueue();
        }

        #endregion

        #region Main UX Window

        private void CloseQuickAccess(object sender, KeyInputInfo keyInputInfo)
        {
            CloseQuickAccess();
        }

        private void ShowQuickAccess(object sender, KeyInputInfo keyInputInfo)
        {
            ShowQuickAccess();
        }

        /// <summary>
        /// Enter picks the highlighted result when the results list is visible. Otherwise it
        /// focuses the text box and runs the form's Enter-key path.
        /// </summary>
        private void SelectCurrentItem(object sender, KeyInputInfo keyInputInfo)
        {
            if (quickAccessForm != null)
            {
                if (quickAccessForm.FormResults != null && quickAccessForm.FormResults.Visible)
                {
                    quickAccessForm.SelectResultItem();
                }
                else
                {
                    quickAccessForm.SetFocusOnTextbox();
                    quickAccessForm.SelectEnterKeyPath();
                }
            }
        }

        private void SelectNextItem(object sender, KeyInputInfo keyInputInfo)
        {
            if (quickAccessForm != null && quickAccessForm.FormResults != null)
            {
                // true moves the selection forward; the previous-item handler passes false to move
                // it back.
                quickAccessForm.FormResults.SelectNext(true);
            }
        }

        private void SelectPreviousItem(object sender, KeyInputInfo keyInputInfo)
        {
            if (quickAccessForm != null && quickAccessForm.FormResults != null)
            {
                quickAccessForm.FormResults.SelectNext(false);
            }
        }

        private void HandleQuickAccessFormFormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaches every handler attached in ShowQuickAccess, so a closed form no longer calls
            // into this plugin.
            quickAccessForm.AddParameterToDisplay -= HandleQuickAccessFormAddParameterToDisplay;
            quickAccessForm.ShowParameterBrowser -= HandleQuickAccessFormShowParameterBrowser;
            quickAccessForm.ProcessNewAction -= HandleQuickAccessFormProcessNewAction;
            quickAccessForm.VisibleChanged -= HandleQuickAccessFormVisibleChanged;
            quickAccessForm.FormClosing -= HandleQuickAccessFormFormClosing;

            //If the main app is closing or minimized but has live sessions
            //the Quick Access window could be visible once the data has loaded.
            //Bring the main app back into focus.
            System.Windows.Window hoster = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>().FirstOrDefault(x => x.IsActive == true);
            // If none of the application's WPF windows is active, the main window is activated so
            // focus returns to it after the popup closes.
            if (hoster == null)
            {
                Application.Current.MainWindow.Activate();
            }
        }

        private void HandleQuickAccessFormAddParameterToDisplay(object sender, QuickAccessStructs.ParameterToAdd e)
        {
            // Passing true means a parameter not yet in the active session is queued and retried
            // on later parameter changes.
            AddParameterToDisplay(e, true);
        }

        private void HandleQuickAccessFormShowParameterBrowser(object sender, bool e)
        {
            ShowParameterBrowser();
        }

        /// <summary>
        /// Only two action types are handled; any other action type is ignored here.
        /// </summary>
        private void HandleQuickAccessFormProcessNewAction(object sender, QuickAccessStructs.ResultsDisplayItem e)
        {
            if (e.Action == QuickAccessStructs.ActionType.AddNewPage)
            {
                signalBus.Send(new CreatePage());
            }

            if (e.Action == QuickAccessStructs.ActionType.AddNewDisplay)
            {
                // ResultKey holds the display registration's DisplayName, as set in
                // BuildActionList, and is sent with an empty second argument.
                signalBus.Send(new AddDisplay(new AddDisplayArgs(e.ResultKey, "")));
            }
        }

        /// <summary>
        ///     Called when [form visible changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void HandleQuickAccessFormVisibleChanged(object sender, EventArgs e)
        {
            // Hiding the form closes it, which runs the FormClosing cleanup.
            if (!quickAccessForm.Visible)
            {
                quickAccessForm.Close();
            }
        }

        private void HandleMainWindowLocationChanged(object sender, EventArgs e)
        {
            CloseQuickAccess();
        }

        private void HandleMainWindowStateChanged(object sender, EventArgs e)
        {
            CloseQuickAccess();
        }

        private void HandleMainWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            CloseQuickAccess();
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Adds the container's entry or replaces it with a freshly materialised list inside the
        /// lock. Each set must implement IParameterSetSearch, or Cast throws InvalidCastException
        /// while ToList builds the list.
        /// </summary>
        private void ProcessContainerParameterCollection(CompositeSessionContainerIdentifier compositeSessionContainerControllerGuid, IEnumerable<IParameterSet> containerParameterSets)
        {
            lock (cacheLock)
            {
                if (compositeSessionParameterCache.ContainsKey(compositeSessionContainerControllerGuid))
                {
                    compositeSessionParameterCache[compositeSessionContainerControllerGuid] = containerParameterSets.Cast<IParameterSetSearch>().ToList();
                }
                else
                {
                    compositeSessionParameterCache.Add(compositeSessionContainerControllerGuid, containerParameterSets.Cast<IParameterSetSearch>().ToList());
                }
            }
        }

        /// <summary>
        ///     Builds the action list.
        /// </summary>
        private List<QuickAccessStructs.ResultsDisplayItem> BuildActionList()
        {
            // The list is built only once, so display registrations added after the first show do
            // not appear.
            if (actionResultDisplayItems == null)
            {
                actionResultDisplayItems = new List<QuickAccessStructs.ResultsDisplayItem>();

                QuickAccessStructs.ResultsDisplayItem addPage = new QuickAccessStructs.ResultsDisplayItem
                                                                {
                                                                    Action = QuickAccessStructs.ActionType.AddNewPage,
                                                                    ResultKey = "AddNewPage",
                                                                    DisplayedValueLhs = Resources.NewPageText,
                                                                    DisplayedValueRhs = Resources.AddNewPageDescription,
                                                                    ImageDataLhsBytes = Resources.NewPage_16x16.ConvertPngBitmapToByteArray(logger)
                                                                };
                // The length of the left-hand text is stored alongside it on each item.
                addPage.DisplayedValueLhsLength = addPage.DisplayedValueLhs.Length;

                foreach (IDisplayRegistration displayRegistration in displayRegistry.GetAllRegistrations())
                {
                    // Registrations without a menu entry, or whose DisplayName contains "Legacy"
                    // (case-sensitive), get no action.
                    if (displayRegistration.MenuRegistration == null || displayRegistration.DisplayName.Contains("Legacy"))
                        continue;
                    
                    QuickAccessStructs.ResultsDisplayItem gridLikeItem = new QuickAccessStructs.ResultsDisplayItem
                                                                         {
                                                                             Action = QuickAccessStructs.ActionType.AddNewDisplay,
                                                                             ResultKey = displayRegistration.DisplayName,
                                                                             DisplayedValueLhs = Resources.NewTextWithPadding + displayRegistration.MenuRegistration.Description,
                                                                             DisplayedValueRhs = Resources.AddANewTextWithPadding + displayRegistration.MenuRegistration.Description + Resources.ToTheCurrentPageTextWithPadding
                                                                         };
                    gridLikeItem.DisplayedValueLhsLength = gridLikeItem.DisplayedValueLhs.Length;

                    // The icon is optional. Without an IconUri, the item has no left-hand image.
                    if (!string.IsNullOrEmpty(displayRegistration.MenuRegistration.IconUri))
                    {
                        BitmapImage displayIconBitmap = new BitmapImage(new Uri(displayRegistration.MenuRegistration.IconUri));
                        gridLikeItem.ImageDataLhsBytes = displayIconBitmap.ConvertPngBitmapImageToByteArray(logger);
                    }

                    actionResultDisplayItems.Add(gridLikeItem);
                }

                // Display actions are sorted by ResultKey, and then the new-page action is
                // inserted at index 0. Registrations "Table" and "Chart" yield the order: new
                // page, Chart, Table.
                actionResultDisplayItems = actionResultDisplayItems.OrderBy(p => p.ResultKey).ToList();
                actionResultDisplayItems.Insert(0, addPage);
            }

            return actionResultDisplayItems;
        }

        #region WebBrowserHelperPlugin

        /// <summary>
        ///     Gets the web favourites.
        /// </summary>
        private IList<FavoriteItem> GetWebFavourites()
        {
            // A failed lookup is not remembered, so it is retried on every show until the plugin
            // is found.
            if (webFavouritesInterface == null)
            {
                IEnumerable<IAtlasPlugin> enabledPlugins = pluginManager.GetEnabledPlugins("Atlas");
                if (enabledPlugins == null)
                {
                    return null;
                }
                // The plugin must both be named "WebBrowserHelper" and implement IFavourites; a
                // match on name alone is not enough.
                if (enabledPlugins.FirstOrDefault(p => p.Name == "WebBrowserHelper") is IFavourites favouritesInterface)
                {
                    webFavouritesInterface = favouritesInterface;
                }
                else
                {
                    return null;
                }
            }

            return webFavouritesInterface.GetCachedFavourites();
        }

        #endregion

        /// <summary>
        /// Returns true only when the set was added. The active display is resolved first, then the
        /// session whose SetNumber matches that display's container, then the parameter set with
        /// exactly this name.
        /// </summary>
        private bool AddParameterToDisplay(QuickAccessStructs.ParameterToAdd parameterDisplayData, bool queueUnavailableParameters)
        {
            IDisplayViewModel activeDisplay = activeDisplayManager.GetActiveDisplay();
            if (activeDisplay == null)
            {
                return false;
            }

            // The active session is the container whose SetNumber matches the active display's
            // container. Without an active display nothing is added.
            ICompositeSessionContainerController activeSession = sessionService.CompositeSessionContainerControllers.FirstOrDefault(p => p.SetNumber == activeDisplay.CompositeSessionContainerController.SetNumber);

            if (activeSession == null)
            {
                return false;
            }

            IParameterSet parameterSetToAdd = activeSession.Parameters.FirstOrDefault(p => p.Name == parameterDisplayData.ParameterName);

            if (parameterSetToAdd == null)
            {
                if (queueUnavailableParameters)
                {
                    // Only callers passing true queue the parameter; the retry path passes false,
                    // so one entry is never requeued.
                    parametersToAddToDisplaysQueue.Add(Environment.TickCount, parameterDisplayData);
                }

                return false;
            }

            activeDisplay.ParameterSetProvider.AddParameterSet(parameterSetToAdd, null, false);

            return true;
        }

        /// <summary>
        /// Retries every queued parameter. Entries are removed once they are added or once they are
        /// 20 seconds old. Removals are collected and applied after the loop, because changing a
        /// dictionary during foreach throws InvalidOperationException.
        /// </summary>
        private void ProcessParameterAddToDisplayQueue()
        {
            List<long> parametersToRemove = new List<long>();

            foreach (KeyValuePair<long, QuickAccessStructs.ParameterToAdd> parameterDisplayData in parametersToAddToDisplaysQueue)
            {
                // The elapsed milliseconds become a TimeSpan through TicksPerMillisecond. An entry
                // queued at tick 1,000,000 and checked at 1,012,500 is 12.5 s old and retried;
                // checked at 1,025,000 it is 25 s old and dropped.
                TimeSpan operationTimeElapsed = new TimeSpan((Environment.TickCount - parameterDisplayData.Key) * TimeSpan.TicksPerMillisecond);

                if (operationTimeElapsed.TotalSeconds < 20)
                {
                    if (AddParameterToDisplay(parameterDisplayData.Value, false))
                    {
                        parametersToRemove.Add(parameterDisplayData.Key);
                    }
                }
                else
                {
                    parametersToRemove.Add(parameterDisplayData.Key);
                }
            }

            foreach (long parameterToRemove in parametersToRemove)
                parametersToAddToDisplaysQueue.Remove(parameterToRemove);
        }

        private void ShowParameterBrowser()
        {
            // Takes the first enabled plugin in this group that implements
            // IAtlasParameterBrowserPlugin. If none does, nothing is shown.
            IAtlasParameterBrowserPlugin parameterBrowserPlugin = pluginManager.GetEnabledPlugins("ParameterBrowser").OfType<IAtlasParameterBrowserPlugin>().FirstOrDefault();

            parameterBrowserPlugin?.Show();
        }

        #endregion
    }
}
