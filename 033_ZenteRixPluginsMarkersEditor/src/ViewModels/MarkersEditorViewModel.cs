/*
 * Connects the markers editor window to whichever display is active: it follows that display's
 * composite session container and x-axis mapping and passes the primary session and a mapping
 * instance to the user and lap marker child view models. Changes arrive from the active display
 * manager, from the active display and its container, and as an x-axis mapping signal on the
 * signal bus, and each one reruns the matching sync method. Each subscription has a matching
 * removal, which runs before its source is replaced and on disposal.
 */
using System;
using System.Reactive.Disposables;
using System.Windows.Input;

using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.MarkersEditor.Interfaces;
using ZenteRix.Plugins.MarkersEditor.Properties;
using SELNEVO.Core;

using Autofac;

namespace ZenteRix.Plugins.MarkersEditor.ViewModels
{
    public class MarkersEditorViewModel : ViewModelBase, IMarkersEditorViewModel, IKeyHandlingSupported
    {
        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly ISignalBus signalBus;
        private readonly IXAxisMappingsController xAxisMappingsController;
        
        /// <summary>
        /// Holds the signal bus subscription, so disposing this ends it.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        
        /// <summary>
        /// The display and container held here are the objects whose events are handled, so
        /// handlers must come off them before these fields change.
        /// </summary>
        private IDisplayViewModel activeDisplay;
        private ICompositeSessionContainerController activeSessionContainer;
        private string activeXAxisMappingName;
        /// <summary>
        /// Kept only to detect whether a mapping signal actually changed the active display's
        /// adapter.
        /// </summary>
        private IXAxisMappingAdapter xAxisMappingAdapter;

        public MarkersEditorViewModel(ISignalBus signalBus,
            IActiveDisplayManager activeDisplayManager,
            IXAxisMappingsController xAxisMappingsController,
            IUserMarkersViewModel userMarkersViewModel,
            ILapMarkersViewModel lapMarkersViewModel)
        {
            this.activeDisplayManager = activeDisplayManager;
            this.xAxisMappingsController = xAxisMappingsController;
            this.signalBus = signalBus;

            // The children are assigned before any sync because every sync method writes to them.
            // The first SyncPrimarySession finds no container yet and passes a null session; the
            // full sync then assigns the container, whose setter syncs the session again.
            InitialiseCommands();
            SubscribeToSignals();

            lapMarkersViewModel.IsSelected = false;
            this.UserMarkersViewModel = userMarkersViewModel;
            this.LapMarkersViewModel = lapMarkersViewModel;
            
            SyncPrimarySession();
            SyncActiveDisplayCompositeSessionContainerAndXAxisMapping();
            SubscribeToActiveDisplayManagerEvents();
        }
        
        public ICompositeSessionContainerController ActiveCompositeSessionContainer
        {
            get => activeSessionContainer;
            private set
            {
                // Handlers come off the old container first; a null container skips the session
                // sync, so the children keep the sessions they had.
                UnsubscribeFromCompositeSessionContainerEvents();

                SetProperty(ref activeSessionContainer, value);
                if (value == null)
                {
                    return;
                }

                SyncPrimarySession();
                SubscribeToCompositeSessionContainerEvents();
            }
        }

        public string ActiveXAxisMappingName
        {
            get => activeXAxisMappingName;
            private set => SetProperty(ref activeXAxisMappingName, value);
        }
        
        public ICommand CloseCommand { get; private set; }

        public ILapMarkersViewModel LapMarkersViewModel { get; }

        public IUserMarkersViewModel UserMarkersViewModel { get; }

        public string Title => Resources.MarkersEditorWindowTitle;

        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromActiveDisplayViewModelEvents();
            UnsubscribeFromActiveDisplayManagerEvents();
            UnsubscribeFromCompositeSessionContainerEvents();
            disposables.Dispose();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// The window to close arrives as the command parameter.
        /// </summary>
        private static void CloseWindowCommandExecuted(IWindow window)
        {
            window.Close();
        }

        private void HandleActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
        {
            SyncActiveDisplayCompositeSessionContainerAndXAxisMapping();
        }

        private void HandleActiveDisplayCompositeSessionContainerChanged(object sender, EventArgs e)
        {
            // Events whose sender is not the cached active display are ignored.
            if (((IDisplayViewModel) sender).Key != activeDisplay.Key)
            {
                return;
            }

            // The new container is adopted and the mapping instance is requested again for it.
            ActiveCompositeSessionContainer = activeDisplay?.CompositeSessionContainerController;
            SyncMappingInstance();
        }

