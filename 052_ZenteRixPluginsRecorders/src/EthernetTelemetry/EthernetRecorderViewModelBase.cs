/*
 * Presents an Ethernet recorder to WPF bindings, reading and writing each toggle and selection
 * property straight through to the IEthernetRecorder cast from the base Recorder, and raising
 * change notifications only when a value differs. Car and unit names are mirrored into two
 * observable collections, each guarded by its own lock. They are rebuilt when the recorder reports
 * changed car definitions or the base asks for a refresh, and changing the selected car reloads
 * the units and picks a default unit. A session details view model is seeded from the recorder,
 * and its edits, deletions and source changes are written back to it.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Recorders;
using ZenteRix.Plugins.Recorders.Common.SessionDetails;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
using ZenteRix.Plugins.Recorders.Properties;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry;

internal class EthernetRecorderViewModelBase : RecorderViewModelBase
{
    /// <summary>
    /// Used only by OpenUnitDefinitionConfigurationWindow to build and host the unit definition
    /// window.
    /// </summary>
    private readonly IViewFactory viewFactory;
    private readonly IViewRegistry viewRegistry;
    /// <summary>
    /// Backing cache for EthernetRecorder, filled on first access.
    /// </summary>
    private IEthernetRecorder? ethernetRecorder;
    /// <summary>
    /// Each lock is registered with WPF through EnableCollectionSynchronization, and every change
    /// to CarList or UnitList in this class takes the matching lock, so bindings coordinate their
    /// reads with changes made on other threads.
    /// </summary>
    private readonly object carListLock = new();
    private readonly object unitListLock = new();

    public ObservableCollection<string> CarList { get; } = new();
    public ObservableCollection<string> UnitList { get; } = new();

    public EthernetRecorderViewModelBase(ISignalBus signalBus, IRecorder recorder, IViewFactory viewFactory, IViewRegistry viewRegistry,
        ILogger logger, ISqlRaceConfigurationViewModel sqlRaceConfigurationViewModel, IDispatcherSchedulerProvider schedulerProvider)
        : base(signalBus, logger, recorder, sqlRaceConfigurationViewModel, schedulerProvider)
    {
        this.viewFactory = viewFactory;
        this.viewRegistry = viewRegistry;
        BindingOperations.EnableCollectionSynchronization(CarList, carListLock);
        BindingOperations.EnableCollectionSynchronization(UnitList, unitListLock);
        OpenUnitDefinitionConfigurationWindowCommand = new DelegateCommand(OpenUnitDefinitionConfigurationWindow);
        // Offers every SessionDetailsSource value except Ecu and starts from the source the
        // recorder currently uses; the constructor therefore needs Recorder to already be an
        // IEthernetRecorder.
        SessionDetailsViewModel = new SessionDetailsViewModel(EthernetRecorder.GetCurrentSessionDetailsSource(),
            Enum.GetValues<SessionDetailsSource>().Where(x => x != SessionDetailsSource.Ecu));
        SessionDetailsViewModel.UpdateSessionDetails(EthernetRecorder.GetSessionDetails());
        SessionDetailsViewModel.SessionDetailItemChanged += HandleSessionDetailItemChanged;
        SessionDetailsViewModel.SessionDetailDeleted += HandleSessionDetailItemDeleted;
        SessionDetailsViewModel.SessionDetailsSourceChanged += HandleSessionDetailsSourceChanged;
    }

    /// <summary>
    /// When the flag really changes, the SQL race configuration is saved before the recorder flag
    /// flips, and afterwards any session details modified in the grid are written to the recorder.
    /// </summary>
    public override bool AutoRecordEnabled
    {
        get => EthernetRecorder.AutoRecordEnabled;
        set
        {
            if (EthernetRecorder.AutoRecordEnabled != value)
            {
                SaveSqlRaceConfig();
                EthernetRecorder.AutoRecordEnabled = value;
                OnPropertyChanged(nameof(AutoRecordEnabled));
                UpdateModifiedSessionDetails();
            }
        }
    }

    public bool DataVersionsAvailable => EthernetRecorder.DataVersionsAvailable;

    /// <summary>
    /// Same write-through pattern as the other Enabled toggles: assigning the current value neither
    /// touches the recorder nor raises PropertyChanged.
    /// </summary>
    public bool DataVersionsEnabled
    {
        get => EthernetRecorder.DataVersionsEnabled;
        set
        {
            if (EthernetRecorder.DataVersionsEnabled != value)
            {
                EthernetRecorder.DataVersionsEnabled = value;
                OnPropertyChanged(nameof(DataVersionsEnabled));
            }
        }
    }

    /// <summary>
    /// The cast result is cached once it is non-null; the null-forgiving operator only silences the
    /// compiler, so a Recorder that is not an IEthernetRecorder leaves this null and each member
    /// access throws.
    /// </summary>
    public IEthernetRecorder EthernetRecorder => ethernetRecorder ??= (Recorder as IEthernetRecorder)!;

    public bool EventsAvailable => EthernetRecorder.EventsAvailable;

    public bool EventsEnabled
    {
        get => EthernetRecorder.EventsEnabled;
        set
        {
            if (EthernetRecorder.EventsEnabled != value)
            {
                EthernetRecorder.EventsEnabled = value;
                OnPropertyChanged(nameof(EventsEnabled));
            }
        }
    }
    public bool ExportConfigAsTextAvailable => EthernetRecorder.ExportConfigAsTextAvailable;
    public bool ExportConfigAsTextEnabled
    {
        get => EthernetRecorder.ExportConfigAsTextEnabled;
        set
        {
            if (EthernetRecorder.ExportConfigAsTextEnabled != value)
            {
                EthernetRecorder.ExportConfigAsTextEnabled = value;
                OnPropertyChanged(nameof(ExportConfigAsTextEnabled));
            }
        }
    }

    public bool ExportMFilesAvailable => EthernetRecorder.ExportMFilesAvailable;

    public bool ExportMFilesEnabled
    {
        get => EthernetRecorder.ExportMFilesEnabled;
        set
        {
            if (EthernetRecorder.ExportMFilesEnabled != value)
            {
                EthernetRecorder.ExportMFilesEnabled = value;
                OnPropertyChanged(nameof(ExportMFilesEnabled));
            }
        }
    }


    public ICommand OpenUnitDefinitionConfigurationWindowCommand { get; set; }
    public ICommand RefreshCarsCommand { get; set; }

    public bool RowDataAvailable => EthernetRecorder.RowDataAvailable;

    public bool RowDataEnabled
    {
        get => EthernetRecorder.RowDataEnabled;
        set
        {
            if (EthernetRecorder.RowDataEnabled != value)
            {
                EthernetRecorder.RowDataEnabled = value;
                OnPropertyChanged(nameof(RowDataEnabled));
            }
        }
    }

    /// <summary>
    /// A real change stores the car on the recorder and rebuilds UnitList before notifying, so
    /// bindings see the new car together with its units and default unit.
    /// </summary>
    public string? SelectedCar
    {
        get => EthernetRecorder.SelectedCar;
        set
        {
            if (EthernetRecorder.SelectedCar != value)
            {
                EthernetRecorder.SelectedCar = value;
                RefreshUnitList();
                OnPropertyChanged(nameof(SelectedCar));
            }
        }
    }

    public string? SelectedUnit
    {
        get => EthernetRecorder.SelectedUnit;
        set
        {
            if (EthernetRecorder.SelectedUnit != value)
            {
                EthernetRecorder.SelectedUnit = value;
                OnPropertyChanged(nameof(SelectedUnit));
            }
        }
    }

    public ISessionDetailsViewModel SessionDetailsViewModel { get; }

    /// <summary>
    /// Raises the recorder state notifications first, then rebuilds the car list so the selection
    /// matches the recorder's current cars.
    /// </summary>
    protected override void RefreshRecorderDetails()
    {
        NotifyRecorderStateChanged();
        UpdateCarList();
    }

    protected override void SubscribeToRecorderEvents()
    {
        if (EthernetRecorder != null)
        {
            EthernetRecorder.CarDefinitionsChanged += HandleCarDefinitionsChanged;
        }
    }

    protected override void UnsubscribeFromRecorderEvents()
    {
        if (EthernetRecorder != null)
        {
            EthernetRecorder.CarDefinitionsChanged -= HandleCarDefinitionsChanged;
        }
        SessionDetailsViewModel.SessionDetailItemChanged -= HandleSessionDetailItemChanged;
        SessionDetailsViewModel.SessionDetailDeleted -= HandleSessionDetailItemDeleted;
        SessionDetailsViewModel.SessionDetailsSourceChanged -= HandleSessionDetailsSourceChanged;
    }

    private void HandleCarDefinitionsChanged(object? sender, EventArgs eventArgs)
    {
        UpdateCarList();
    }

    private void HandleSessionDetailItemChanged(object? sender, SessionDetail e)
    {
        UpdateModifiedSessionDetails();
    }

    private void HandleSessionDetailItemDeleted(object? sender, SessionDetail e)
    {
        // Deletions go to the recorder by detail name only; the value in the event is not used.
        EthernetRecorder.DeleteSessionDetail(e.SessionDetailName);
    }

    private void HandleSessionDetailsSourceChanged(object? sender, SessionDetailsSource e)
    {
        EthernetRecorder.UpdateSessionDetailsSource(e);
    }

    private void InitialiseCarList()
    {
        if (EthernetRecorder.CarList.Count == 0)
        {
            lock (carListLock)
            {
                CarList.AddRange(EthernetRecorder.CarList);
            }
            lock (unitListLock)
            {
                UnitList.AddRange(EthernetRecorder.UnitList);
            }
        }
    }

    private void OpenUnitDefinitionConfigurationWindow()
    {
        var unitDefinitionConfigurationWindow = viewFactory.CreateView<IUnitDefinitionConfigurationWindow>(Resources.UnitDefinitionConfigurationWindowIdentity);
        if (unitDefinitionConfigurationWindow == null)
        {
            return;
        }

        viewRegistry.SetHostWindowOn(unitDefinitionConfigurationWindow);
        unitDefinitionConfigurationWindow.Show();
        unitDefinitionConfigurationWindow.Activate();
        // A direct cast, so the window's DataContext must be a
        // UnitDefinitionConfigurationViewModel or this throws InvalidCastException.
        var viewModel = (UnitDefinitionConfigurationViewModel)unitDefinitionConfigurationWindow.DataContext;
        viewModel.EthernetRecorder = EthernetRecorder;
        // The recorder is assigned first, then the window's car is preselected only when it has
        // none, matched by name against this view's SelectedCar; if no car name matches, it stays
        // null.
        if (viewModel.SelectedCar == null)
        {
            viewModel.SelectedCar = viewModel.Cars.FirstOrDefault(c => c.CarName == SelectedCar);
        }
    }

    /// <summary>
    /// Replaces the units under the lock, then picks a default: with units ["U1","U2","All Units"]
    /// it selects "All Units"; with ["U1"] it selects "U1"; with an empty list it selects null.
    /// </summary>
    private void RefreshUnitList()
    {
        lock (unitListLock)
        {
            UnitList.Clear();
            UnitList.AddRange(EthernetRecorder.UnitList);
        }
        SelectedUnit = UnitList.FirstOrDefault(u => u == "All Units") ?? UnitList.FirstOrDefault();
        // Raised again because the SelectedUnit setter stays silent when the chosen unit equals
        // the current one.
        OnPropertyChanged(nameof(SelectedUnit));
    }

    /// <summary>
    /// Rebuilds the car list while keeping the previous selection if that car still exists:
    /// previous "Car2" with new cars ["Car1","Car2"] keeps "Car2"; previous "Car2" with
    /// ["Car1","Car3"] leaves the selection null; no previous car with ["Car1","Car3"] selects
    /// "Car1".
    /// </summary>
    private void UpdateCarList()
    {
        InitialiseCarList();
        var previousCar = SelectedCar;
        // Clearing the selection through the setter also empties the recorder's choice and reloads
        // units before the list is replaced.
        SelectedCar = null;
        var cars = EthernetRecorder.CarList;
        lock (carListLock)
        {
            CarList.Clear();
            foreach (var car in cars)
            {
                CarList.Add(car);
            }
        }
        if (!string.IsNullOrEmpty(previousCar))
        {
            if (CarList.Contains(previousCar))
            {
                SelectedCar = previousCar;
            }
        }
        else
        {
            SelectedCar = CarList.FirstOrDefault();
        }
        // Raised unconditionally so the view re-reads the selection even when the setter made no
        // change.
        OnPropertyChanged(nameof(SelectedCar));
    }

    /// <summary>
    /// Pushes only the entries the session details view model reports as modified, one
    /// SetSessionDetail call per name and value pair.
    /// </summary>
    private void UpdateModifiedSessionDetails()
    {
        if (SessionDetailsViewModel == null)
        {
            return;
        }
        foreach (var sessionDetail in SessionDetailsViewModel.GetModifiedSessionDetails())
        {
            EthernetRecorder.SetSessionDetail(sessionDetail.SessionDetailName, sessionDetail.SessionDetailValue);
        }
    }
}
