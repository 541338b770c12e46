/*
 * Backs the distance-mode configuration panel. It keeps a list of composite session containers,
 * filled from the session service at construction and then kept in step with container added and
 * removed signals from the signal bus. The first container seen becomes the selection. Running
 * PopulateParameterList gathers the sorted, distinct parameter identifiers of the selected
 * container's sessions. The DistanceParameterName setter accepts only names in that list and
 * writes them through to the mapping. Disposal detaches every subscription and announces removal
 * of this configuration under a scope identity made for each instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Signals;
using System.Reactive.Disposables;

namespace ZenteRix.Plugins.DistanceModeMapping;

internal sealed class ConfigurationViewModel : ViewModelBase, IConfigurationViewModel
{
    /// <summary>
    /// Raised as a property name when sessions load or unload so bindings re-read the parameter
    /// list; it must stay equal to the SelectedCompositeSessionParameterIdentifiers property name.
    /// </summary>
    private const string SelectedCompositeSessionParameterIdentifiersKey = "SelectedCompositeSessionParameterIdentifiers";
    private readonly IDistanceModeMapping distanceModeMapping;
    /// <summary>
    /// A new GUID per instance keeps the identity unique; it is used only in the removal signal
    /// sent on disposal.
    /// </summary>
    private readonly IScopeIdentity distanceModeMappingConfigurationScopeIdentity;
    private readonly IDispatcherSchedulerProvider schedulerProvider;
    private readonly ISessionService sessionService;
    private readonly ISignalBus signalBus;
    /// <summary>
    /// Collects the signal-bus subscriptions so one Dispose call ends them all.
    /// </summary>
    private readonly CompositeDisposable disposables = new CompositeDisposable();
    private ObservableCollection<ICompositeSessionContainerController> compositeSessionContainers;
    private ICompositeSessionContainerController selectedCompositeSession;

    public ConfigurationViewModel(
        IDistanceModeMapping distanceModeMapping,
        ISessionService sessionService,
        IDispatcherSchedulerProvider schedulerProvider,
        ISignalBus signalBus)
    {
        this.distanceModeMapping = distanceModeMapping;
        this.sessionService = sessionService;
        this.schedulerProvider = schedulerProvider;
        this.signalBus = signalBus;

        // Subscriptions are made before CompositeSessionContainers exists; the signal handlers
        // touch that collection only inside actions scheduled on the dispatcher.
        this.SubscribeToEvents();

        this.distanceModeMappingConfigurationScopeIdentity = new ScopeIdentity(
            "DistanceModeMappingConfiguration_" + Guid.NewGuid())
        {
            TypeName = "DistanceModeMappingConfiguration"
        };

        this.CompositeSessionContainers = new ObservableCollection<ICompositeSessionContainerController>();

        this.PopulateParameterList = new DelegateCommand(this.PopulateParameterListExecuted);

        // Containers loaded before this view model was created do not raise an added signal, so
        // they are copied in here.
        this.SyncLoadedCompositeSessionContainers();

        // When DistanceModeMapping constructs this view model, its parameter inputs are not yet
        // assigned, so the name added here is the mapping's default name. The setter's membership
        // check then accepts that name until the list is populated.
        this.SelectedCompositeSessionParameterIdentifiers = new DeferredNotificationObservableCollection<string>();
        this.SelectedCompositeSessionParameterIdentifiers.Add(this.DistanceParameterName);
    }



    public ObservableCollection<ICompositeSessionContainerController> CompositeSessionContainers
    {
        get => this.compositeSessionContainers;
        private set
        {
            this.compositeSessionContainers = value;
            this.NotifyPropertyChanged(nameof(this.CompositeSessionContainers));
        }
    }

    /// <summary>
    /// Reads and writes straight through to the mapping; this view model keeps no copy of its own.
    /// </summary>
    public string DistanceParameterName
    {
        get => this.distanceModeMapping.DistanceParameterName!;
        set
        {
            // Null or empty input, an unchanged name, and names absent from the parameter list are
            // all ignored silently. For example, with the list {"a","b"}, setting "c" changes
            // nothing and raises no notification.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            if (this.distanceModeMapping.DistanceParameterName == value)
            {
                return;
            }

            if (this.SelectedCompositeSessionParameterIdentifiers.All(p => p != value))
            {
                return;
            }

            // The mapping's setter also saves the name through its configuration service and
            // raises ConfigurationChanged.
            this.distanceModeMapping.DistanceParameterName = value;
            this.NotifyPropertyChanged(nameof(this.DistanceParameterName));
            // Tells other bus listeners that x-axis mappings have changed, after the new name is
            // in place.
            this.signalBus.Send(new XAxisMappingsUpdated());
        }
    }

    /// <summary>
    /// Plain auto-property with no change notification; ConfigurationView.ChangeSelectionState sets
    /// it.
    /// </summary>
    public bool IsSelected { get; set; }

    public DelegateCommand PopulateParameterList { get; }

    public ICompositeSessionContainerController SelectedCompositeSession
    {
        get => this.selectedCompositeSession;
        set
        {
            this.selectedCompositeSession = value;
            this.NotifyPropertyChanged(nameof(this.SelectedCompositeSession));
        }
    }

    /// <summary>
    /// Assigned only in the constructor; the contents are swapped through ClearAndAddRange.
    /// </summary>
    public IDeferredNotificationObservableCollection<string> SelectedCompositeSessionParameterIdentifiers { get; private set; }

    /// <summary>
    /// Does nothing when no container is selected.
    /// </summary>
    public void PopulateParameterListExecuted()
    {
        if (this.SelectedCompositeSession == null)
        {
            return;
        }

        this.UpdateParameterList(this.SelectedCompositeSession);
    }

    /// <summary>
    /// Detaches the session events added in SubscribeToEvents and ends the bus subscriptions, then
    /// announces removal under this instance's scope identity.
    /// </summary>
    protected override void OnDisposeManagedResources()
    {
        this.sessionService.CompositeSessionLoaded -= this.HandleCompositeSessionLoaded;
        this.sessionService.CompositeSessionUnloaded -= this.HandleCompositeSessionUnloaded;
        this.disposables.Dispose();
        this.signalBus.Send(new XAxisMappingRemoved(this.distanceModeMappingConfigurationScopeIdentity));
        base.OnDisposeManagedResources();
    }

    private void HandleCompositeSessionContainerAdded(CompositeSessionContainerAdded payload)
    {
        // Changes to the bound collection run on the dispatcher scheduler, not on the thread that
        // delivered the signal.
        Scheduler.Schedule(this.schedulerProvider.Dispatcher, () =>
        {
            this.CompositeSessionContainers.Add(payload.Data.CompositeSessionContainer);

            // Only the first container to arrive while nothing is selected becomes the selection;
            // later arrivals leave it unchanged.
            if (this.SelectedCompositeSession == null)
            {
                this.SelectedCompositeSession = payload.Data.CompositeSessionContainer;
            }
        });
    }

    private void HandleCompositeSessionContainerRemoved(CompositeSessionContainerRemoved payload)
    {
        Scheduler.Schedule(this.schedulerProvider.Dispatcher, () =>
        {
            // Containers are matched by InstanceIdentifier; a removal signal for a container not
            // in the list has no effect.
            if (this.CompositeSessionContainers.Any(x => x.InstanceIdentifier == payload.Data.InstanceIdentifier))
            {
                var compositeSessionContainerController = this.CompositeSessionContainers.FirstOrDefault(x => x.InstanceIdentifier == payload.Data.InstanceIdentifier);
                this.CompositeSessionContainers.Remove(compositeSessionContainerController);
            }
        });
    }

    /// <summary>
    /// Neither session handler changes the list; each only raises a change notification for the
    /// list's property name.
    /// </summary>
    private void HandleCompositeSessionLoaded(object? sender, CompositeSessionControllerEventArgs e)
    {
        this.NotifyPropertyChanged(SelectedCompositeSessionParameterIdentifiersKey);
    }

    private void HandleCompositeSessionUnloaded(object? sender, CompositeSessionRemovedEventArgs e)
    {
        this.NotifyPropertyChanged(SelectedCompositeSessionParameterIdentifiersKey);
    }

    private void SubscribeToEvents()
    {
        this.sessionService.CompositeSessionLoaded += this.HandleCompositeSessionLoaded;
        this.sessionService.CompositeSessionUnloaded += this.HandleCompositeSessionUnloaded;

        this.disposables
            .AddSubscription<CompositeSessionContainerAdded>(this.signalBus, this.HandleCompositeSessionContainerAdded)
            .AddSubscription<CompositeSessionContainerRemoved>(this.signalBus, this.HandleCompositeSessionContainerRemoved);
    }

    /// <summary>
    /// Selects the first copied container if there is one; with no loaded containers, the selection
    /// stays null.
    /// </summary>
    private void SyncLoadedCompositeSessionContainers()
    {
        foreach (var compositeSessionContainerController in this.sessionService.CompositeSessionContainerControllers)
        {
            this.CompositeSessionContainers.Add(compositeSessionContainerController);
        }

        if (this.CompositeSessionContainers.Any() && this.SelectedCompositeSession == null)
        {
            this.SelectedCompositeSession = this.CompositeSessionContainers.FirstOrDefault();
        }
    }

    /// <summary>
    /// Builds the union of parameter identifiers across every session in the container and sorts it
    /// with the default string comparer. For example, sessions with {"b","a"} and {"a","c"} give
    /// ["a","b","c"].
    /// </summary>
    private void UpdateParameterList(ICompositeSessionContainerController compositeSessionContainerController)
    {
        var distinctList = new HashSet<string>();
        foreach (var compositeSessionController in compositeSessionContainerController.CompositeSessions)
        {
            var parameterIdentifiers = compositeSessionController.GetParameterIdentifiers().ToList();

            foreach (var parameter in parameterIdentifiers)
            {
                if (!distinctList.Contains(parameter))
                {
                    distinctList.Add(parameter);
                }
            }
        }

        var orderedParameterIdentifiers = distinctList.OrderBy(s => s).ToList();

        // A non-empty result is applied on the dispatcher. An empty result is applied at once and
        // leaves only the current distance name, so the setter still accepts it.
        if (orderedParameterIdentifiers.Any())
        {
            Scheduler.Schedule(this.schedulerProvider.Dispatcher, () =>
            {
                this.SelectedCompositeSessionParameterIdentifiers.ClearAndAddRange(orderedParameterIdentifiers);
            });
        }
        else
        {
            this.SelectedCompositeSessionParameterIdentifiers.ClearAndAddRange(new List<string>() { this.DistanceParameterName });
        }
    }
}