        private void HandleCompositeSessionContainerControllerPrimarySessionChanged(object sender,
            PrimaryCompositeSessionChangedEventArgs e)
        {
            SyncPrimarySession();
        }

        private void HandleCompositeSessionContainerControllerSessionRemoved(object sender,
            CompositeSessionRemovedEventArgs e)
        {
            // The children are cleared only when the removed session is the one they show;
            // removing any other session leaves them untouched.
            if (e.CompositeSessionKey == UserMarkersViewModel.Session?.Key)
            {
                UserMarkersViewModel.Session = null;
                LapMarkersViewModel.Session = null;
            }
        }

        private void HandleXAxisMappingChanged(XAxisMappingChanged payload)
        {
            // The payload is not read; the active display's adapter is fetched and compared by
            // reference, and nothing is synced again when it is the same object.
            var mappingAdapter = activeDisplayManager.GetActiveDisplayXAxisMappingAdapter();

            if (mappingAdapter == xAxisMappingAdapter)
            {
                return;
            }
            xAxisMappingAdapter = mappingAdapter;

            SyncMappingInstance();
        }

        private void InitialiseCommands()
        {
            CloseCommand = new DelegateCommand<IWindow>(CloseWindowCommandExecuted);
        }
        private void SubscribeToActiveDisplayManagerEvents()
        {
            activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayChanged;
        }

        private void SubscribeToActiveDisplayViewModelEvents()
        {
            if (activeDisplay == null)
            {
                return;
            }

            activeDisplay.CompositeSessionContainerChanged += HandleActiveDisplayCompositeSessionContainerChanged;
        }

        private void SubscribeToCompositeSessionContainerEvents()
        {
            ActiveCompositeSessionContainer.PrimaryCompositeSessionChanged +=
                HandleCompositeSessionContainerControllerPrimarySessionChanged;
            ActiveCompositeSessionContainer.CompositeSessionRemoved +=
                HandleCompositeSessionContainerControllerSessionRemoved;
        }

        private void SubscribeToSignals()
        {
            disposables.AddSubscription<XAxisMappingChanged>(signalBus, HandleXAxisMappingChanged);
        }

        private void SyncActiveDisplayCompositeSessionContainerAndXAxisMapping()
        {
            // The old display is detached before the field is replaced, and the container is set
            // before the mapping because the mapping instance is requested for the active
            // container.
            UnsubscribeFromActiveDisplayViewModelEvents();
            activeDisplay = activeDisplayManager.GetActiveDisplay();
            SubscribeToActiveDisplayViewModelEvents();

            ActiveCompositeSessionContainer = activeDisplay?.CompositeSessionContainerController;

            xAxisMappingAdapter = activeDisplayManager.GetActiveDisplayXAxisMappingAdapter();
            SyncMappingInstance();
        }

        private void SyncMappingInstance()
        {
            // Without an adapter the children keep their previous mapping instance and the mapping
            // name stays as it was.
            if (xAxisMappingAdapter == null)
            {
                return;
            }

            // Both children receive the same instance.
            var instance = xAxisMappingsController.GetXAxisMappingInstanceFor(xAxisMappingAdapter,ActiveCompositeSessionContainer);
            ActiveXAxisMappingName = instance.MappingName;
            UserMarkersViewModel.XAxisMappingInstance = instance;
            LapMarkersViewModel.XAxisMappingInstance = instance;
        }
        
        private void SyncPrimarySession()
        {
            // With no container the children get a null session.
            var session = ActiveCompositeSessionContainer?.PrimaryCompositeSession;
            UserMarkersViewModel.Session = session;
            LapMarkersViewModel.Session = session;
        }
        
        private void UnsubscribeFromActiveDisplayManagerEvents()
        {
            // Each unsubscribe method checks for null, so it can run on disposal or before the
            // first assignment.
            if (activeDisplayManager == null)
            {
                return;
            }

            activeDisplayManager.ActiveDisplayChanged -= HandleActiveDisplayChanged;
        }

        private void UnsubscribeFromActiveDisplayViewModelEvents()
        {
            if (activeDisplay == null)
            {
                return;
            }

            activeDisplay.CompositeSessionContainerChanged -= HandleActiveDisplayCompositeSessionContainerChanged;
        }

        private void UnsubscribeFromCompositeSessionContainerEvents()
        {
            if (ActiveCompositeSessionContainer == null)
            {
                return;
            }

            ActiveCompositeSessionContainer.PrimaryCompositeSessionChanged -=
                HandleCompositeSessionContainerControllerPrimarySessionChanged;
            ActiveCompositeSessionContainer.CompositeSessionRemoved -=
                HandleCompositeSessionContainerControllerSessionRemoved;
        }
    }
}
