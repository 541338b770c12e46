/*
 * View model for a web browser display. The constructor hooks up key handling, builds a
 * lock-synchronised context menu collection, and creates navigation commands that take the
 * WebBrowser control as their parameter. Key handling suppresses preview keys from text boxes and
 * the browser and registers a display-properties hotkey. The settings properties go through the
 * base class's GetPropertyValue/SetPropertyValue with a literal default, while Url is a plain
 * field with change notification. The context menu is rebuilt every time it is opened, and
 * disposal unhooks and disposes the key handling service.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.WebBrowser.Input;
using ZenteRix.Plugins.WebBrowser.Interfaces;
using System.Windows.Controls;
using ZenteRix.Plugins.WebBrowser.Helpers;

using PropertyLevel = ZenteRix.Api.Data.Parameters.PropertyLevel;
using Res = ZenteRix.Plugins.WebBrowser.Properties.Resources;
#endregion

namespace ZenteRix.Plugins.WebBrowser.ViewModel
{
    internal sealed class WebBrowserViewModel : DisplayViewModelBase, IWebBrowserViewModel
    {
        private readonly IContextMenuManager contextMenuManager;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly IAtlasPluginManager pluginManager;
        /// <summary>
        /// Exposed together with ViewModelSignalBus so both can be passed to the view when
        /// capturing an image and used for status messages.
        /// </summary>
        internal readonly ILogger ViewModelLogger;
        internal readonly ISignalBus ViewModelSignalBus;

        /// <summary>
        /// Visibility.Visible is the enum's zero value, so this starts as Visible until it is set.
        /// </summary>
        private Visibility contextMenuVisiblity;
        /// <summary>
        /// Guards ContextMenuItems; WPF binding takes the same lock through
        /// EnableCollectionSynchronization.
        /// </summary>
        private readonly object contextMenuItemsLock = new object();
        private bool isContextMenuOpen;
        private string url;

        public WebBrowserViewModel(IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterPropertiesController parameterPropertiesController,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IDisplayPropertiesController displayPropertiesController,
            IKeyHandlingServiceFactory keyHandlingServiceFactory, IShutdownProcessRegistry shutdownProcessRegistry,
            IActiveDisplayManager activeDisplayManager, IParameterSetProvider parameterSetProvider,
            IContextMenuManager contextMenuManager,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider, IAtlasPluginManager pluginManager, IWindowLoader windowLoader,
            IWorkbookService workbookService, IDialogProvider dialogProvider, ISessionService sessionService,
            IAtlasMetrics metrics, ISignalBus signalBus, ILogger logger) :
            base(logger, signalBus, metrics, atlasEnvironmentInfoProvider, dialogProvider, contextMenuManager,
                shutdownProcessRegistry, activeDisplayManager, dispatcherSchedulerProvider, sessionService, workbookService, displayPropertiesController, parameterSetProvider, parameterSetProviderCacheService, parameterPropertiesController, windowLoader)
        {
            this.contextMenuManager = contextMenuManager;
            ViewModelSignalBus = signalBus;
            this.pluginManager = pluginManager;
            ViewModelLogger = logger;

            // The service is created per instance identifier; LaunchDisplayProperties still checks
            // ViewModelId against it before acting.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
            keyHandlingService.PreviewKeyHandler += HandlePreviewKeyHandler;

            // Initialize context menu collection and bind it to our synchronization object.
            ContextMenuItems = new DeferredNotificationObservableCollection<IContextMenuItemViewModel>();
            // Lets WPF read the collection from other threads while holding contextMenuItemsLock,
            // which InitialiseContextMenu also takes while replacing the items.
            BindingOperations.EnableCollectionSynchronization(ContextMenuItems, contextMenuItemsLock);

            ShowContextMenuCommand = new DelegateCommand(InitialiseContextMenu);

            ExecuteContextMenuSetCurrentUrlAsHomeCommand = new DelegateCommand(
                ExecuteSetCurrentUrlAsHomeFromContextMenu);

            ExecuteContextMenuSnapshotToImageCommand = new DelegateCommand(
                ExecuteSnapshotToImageFromContextMenu);

            // Must run after keyHandlingService is assigned above, because registration goes
            // through it.
            RegisterApplicationHotKeys();

            // Each command receives the WebBrowser control as its parameter; every CanExecute
            // returns false for a null parameter, so the commands stay disabled until a control is
            // passed.
            BrowseHomeCommand = new DelegateCommand<System.Windows.Controls.WebBrowser>(ExecuteBrowseHomeCommand, CanExecuteGeneralBrowserCommand);
            BrowseBackCommand = new DelegateCommand<System.Windows.Controls.WebBrowser>(ExecuteBrowseBackCommand, CanExecuteBrowseBackCommand);
            BrowseForwardCommand = new DelegateCommand<System.Windows.Controls.WebBrowser>(ExecuteBrowseForwardCommand, CanExecuteBrowseForwardCommand);
            FavoritesCommand = new DelegateCommand<System.Windows.Controls.WebBrowser>(ExecuteFavoritesCommand, CanExecuteGeneralBrowserCommand);
            OptionsCommand = new DelegateCommand<System.Windows.Controls.WebBrowser>(ExecuteOptionsCommand, CanExecuteGeneralBrowserCommand);
            RefreshCommand = new DelegateCommand<System.Windows.Controls.WebBrowser>(ExecuteRefreshCommand, CanExecuteGeneralBrowserCommand);
        }


        public DelegateCommand<System.Windows.Controls.WebBrowser> BrowseBackCommand { get; }

        public DelegateCommand<System.Windows.Controls.WebBrowser> BrowseForwardCommand { get; }

        public DelegateCommand<System.Windows.Controls.WebBrowser> BrowseHomeCommand { get; }

        public DeferredNotificationObservableCollection<IContextMenuItemViewModel> ContextMenuItems { get; private set; }

        public ICommand ExecuteContextMenuSetCurrentUrlAsHomeCommand { get; }

        public ICommand ExecuteContextMenuSnapshotToImageCommand { get; }

        public DelegateCommand<System.Windows.Controls.WebBrowser> FavoritesCommand { get; }

        public DelegateCommand<System.Windows.Controls.WebBrowser> OptionsCommand { get; }

        public DelegateCommand<System.Windows.Controls.WebBrowser> RefreshCommand { get; }

        public ICommand ShowContextMenuCommand { get; }

        #region API

        /// <summary>
        /// Looks for an enabled plugin whose Name is exactly "QuickAccess"; if none exists or it
        /// does not implement IQuickAccess, nothing is shown.
        /// </summary>
        public void ShowQuickAccess()
        {
            var plugins = pluginManager.GetEnabledPluginsOfType<IAtlasPlugin>();
            if (plugins == null)
            {
                return;
            }

            var quickAccess = plugins.FirstOrDefault(p => p.Name == "QuickAccess") as
                Plugins.QuickAccess.Interfaces.IQuickAccess;
            quickAccess?.ShowQuickAccess();
        }

        #endregion

        #region Private

        /// <summary>
        /// Both checks mark the key as suppressed for text boxes and the WebBrowser control; keys
        /// from any other sender are left untouched.
        /// </summary>
        private void HandlePreviewKeyHandler(object sender, KeyInputInfo e)
        {
            // All text fields preview we have should not let the keydown through
            if (sender is TextBox)
            {
                // This tells the key handling service not to allow this through.
                e.IsSuppressed = true;
            }

            if (sender is System.Windows.Controls.WebBrowser)
            {
                // This tells the key handling service not to allow this through.
                e.IsSuppressed = true;
            }
        }

        #endregion

        #region Properties

        private bool CanExecuteBrowseBackCommand(System.Windows.Controls.WebBrowser webBrowser)
        {
            return webBrowser != null && webBrowser.CanGoBack;
        }

        private bool CanExecuteBrowseForwardCommand(System.Windows.Controls.WebBrowser webBrowser)
        {
            return webBrowser != null && webBrowser.CanGoForward;
        }

        private bool CanExecuteGeneralBrowserCommand(System.Windows.Controls.WebBrowser webBrowser)
        {
            return webBrowser != null;
        }

        /// <summary>
        /// Uses the parameter without a null check, relying on CanExecute having rejected null.
        /// </summary>
        private void ExecuteBrowseForwardCommand(System.Windows.Controls.WebBrowser webBrowser)
        {
            webBrowser.GoForward();
        }

        private void ExecuteBrowseBackCommand(System.Windows.Controls.WebBrowser webBrowser)
        {
            webBrowser.GoBack();
        }

        /// <summary>
        /// Navigates to DefaultUrl, which falls back to its built-in default when no value has been
        /// stored.
        /// </summary>
        private void ExecuteBrowseHomeCommand(System.Windows.Controls.WebBrowser webBrowser)
        {
            webBrowser.Navigate(DefaultUrl);
        }

        /// <summary>
        /// The control parameter is ignored; it opens the QuickAccess plugin through
        /// ShowQuickAccess.
        /// </summary>
        private void ExecuteFavoritesCommand(System.Windows.Controls.WebBrowser webBrowser)
        {
            ShowQuickAccess();
        }

        private void ExecuteOptionsCommand(System.Windows.Controls.WebBrowser webBrowser)
        {
            InitialiseContextMenu();
        }

        private void ExecuteRefreshCommand(System.Windows.Controls.WebBrowser webBrowser)
        {
            webBrowser.Refresh();
        }

        /// <summary>
        /// The setter ignores writes of the current value, so bindings are notified only on a real
        /// change.
        /// </summary>
        public Visibility ContextMenuVisiblity
        {
            get => contextMenuVisiblity;
            set
            {
                if (contextMenuVisiblity == value)
                {
                    return;
                }

                contextMenuVisiblity = value;
                NotifyPropertyChanged(nameof(ContextMenuVisiblity));
            }
        }
        /// <summary>
        /// Replaces the whole item list under the lock on each call and only then opens the menu;
        /// the Options command reuses this method.
        /// </summary>
        public void InitialiseContextMenu()
        {
            lock (contextMenuItemsLock)
            {
                ContextMenuItems.ClearAndAddRange(GetContextMenuItemsForDisplay());
            }

            ShowContextMenu();
        }

        public bool IsContextMenuOpen
        {
            get => isContextMenuOpen;
            set
            {
                if (isContextMenuOpen == value)
                {
                    return;
                }

                isContextMenuOpen = value;
                NotifyPropertyChanged(nameof(IsContextMenuOpen));
            }
        }

        /// <summary>
        /// Two fixed items (set home, snapshot) come first, followed by the keyboard shortcut items
        /// from the base class.
        /// </summary>
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            var items = new List<IContextMenuItemViewModel>
            {
                contextMenuManager.CreateMenuItem(Res.ContextMenuTextSetCurrentUrlAsHome, null, false,
                    ExecuteContextMenuSetCurrentUrlAsHomeCommand, null, null),
                contextMenuManager.CreateMenuItem(Res.ContextMenuTextSnapshotToImageFile, null, false,
                    ExecuteContextMenuSnapshotToImageCommand, null, null)
            };

            items.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(true));
            return items;
        }
        /// <summary>
        /// Sets visibility before the open flag so the menu is visible when it is asked to open.
        /// </summary>
        private void ShowContextMenu()
        {
            ContextMenuVisiblity = Visibility.Visible;
            IsContextMenuOpen = true;
        }
        /// <summary>
        /// The status message is still sent when DefaultUrl already equals Url. A null url
        /// concatenates as empty, leaving only the message prefix.
        /// </summary>
        private void ExecuteSetCurrentUrlAsHomeFromContextMenu()
        {
            DefaultUrl = Url;

            // Add a status message
            ViewModelSignalBus.SendStatusMessage(Res.MessageUrlSetForDefault + url);
        }

        /// <summary>
        /// Does nothing until a view has been assigned to View.
        /// </summary>
        private void ExecuteSnapshotToImageFromContextMenu()
        {
            View?.CaptureDisplayToImage(ViewModelLogger, ViewModelSignalBus, Display.Title);
        }

        /// <summary>
        /// The literal passed to GetPropertyValue is the default the base store falls back on. The
        /// setter compares first, so equal writes never reach SetPropertyValue.
        /// </summary>
        public string DefaultUrl
        {
            get => GetPropertyValue("http://www.formula1.com");
            set
            {
                if (DefaultUrl == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// The header bar defaults to visible.
        /// </summary>
        public bool HeaderBarVisible
        {
            get => GetPropertyValue(true);
            set
            {
                if (HeaderBarVisible == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// Defaults to an empty string, and uses the same compare-then-store pattern as the other
        /// settings.
        /// </summary>
        public string LastVisitedUrl
        {
            get => GetPropertyValue(string.Empty);
            set
            {
                if (LastVisitedUrl == value) return;
                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool OpenLastVisitedUrlOnStartup
        {
            get => GetPropertyValue(false);
            set
            {
                if (OpenLastVisitedUrlOnStartup == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// Defaults to true, so script errors are suppressed unless turned off.
        /// </summary>
        public bool SuppressScriptErrors
        {
            get => GetPropertyValue(true);
            set
            {
                if (SuppressScriptErrors == value)
                {
                    return;
                }

                SetPropertyValue(value);
            }
        }

        /// <summary>
        /// Unlike the settings above, this is held only in the url field and raises its own change
        /// notification.
        /// </summary>
        public string Url
        {
            get => url;
            set
            {
                if (url == value)
                {
                    return;
                }

                url = value;
                NotifyPropertyChanged(nameof(Url));
            }
        }

        /// <summary>
        /// Assigned from outside; it stays null until then, which the snapshot command tolerates.
        /// </summary>
        public IWebBrowserView View { get; set; }
        #endregion

        #region Overrides

        public override string Key => "WebBrowser";

        /// <summary>
        /// No model setup is needed; the settings are read on demand through the property getters.
        /// </summary>
        public override void InitialiseModel()
        {
        }

        /// <summary>
        /// Unsubscribes before disposing the service, then lets the base class release its
        /// resources.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            keyHandlingService.PreviewKeyHandler -= HandlePreviewKeyHandler;
            keyHandlingService.Dispose();

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Acts only when the key input belongs to this instance, and then opens this display's
        /// properties at the current level.
        /// </summary>
        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                DisplayPropertiesController.ShowDisplayProperties(Res.DisplayPropertiesViewName, PropertyLevel.Current);
            }
        }

        /// <summary>
        /// Binds the ShowDisplayProperties command identifier to LaunchDisplayProperties on this
        /// instance's key service.
        /// </summary>
        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties,
                LaunchDisplayProperties);
        }
        public override string DisplayPropertiesViewName => Res.DisplayPropertiesViewName;
        #endregion
    }
}
