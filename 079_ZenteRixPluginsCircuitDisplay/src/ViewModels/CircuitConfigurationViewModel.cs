/*
 * Exposes circuit display settings as bindable properties. Each setter passes a changed value on
 * to the circuit configuration service, and LoadConfiguration copies stored values back into the
 * fields. The constructor order matters: it creates the command and the container collection,
 * builds the X-axis mapping list, attaches service events and signal bus subscriptions, copies
 * session containers that are already loaded, reads the circuit list and then calls the base
 * Initialise. Events from the session and circuit services refresh the parameter names and the
 * circuit list. Signals keep the container list, the mappings and the workbook-dependent
 * parameters current. All these hooks are released in OnDisposeManagedResources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.AxisMapping;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.Interfaces;
using ZenteRix.Plugins.CircuitDisplay.Models;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.AxisMapping;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AxisMapping;
using CircuitService = ZenteRix.Plugins.Circuit.Common.ICircuitService;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
    [SuppressMessage("ReSharper", "PossibleMultipleEnumeration")]
    internal sealed class CircuitConfigurationViewModel : ConfigurationViewModelBase
    {
        /// <summary>
        /// The mapping with this name is left out of the X-axis mappings offered for selection in
        /// GetXAxisMappings.
        /// </summary>
        private const string DefaultXAxisTimeMappingName = "Time";

        /// <summary>
        /// Raised as a property-changed name when a composite session loads or unloads, so bindings
        /// on this name read their value again; no property of this class has this name.
        /// </summary>
        private const string SelectedCompositeSessionParameterIdentifiersKey = "SelectedCompositeSessionParameterIdentifiers";

        /// <summary>
        /// Rotation bounds used by the Rotation setter: a value at or beyond either bound is
        /// reduced with the remainder operator, whose result keeps the sign of the value.
        /// </summary>
        private const int MinCircuitRotation = -360;
        private const int MaxCircuitRotation = 360;

        private readonly ICircuitConfigurationService circuitConfigurationService;
        private readonly CircuitService circuitService;
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider schedulerProvider;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly IWorkbookService workbookService;
        private readonly IXAxisMappingAdapterViewModelFactory xAxisMappingAdapterViewModelFactory;
        private readonly IXAxisMappingsController xAxisMappingsController;

        /// <summary>
        /// Holds the signal bus subscriptions made in SubscribeToSignals; it is disposed once in
        /// OnDisposeManagedResources.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private string carSpeedParameter;
        private string circuitsLocation;
        private string circuitsLocationParameter;
        private ObservableCollection<ICompositeSessionContainerController> compositeSessionContainers;

        private string eosParameter;
        private double gain;
        private string gLatParameter;
        /// <summary>
        /// Cache of the matched circuit; the GlobalCircuitDefinition getter overwrites it on every
        /// read, and the setter compares new values against it.
        /// </summary>
        private CircuitData globalCircuitDefinition;

        private bool invertCircuit;
        private bool isCircleShape;
        private bool isFigureOfEightShape;
        private bool isOpenShape;
        private double offset;
        private int rotation;

        private IXAxisMappingAdapterViewModel selectedXAxisMapping;

        /// <summary>
        /// CompositeSessionContainers must exist before SyncLoadedCompositeSessionContainers adds
        /// to it, and RefreshXAxisMappings must create XAxisMappings before any signal handler uses
        /// it. Because AllCircuits is assigned late, code that runs earlier must allow it to be
        /// null.
        /// </summary>
        public CircuitConfigurationViewModel(ISignalBus signalBus, ISessionService sessionService,
            CircuitService circuitService, IWorkbookService workbookService, IDialogProvider dialogProvider,
            ICircuitConfigurationService circuitConfigurationService, IDispatcherSchedulerProvider schedulerProvider,
            IXAxisMappingsController xAxisMappingsController,
            IXAxisMappingAdapterViewModelFactory xAxisMappingAdapterViewModelFactory, IConfigurationService configurationService) : base(configurationService)
        {
            this.signalBus = signalBus;
            this.sessionService = sessionService;
            this.circuitService = circuitService;
            this.workbookService = workbookService;
            this.dialogProvider = dialogProvider;
            this.circuitConfigurationService = circuitConfigurationService;
            this.schedulerProvider = schedulerProvider;
            this.xAxisMappingsController = xAxisMappingsController;
            this.xAxisMappingAdapterViewModelFactory = xAxisMappingAdapterViewModelFactory;

            SelectCircuitsLocationCommand = new DelegateCommand(SelectCircuitsLocation);
            CompositeSessionContainers = new ObservableCollection<ICompositeSessionContainerController>();
            RefreshXAxisMappings();
            SubscribeToEvents();
            SubscribeToSignals();
            SyncLoadedCompositeSessionContainers();
            AllCircuits = circuitService.GetCircuits();
            ChangeCircuitShapeType = new DelegateCommand(HandleChangeCircuitShapeType);

            Initialise();
        }

        public IList<CircuitData> AllCircuits { get; private set; }

        public IEnumerable<string> AvailableParameterNames
        {
            // Gathers the parameters of every loaded container, keeps each identifier once and
            // sorts them with the default string comparer; the list is rebuilt on each read and
            // refreshed through HandleSessionServiceParametersChanged.
            get { return sessionService.CompositeSessionContainerControllers.SelectMany(s => s.Parameters).Select(p => p.Identifier).Distinct().OrderBy(s => s); }
        }

        public string CarSpeedParameter
        {
            get { return carSpeedParameter; }
            // SetProperty returns true only when the value changed, so the service is written only
            // then; the extra notification after it is raised even for an unchanged value.
            set
            {
                if (SetProperty(ref carSpeedParameter, value))
                {
                    circuitConfigurationService.SetCarSpeedParameter(carSpeedParameter);
                }
                NotifyPropertyChanged(nameof(CarSpeedParameter));
            }
        }

        public ICommand ChangeCircuitShapeType { get; set; }

        public string CircuitsLocation
        {
            get { return circuitsLocation; }
            set
            {
                if (SetProperty(ref circuitsLocation, value))
                {
                    circuitConfigurationService.SetCircuitsPath(circuitsLocation);
                }
                NotifyPropertyChanged(nameof(CircuitsLocation));
            }
        }

        public string CircuitsLocationParameter
        {
            get { return circuitsLocationParameter; }
            set
            {
                if (SetProperty(ref circuitsLocationParameter, value))
                {
                    circuitConfigurationService.SetCircuitsLocationParameter(circuitsLocationParameter);
                }
                NotifyPropertyChanged(nameof(CircuitsLocationParameter));
            }
        }

        public ObservableCollection<ICompositeSessionContainerController> CompositeSessionContainers
        {
            get { return compositeSessionContainers; }
            private set { SetProperty(ref compositeSessionContainers, value); }
        }

        public string EosParameter
        {
            get { return eosParameter; }
            set
            {
                if (SetProperty(ref eosParameter, value))
                {
                    circuitConfigurationService.SetEosParameter(eosParameter);
                }
                NotifyPropertyChanged(nameof(EosParameter));
            }
        }

        /// <summary>
        /// Unlike the string and bool settings, Gain and Offset rely only on SetProperty for
        /// notification, so assigning an unchanged value raises nothing.
        /// </summary>
        public double Gain
        {
            get { return gain; }
            set
            {
                if (SetProperty(ref gain, value))
                {
                    circuitConfigurationService.SetCircuitGain(value);
                }
            }
        }

        public string GLatParameter
        {
            get { return gLatParameter; }
            set
            {
                if (SetProperty(ref gLatParameter, value))
                {
                    circuitConfigurationService.SetGLatParameter(gLatParameter);
                }
                NotifyPropertyChanged(nameof(GLatParameter));
            }
        }

        public CircuitData GlobalCircuitDefinition
        {
            // Matches the stored display name against AllCircuits on each read. When no circuit
            // has that name, it returns CircuitData.Auto while the cached field stays null.
            get
            {
                var circuitSetting = circuitConfigurationService.GetGlobalCircuitDefinition();
                globalCircuitDefinition = AllCircuits.FirstOrDefault(c => c.DisplayName == circuitSetting);
                return globalCircuitDefinition ?? CircuitData.Auto;
            }
            set
            {
                // Compares against the cache left by the last getter read or LoadConfiguration; a
                // null value is stored as "Auto".
                if (globalCircuitDefinition != value)
                {
                    globalCircuitDefinition = value;
                    circuitConfigurationService.SetGlobalCircuitDefinition(globalCircuitDefinition?.DisplayName ?? "Auto");
                }
                NotifyPropertyChanged(nameof(GlobalCircuitDefinition));
            }
        }

        public bool InvertCircuit
        {
            get { return invertCircuit; }
            set
            {
                if (SetProperty(ref invertCircuit, value))
                {
                    circuitConfigurationService.SetInvertCircuit(invertCircuit);
                }
                NotifyPropertyChanged(nameof(InvertCircuit));
            }
        }

        /// <summary>
        /// The three shape flags only hold the selection; nothing is persisted until the
        /// ChangeCircuitShapeType command runs HandleChangeCircuitShapeType.
        /// </summary>
        public bool IsCircleShape
        {
            get { return isCircleShape; }
            set { SetProperty(ref isCircleShape, value); }
        }

        public bool IsFigureOfEightShape
        {
            get { return isFigureOfEightShape; }
            set { SetProperty(ref isFigureOfEightShape, value); }
        }

        public bool IsOpenShape
        {
            get { return isOpenShape; }
            set { SetProperty(ref isOpenShape, value); }
        }

        public double Offset
        {
            get { return offset; }
            set
            {
                if (SetProperty(ref offset, value))
                {
                    circuitConfigurationService.SetCircuitOffset(value);
                }
            }
        }

        public int Rotation
        {
            get { return rotation; }
            // Examples: 450 becomes 450 % 360 = 90, -400 becomes -400 % -360 = -40, and both 360
            // and -360 become 0, so the stored value always lies strictly between the bounds.
            set
            {
                if (value <= MinCircuitRotation)
                {
                    value %= MinCircuitRotation;
                }

                if (value >= MaxCircuitRotation)
                {
                    value %= MaxCircuitRotation;
                }

                if (SetProperty(ref rotation, value))
                {
                    circuitConfigurationService.SetCircuitRotation(value);
                }
            }
        }

        public ICommand SelectCircuitsLocationCommand { get; private set; }

        public IXAxisMappingAdapterViewModel SelectedXAxisMapping
        {
            get { return selectedXAxisMapping; }
            // Always notifies and always writes the mapping name to the circuit service, including
            // null when the selection is cleared.
            set
            {
                selectedXAxisMapping = value;
                circuitService.WorkbookXAxisMappingName = value?.Name;
                NotifyPropertyChanged(nameof(SelectedXAxisMapping));
            }
        }

        public IDeferredNotificationObservableCollection<IXAxisMappingAdapterViewModel> XAxisMappings { get; private set; }

        /// <summary>
        /// Writes the backing fields directly rather than through the setters, so loading never
        /// writes values back to the service. The shape flags are the exception and go through
        /// their property setters. The rotation read here is not reduced to the bounds.
        /// </summary>
        protected override void LoadConfiguration()
        {
            circuitsLocation = circuitService.CircuitsLocation;
            circuitsLocationParameter = circuitConfigurationService.GetCircuitsLocationParameter();
            carSpeedParameter = circuitConfigurationService.GetCarSpeedParameter();
            eosParameter = circuitConfigurationService.GetEosParameter();
            gLatParameter = circuitConfigurationService.GetGLatParameter();
            invertCircuit = circuitConfigurationService.GetInvertCircuit();

            // The lookup runs before any null check on AllCircuits, so it allows a null list; when
            // no circuit matches, the field is left null and the getter returns CircuitData.Auto.
            var circuitSetting = circuitConfigurationService.GetGlobalCircuitDefinition();
            globalCircuitDefinition = AllCircuits?.FirstOrDefault(c => c.DisplayName == circuitSetting);
            UpdateCircuitShapeRadioButtons();
            rotation = circuitConfigurationService.GetCircuitRotation();
            gain = circuitConfigurationService.GetCircuitGain();
            offset = circuitConfigurationService.GetCircuitOffset();

            // Notifications are raised only after every field is assigned, so bindings never see a
            // partly loaded state.
            NotifyPropertyChanged(nameof(CircuitsLocation));
            NotifyPropertyChanged(nameof(CircuitsLocationParameter));
            NotifyPropertyChanged(nameof(CarSpeedParameter));
            NotifyPropertyChanged(nameof(EosParameter));
            NotifyPropertyChanged(nameof(GLatParameter));
            NotifyPropertyChanged(nameof(GlobalCircuitDefinition));
            NotifyPropertyChanged(nameof(InvertCircuit));
            NotifyPropertyChanged(nameof(Rotation));
            NotifyPropertyChanged(nameof(Gain));
            NotifyPropertyChanged(nameof(Offset));
        }

        /// <summary>
        /// Undoes the event handlers attached in SubscribeToEvents, then disposes the signal
        /// subscriptions before the base class cleans up.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            XAxisMappings.CollectionChanged -= HandleXAxisMappingsCollectionChanged;
            sessionService.CompositeSessionLoaded -= HandleCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded -= HandleCompositeSessionUnloaded;
            sessionService.CompositeSessionParametersChanged -= HandleSessionServiceParametersChanged;
            circuitService.CircuitChanged -= HandleCircuitChanged;
            circuitService.CircuitCollectionChanged -= HandleCircuitCollectionChanged;
            disposables.Dispose();

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// A null name falls back to the current workbook's global mapping name. A null or empty
        /// result, or a name not in XAxisMappings, gives null, which clears the selection.
        /// </summary>
        private IXAxisMappingAdapterViewModel GetSelectedXAxisMappingViewModel(string selectedMappingName)
        {
            if (selectedMappingName == null)
            {
                selectedMappingName = workbookService.CurrentWorkbook.GlobalXAxisMappingName;
            }
            return string.IsNullOrEmpty(selectedMappingName) ? null : XAxisMappings.FirstOrDefault(item => item.Name == selectedMappingName);
        }

        /// <summary>
        /// Wraps the controller's mappings, minus the "Time" mapping, in a notifying collection. It
        /// then projects that into view models created by the factory, using the dispatcher
        /// scheduler provider.
        /// </summary>
        private static NotifyingViewModelsCollection<IXAxisMappingAdapter, IXAxisMappingAdapterViewModel> GetXAxisMappings(
            IXAxisMappingsController xAxisMappingsController,
            IDispatcherSchedulerProvider schedulerProvider,
            IXAxisMappingAdapterViewModelFactory xAxisMappingAdapterViewModelFactory)
        {
            return new NotifyingViewModelsCollection<IXAxisMappingAdapter, IXAxisMappingAdapterViewModel>(
                new NotifyingCollection<IXAxisMappingAdapter>(
                    xAxisMappingsController.XAxisMappings.Where(x => x.Name != DefaultXAxisTimeMappingName)), schedulerProvider, xAxisMappingAdapterViewModelFactory.Create);
        }

        /// <summary>
        /// Persists the first flag that is set, checked in the order circle, figure of eight, open;
        /// when no flag is set, nothing is written.
        /// </summary>
        private void HandleChangeCircuitShapeType()
        {
            if (IsCircleShape)
            {
                circuitConfigurationService.SetCircuitShape(CircuitShapes.Circle);
                return;
            }
            if (IsFigureOfEightShape)
            {
                circuitConfigurationService.SetCircuitShape(CircuitShapes.FigureOfEight);
                return;
            }
            if (IsOpenShape)
            {
                circuitConfigurationService.SetCircuitShape(CircuitShapes.Open);
            }
        }

        /// <summary>
        /// Reloads the circuit list and raises GlobalCircuitDefinition, so its getter matches the
        /// stored name against the new list.
        /// </summary>
        private void HandleCircuitChanged(object sender, CircuitData e)
        {
            AllCircuits = circuitService.GetCircuits();
            NotifyPropertyChanged(nameof(GlobalCircuitDefinition));
            NotifyPropertyChanged(nameof(AllCircuits));
        }

        /// <summary>
        /// Does the same reload as HandleCircuitChanged when the collection itself changes.
        /// </summary>
        private void HandleCircuitCollectionChanged(object sender, EventArgs e)
        {
            AllCircuits = circuitService.GetCircuits();
            NotifyPropertyChanged(nameof(GlobalCircuitDefinition));
            NotifyPropertyChanged(nameof(AllCircuits));
        }

        /// <summary>
        /// Signals may arrive on another thread, so the add is scheduled on the dispatcher
        /// scheduler; no duplicate check is made against containers added earlier.
        /// </summary>
        private void HandleCompositeSessionContainerAdded(CompositeSessionContainerAdded payload)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () => CompositeSessionContainers.Add(payload.Data.CompositeSessionContainer));
        }

        /// <summary>
        /// Runs on the dispatcher scheduler; it removes the first container whose
        /// InstanceIdentifier matches, searching a ToList snapshot, and does nothing when none
        /// matches.
        /// </summary>
        private void HandleCompositeSessionContainerRemoved(CompositeSessionContainerRemoved payload)
        {
            Scheduler.Schedule(schedulerProvider.Dispatcher, () =>
            {
                if (CompositeSessionContainers.Any(x => x.InstanceIdentifier == payload.Data.InstanceIdentifier))
                {
                    CompositeSessionContainers.Remove(CompositeSessionContainers.ToList().FirstOrDefault(
                        x => x.InstanceIdentifier == payload.Data.InstanceIdentifier));
                }
            });
        }

        private void HandleCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            NotifyPropertyChanged(SelectedCompositeSessionParameterIdentifiersKey);
        }

        private void HandleCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs e)
        {
            NotifyPropertyChanged(SelectedCompositeSessionParameterIdentifiersKey);
        }

        /// <summary>
        /// AvailableParameterNames is computed on each read, so raising the notification is enough
        /// to refresh it.
        /// </summary>
        private void HandleSessionServiceParametersChanged(object sender, CompositeSessionControllerEventArgs compositeSessionControllerEventArgs)
        {
            NotifyPropertyChanged(nameof(AvailableParameterNames));
        }

        /// <summary>
        /// Clears the selection before the list, which also writes a null mapping name to the
        /// circuit service. The two parameters then go through their setters, which persist a
        /// changed value and always notify.
        /// </summary>
        private void HandleWorkbookLoaded(WorkbookLoaded payload)
        {
            SelectedXAxisMapping = null;
            XAxisMappings.Clear();

            CarSpeedParameter = circuitConfigurationService.GetCarSpeedParameter();
            GLatParameter = circuitConfigurationService.GetGLatParameter();
        }

        /// <summary>
        /// On an add, the first new item becomes the selected mapping.
        /// </summary>
        private void HandleXAxisMappingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (eventArgs.Action == NotifyCollectionChangedAction.Add && eventArgs.NewItems.Count >= 1)
            {
                SelectedXAxisMapping = (IXAxisMappingAdapterViewModel) eventArgs.NewItems[0];
            }
        }

        private void HandleXAxisMappingsUpdated(XAxisMappingsUpdated signal)
        {
            RefreshXAxisMappings();
        }

        /// <summary>
        /// The name to keep is the current selection, then the circuit service's workbook mapping
        /// name, then the first mapping in the new list. A null name then falls back in
        /// GetSelectedXAxisMappingViewModel to the workbook's global mapping name.
        /// </summary>
        private void RefreshXAxisMappings()
        {
            var xAxisMappings = GetXAxisMappings(xAxisMappingsController, schedulerProvider, xAxisMappingAdapterViewModelFactory);
            var selectedXAxisMappingName = SelectedXAxisMapping?.Name ?? circuitService.WorkbookXAxisMappingName ?? xAxisMappings.FirstOrDefault()?.Name;

            // Created only on the first call from the constructor; later calls refill the same
            // instance, so existing bindings keep working.
            if (XAxisMappings == null) XAxisMappings = new DeferredNotificationObservableCollection<IXAxisMappingAdapterViewModel>();
            XAxisMappings.ClearAndAddRange(xAxisMappings);

            // Selects by name again, so a mapping that no longer exists leaves the selection null.
            SelectedXAxisMapping = GetSelectedXAxisMappingViewModel(selectedXAxisMappingName);
        }

        /// <summary>
        /// Opens a folder browser at the current location; a null or empty result, such as from a
        /// cancelled dialog, keeps the existing path. A chosen path goes through the
        /// CircuitsLocation setter, which persists it.
        /// </summary>
        private void SelectCircuitsLocation()
        {
            var newLocation = dialogProvider.ShowFolderBrowserDialog(circuitsLocation);
            if (!string.IsNullOrEmpty(newLocation))
            {
                CircuitsLocation = newLocation;
            }
        }

        private void SubscribeToEvents()
        {
            sessionService.CompositeSessionLoaded += HandleCompositeSessionLoaded;
            sessionService.CompositeSessionUnloaded += HandleCompositeSessionUnloaded;
            sessionService.CompositeSessionParametersChanged += HandleSessionServiceParametersChanged;
            circuitService.CircuitChanged += HandleCircuitChanged;
            circuitService.CircuitCollectionChanged += HandleCircuitCollectionChanged;
        }

        private void SubscribeToSignals()
        {
            // Each subscription goes into disposables, and AddSubscription returns that
            // collection, which allows the chaining.
            disposables
                .AddSubscription(signalBus, (Action<XAxisMappingsUpdated>) HandleXAxisMappingsUpdated)
                .AddSubscription(signalBus, (Action<CompositeSessionContainerAdded>) HandleCompositeSessionContainerAdded)
                .AddSubscription(signalBus, (Action<WorkbookLoaded>) HandleWorkbookLoaded)
                .AddSubscription(signalBus, (Action<CompositeSessionContainerRemoved>) HandleCompositeSessionContainerRemoved);
        }

        /// <summary>
        /// Copies the containers loaded before this view model existed; later ones arrive through
        /// the CompositeSessionContainerAdded signal.
        /// </summary>
        private void SyncLoadedCompositeSessionContainers()
        {
            foreach (var container in sessionService.CompositeSessionContainerControllers)
            {
                CompositeSessionContainers.Add(container);
            }
        }

        /// <summary>
        /// Sets exactly one flag for each known shape; any other value leaves all three flags
        /// unchanged.
        /// </summary>
        private void UpdateCircuitShapeRadioButtons()
        {
            var circuitShape = circuitConfigurationService.GetCircuitShape();
            switch (circuitShape)
            {
                case CircuitShapes.Circle:
                    IsCircleShape = true;
                    IsFigureOfEightShape = false;
                    IsOpenShape = false;
                    break;
                case CircuitShapes.FigureOfEight:
                    IsCircleShape = false;
                    IsFigureOfEightShape = true;
                    IsOpenShape = false;
                    break;
                case CircuitShapes.Open:
                    IsCircleShape = false;
                    IsFigureOfEightShape = false;
                    IsOpenShape = true;
                    break;
            }
        }
    }
}
