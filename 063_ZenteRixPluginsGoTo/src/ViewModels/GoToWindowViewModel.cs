/*
 * Coordinates a window that offers three ways to jump, each handled by a child view model for lap
 * markers, custom markers or an exact setting. It follows the active display through the display
 * manager and takes that display's composite session container and x-axis mapping adapter. It then
 * passes the container, the container's primary session and a mapping instance built from the
 * adapter and container to all three children. Changes from the display manager, the active
 * display, the container and the signal bus each trigger a re-sync. A close request from any child
 * is raised again as this window's own.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.GoTo.Enums;
using ZenteRix.Plugins.GoTo.Interfaces;
using ZenteRix.Plugins.GoTo.Properties;
using ZenteRix.Plugins.GoTo.ViewModels.MarkerComponents;

namespace ZenteRix.Plugins.GoTo.ViewModels;

public class GoToWindowViewModel : ViewModelBase, IGoToWindowViewModel
{
    #region Fields

    private const GoToSelection DefaultOption = GoToSelection.Lap;

    private readonly ISignalBus signalBus;

    private readonly IActiveDisplayManager activeDisplayManager;

    private readonly IXAxisMappingsController xAxisMappingsController;

    /// <summary>
    /// Replaced when the active display changes or when a mapping-changed signal brings a different
    /// adapter; while it is null, no mapping instance is pushed to the children.
    /// </summary>
    private IXAxisMappingAdapter xAxisMappingAdapter;

    /// <summary>
    /// Holds the container whose events this object is subscribed to, so it should only change
    /// through the property setter, which detaches the old handlers first.
    /// </summary>
    private ICompositeSessionContainerController activeSessionContainer;

    private GoToSelection selectedOption;

    /// <summary>
    /// The display whose container-changed event is attached; it is replaced only after the handler
    /// has been detached from the previous display.
    /// </summary>
    private IDisplayViewModel activeDisplay;

    /// <summary>
    /// Owns the signal-bus subscription and is disposed last during cleanup.
    /// </summary>
    private readonly CompositeDisposable disposables = new();

    #endregion

    #region Constructors

    public GoToWindowViewModel(
        ISignalBus signalBus,
        IActiveDisplayManager activeDisplayManager,
        IXAxisMappingsController xAxisMappingsController,
        IGoToCustomMarkersViewModel goToUserMarkersViewModel,
        IGoToLapMarkersViewModel goToLapMarkersViewModel,
        IGoToExactSettingViewModel goToExactSettingViewModel)
    {
        this.activeDisplayManager = activeDisplayManager;
        this.xAxisMappingsController = xAxisMappingsController;
        // Only a starting value: the sync at the end of the constructor overwrites it with the
        // active display's adapter.
        xAxisMappingAdapter = this.xAxisMappingsController.DefaultXAxisMapping;
        this.signalBus = signalBus;
        selectedOption = GoToSelection.Lap;

        SubscribeToSignals();

        GoToLapMarkersViewModel = goToLapMarkersViewModel;
        GoToCustomMarkersViewModel = goToUserMarkersViewModel;
        GoToExactSettingViewModel = goToExactSettingViewModel;

        // The children must be assigned before this call because it dereferences them; no
        // container is set yet, so each child receives a null session until the next line finds
        // one.
        SyncPrimarySession();
        // Picks up the active display's container, which re-syncs the primary session through the
        // property setter, and builds the first mapping instance.
        SyncActiveDisplayCompositeSessionContainerAndXAxisMapping();

        SubscribeToActiveDisplayManagerEvents();
        SubscribeToCloseWindowEventHandler();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Holds every GoToSelection value, ordered by underlying numeric value as Enum.GetValues
    /// returns them.
    /// </summary>
    public ObservableCollection<GoToSelection> GoToOptions { get; } =
        new((Enum.GetValues(typeof(GoToSelection))).Cast<GoToSelection>());

    /// <summary>
    /// Raised with this object as sender whenever any of the three children asks to close.
    /// </summary>
    public event EventHandler OnCloseRequested;

    public string Title => Resources.GoToWindowTitle;

    public IGoToLapMarkersViewModel GoToLapMarkersViewModel { get; }

    public IGoToCustomMarkersViewModel GoToCustomMarkersViewModel { get; }

    public IGoToExactSettingViewModel GoToExactSettingViewModel { get; }

    public GoToSelection SelectedOption
    {
        get => selectedOption;
        set => SetProperty(ref selectedOption, value);
    }

    public ICompositeSessionContainerController ActiveCompositeSessionContainer
    {
        get => activeSessionContainer;
        set
        {
            // Detaches from the outgoing container before the field is overwritten; done
            // afterwards, the old container would keep calling into this object.
            UnsubscribeFromCompositeSessionContainerEvents();
            SetProperty(ref activeSessionContainer, value);
            // A null container stops here, so the children keep the container and session they
            // last received and no container handlers are attached.
            if (value == null)
            {
                return;
            }
            // Children get the new container first, then its primary session, and the new
            // container's events are attached last.
            SyncCompositeSessionContainer();
            SyncPrimarySession();
            SubscribeToCompositeSessionContainerEvents();
        }
    }

    #endregion

    #region Member Functions

    /// <summary>
    /// Detaches every handler this object attached to the children, the display manager, the
    /// current container and the active display, then disposes the signal subscription.
    /// </summary>
    protected override void OnDisposeManagedResources()
    {
        base.OnDisposeManagedResources();
        UnsubscribeFromCloseWindowEventHandler();
        UnsubscribeToActiveDisplayManagerEvents();
        UnsubscribeFromCompositeSessionContainerEvents();
        UnsubscribeFromActiveDisplayViewModelEvents();
        disposables.Dispose();
    }

    #endregion

    #region Signal Handlers

    private void SubscribeToSignals()
    {
        disposables.AddSubscription<XAxisMappingChanged>(signalBus, HandleXAxisMappingChanged);
    }

    /// <summary>
    /// The payload is not read; the active display's current adapter is compared by reference, and
    /// if it is the same instance nothing is rebuilt.
    /// </summary>
    private void HandleXAxisMappingChanged(XAxisMappingChanged payload)
    {
        IXAxisMappingAdapter newMapping = activeDisplayManager.GetActiveDisplayXAxisMappingAdapter();
        if (newMapping == xAxisMappingAdapter)
        {
            return;
        }

        xAxisMappingAdapter = newMapping;
        SyncMappingInstance();
    }

    /// <summary>
    /// Builds one mapping instance from the current adapter and container and gives that same
    /// instance to all three children; with no adapter it returns, and the children keep their
    /// previous instance.
    /// </summary>
    private void SyncMappingInstance()
    {
        if (xAxisMappingAdapter == null)
        {
            return;
        }

        IXAxisMappingInstance mapping =
            xAxisMappingsController.GetXAxisMappingInstanceFor(xAxisMappingAdapter, ActiveCompositeSessionContainer);

        GoToCustomMarkersViewModel.XAxisMappingInstance = mapping;
        GoToLapMarkersViewModel.XAxisMappingInstance = mapping;
        GoToExactSettingViewModel.XAxisMappingInstance = mapping;
    }

    #endregion

    #region CompositeSessionContainer Event Handlers

    private void SubscribeToCompositeSessionContainerEvents()
    {
        if (ActiveCompositeSessionContainer == null)
        {
            return;
        }

        ActiveCompositeSessionContainer.PrimaryCompositeSessionChanged += HandleCompositeSessionContainerControllerPrimarySessionChanged;
        ActiveCompositeSessionContainer.CompositeSessionRemoved += HandleCompositeSessionContainerControllerSessionRemoved;
    }

    /// <summary>
    /// Reads the property, so it has to run while the field still holds the old container, as the
    /// setter ensures.
    /// </summary>
    private void UnsubscribeFromCompositeSessionContainerEvents()
    {
        if (ActiveCompositeSessionContainer == null)
        {
            return;
        }
        
        ActiveCompositeSessionContainer.PrimaryCompositeSessionChanged -= HandleCompositeSessionContainerControllerPrimarySessionChanged;
        ActiveCompositeSessionContainer.CompositeSessionRemoved -= HandleCompositeSessionContainerControllerSessionRemoved;
    }

    private void HandleCompositeSessionContainerControllerPrimarySessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
    {
        SyncPrimarySession();
    }

    /// <summary>
    /// All three children hold the same session from SyncPrimarySession, so the custom-markers
    /// child's key stands for all of them; removing some other session leaves them untouched, while
    /// removing the shown one clears all three.
    /// </summary>
    private void HandleCompositeSessionContainerControllerSessionRemoved(object sender, CompositeSessionRemovedEventArgs e)
    {
        var compositeSessionToBeRemoved = e.CompositeSessionKey;
        if (compositeSessionToBeRemoved !=  GoToCustomMarkersViewModel.Session?.Key)
        {
            return;
        }
        
        GoToCustomMarkersViewModel.Session = null;
        GoToLapMarkersViewModel.Session = null;
        GoToExactSettingViewModel.Session = null;
    }

    /// <summary>
    /// With no container, every child receives a null session.
    /// </summary>
    private void SyncPrimarySession()
    {
        ICompositeSessionController primarySession = ActiveCompositeSessionContainer?.PrimaryCompositeSession;
        GoToCustomMarkersViewModel.Session = primarySession;
        GoToLapMarkersViewModel.Session = primarySession;
        GoToExactSettingViewModel.Session = primarySession;
    }
    
    private void SyncCompositeSessionContainer()
    {
        GoToCustomMarkersViewModel.ActiveCompositeSessionContainer = ActiveCompositeSessionContainer;
        GoToLapMarkersViewModel.ActiveCompositeSessionContainer = ActiveCompositeSessionContainer;
        GoToExactSettingViewModel.ActiveCompositeSessionContainer = ActiveCompositeSessionContainer;
    }

    #endregion

    #region Event Handlers

    private void SubscribeToCloseWindowEventHandler()
    {
        GoToCustomMarkersViewModel.OnCloseRequested += HandleOnCloseRequested;
        GoToLapMarkersViewModel.OnCloseRequested += HandleOnCloseRequested;
        GoToExactSettingViewModel.OnCloseRequested += HandleOnCloseRequested;
    }

    private void UnsubscribeFromCloseWindowEventHandler()
    {
        GoToCustomMarkersViewModel.OnCloseRequested -= HandleOnCloseRequested;
        GoToLapMarkersViewModel.OnCloseRequested -= HandleOnCloseRequested;
        GoToExactSettingViewModel.OnCloseRequested -= HandleOnCloseRequested;
    }

    /// <summary>
    /// The child's sender is replaced by this object, so listeners always see the window view
    /// model.
    /// </summary>
    private void HandleOnCloseRequested(object? sender, EventArgs e)
    {
        OnCloseRequested?.Invoke(this, EventArgs.Empty);
    }
    
    #endregion

    #region Active Display Manager Functions

    /// <summary>
    /// Runs once from the constructor and again on every active-display change.
    /// </summary>
    private void SyncActiveDisplayCompositeSessionContainerAndXAxisMapping()
    {
        UnsubscribeFromActiveDisplayViewModelEvents();
        activeDisplay = activeDisplayManager.GetActiveDisplay();
        // The previous display's handler is detached above, so changes from earlier displays no
        // longer arrive. The key check in the handler still filters out any other sender.
        SubscribeToActiveDisplayViewModelEvents();
        // When the new display has no container, the previous container stays active instead of
        // being cleared.
        ICompositeSessionContainerController compositeSessionContainerController = activeDisplay?.CompositeSessionContainerController;
        if (compositeSessionContainerController != null)
        {
            ActiveCompositeSessionContainer = compositeSessionContainerController;
        }

        // The adapter is re-read every time, even if unchanged, so the mapping instance is rebuilt
        // for a container that may have changed.
        xAxisMappingAdapter = activeDisplayManager.GetActiveDisplayXAxisMappingAdapter();
        SyncMappingInstance();
    }
    
    private void SubscribeToActiveDisplayManagerEvents()
    {
        activeDisplayManager.ActiveDisplayChanged += HandleActiveDisplayChanged;
    }

    private void UnsubscribeToActiveDisplayManagerEvents()
    {
        activeDisplayManager.ActiveDisplayChanged -= HandleActiveDisplayChanged;
    }

    private void HandleActiveDisplayChanged(object sender, ScopeIdentityEventArgs e)
    {
        SyncActiveDisplayCompositeSessionContainerAndXAxisMapping();
    }

    /// <summary>
    /// The key check ignores events from any display that is no longer active; unlike the
    /// active-display sync, a null container is assigned as-is, and the setter then detaches and
    /// returns.
    /// </summary>
    private void HandleActiveDisplayCompositeSessionContainerChanged(object sender, EventArgs e)
    {
        if (((IDisplayViewModel)sender).Key != activeDisplay?.Key)
        {
            return;
        }

        ActiveCompositeSessionContainer = activeDisplay?.CompositeSessionContainerController;
        SyncMappingInstance();
    }

    private void SubscribeToActiveDisplayViewModelEvents()
    {
        if (activeDisplay == null)
        {
            return;
        }

        activeDisplay.CompositeSessionContainerChanged += HandleActiveDisplayCompositeSessionContainerChanged;
    }

    private void UnsubscribeFromActiveDisplayViewModelEvents()
    {
        if (activeDisplay == null)
        {
            return;
        }

        activeDisplay.CompositeSessionContainerChanged -= HandleActiveDisplayCompositeSessionContainerChanged;
    }

    #endregion
}
