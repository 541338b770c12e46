/*
 * Builds the rows and columns of a waveform legend grid and keeps their values in step with the
 * cursor, the sessions and the statistics settings. Parameter set controllers from the provider
 * are pushed into add and remove subjects, handled on the dispatcher scheduler, and become
 * ParameterSetViewModels. These are kept in a collection guarded by a lock and shown through a
 * view sorted by Index. RefreshColumns first rebuilds the session view models, then lays out the
 * column list: the name column, then one block per composite session made of the active value and
 * statistic columns and an optional warning column, with the unit column last when shown.
 * Statistics signals, reference cursor changes and the unit and warning toggles edit the active
 * column list and then call RefreshColumns. Cursor and gradient changes recompute parameter values
 * for the current axis position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.WaveformDisplay.Input;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Models.Legend;
using ZenteRix.Plugins.WaveformDisplay.Models.ParameterProperties;
using ZenteRix.Plugins.WaveformDisplay.Models.XAxis;
using ZenteRix.Plugins.WaveformDisplay.Legend;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Plugins.WaveformDisplay.Signals;
using SELNEVO.Core;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
  internal sealed partial class LegendViewModel : DisposableBindableBase
  {
    #region Fields

    /// <summary>
    /// Index 0 sorts this column ahead of every statistic and reference column (indexes 1 to 20) in
    /// AddSessionColum, so it stays first in activeSessionColumns. GetActiveStatisticsColumns
    /// relies on that when it skips the first entry.
    /// </summary>
    private static readonly LegendColumnDefinition ValueColumn = new LegendColumnDefinition(StatisticLevel.None, StatisticOption.Value, Properties.Resources.LegendValueColumnHeader, "StringValue", 0);

    /// <summary>
    /// Shared by every legend instance. Indexes 16 to 20 place the reference columns after all lap,
    /// display and session columns when they are active.
    /// </summary>
    private static readonly List<LegendColumnDefinition> ReferenceColumns = new List<LegendColumnDefinition>
      {
        new LegendColumnDefinition(StatisticLevel.Reference, StatisticOption.Min, Properties.Resources.LegendReferenceMinColumnHeader, "RMin", 16), new LegendColumnDefinition(StatisticLevel.Reference, StatisticOption.Max, Properties.Resources.LegendReferenceMaxColumnHeader, "RMax", 17), new LegendColumnDefinition(StatisticLevel.Reference, StatisticOption.Mean, Properties.Resources.LegendReferenceMeanColumnHeader, "RMean", 18), new LegendColumnDefinition(StatisticLevel.Reference, StatisticOption.Delta, Properties.Resources.LegendReferenceDeltaColumnHeader, "RDelta", 19), new LegendColumnDefinition(StatisticLevel.Reference, StatisticOption.StandardDeviation, Properties.Resources.LegendReferenceStdDevColumnHeader, "RStandardDeviation", 20)
      };

    /// <summary>
    /// This column is never stored in activeSessionColumns. RefreshColumns inserts a copy of it at
    /// the end of each session block, and only while warning indicators are shown.
    /// </summary>
    private static readonly LegendColumnDefinition WarningIndicatorColumn = new LegendColumnDefinition(StatisticLevel.None, StatisticOption.Value, Properties.Resources.LegendWarningIndicatorColumnHeader, string.Empty, -1);

    /// <summary>
    /// Template for one session's block of columns, kept in ascending Index order by
    /// AddSessionColum. It starts with only the value column. RefreshColumns copies it once for
    /// each composite session.
    /// </summary>
    private readonly List<LegendColumnDefinition> activeSessionColumns = new List<LegendColumnDefinition> { ValueColumn };

    private readonly CompositeDisposable disposables = new CompositeDisposable();

    /// <summary>
    /// Holds the name column, followed by the unit column while units are shown. Each rebuilt
    /// column list starts from a copy of this list.
    /// </summary>
    private readonly List<LegendColumnDefinition> headerColumns = new List<LegendColumnDefinition>();

    private readonly IDisposable addParameterSubscription;

    private readonly IClipboardService clipboardService;
    /// <summary>
    /// An instance field rather than a static one, because its width changes are observed through
    /// HandleColumnPropertyChanged and reported through PrincipleColumnWidthChanged.
    /// </summary>
    private readonly LegendColumnDefinition nameColumn = new LegendColumnDefinition(StatisticLevel.None, StatisticOption.Value, Properties.Resources.LegendNameColumnHeader, string.Empty, -1);
    private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;

    private readonly IDisplayCache displayCache;

    private readonly IGenericXAxisAssistant genericXAxisAssistant;

    private readonly Func<ICompositeSessionContainerController> getCompositeSessionContainerController;

    private readonly Func<IReadOnlyList<ICompositeSessionController>> getCompositeSessions;

    private readonly IKeyHandlingService keyHandlingService;

    /// <summary>
    /// Guards parameterSetViewModels. Most readers take a snapshot from
    /// GetParameterSetViewModelsCopy instead of holding the lock while they iterate.
    /// </summary>
    private readonly object parameterSetLocker = new object();

    /// <summary>
    /// The live rows of the legend. The UI reads them through ParameterSetsView, which
    /// BindToParameters creates over this exact instance.
    /// </summary>
    private readonly DeferredNotificationObservableCollection<ParameterSetViewModel> parameterSetViewModels;

    /// <summary>
    /// Controllers pushed here reach AddParameterSetControllers on the dispatcher scheduler,
    /// through the subscription made in the constructor.
    /// </summary>
    private readonly Subject<IParameterSetController> parameterSetsAddSubject = new Subject<IParameterSetController>();

    private readonly Subject<IParameterSetController> parameterSetsRemoveSubject = new Subject<IParameterSetController>();

    private readonly IDisposable removeParameterSubscription;

    /// <summary>
    /// Gate consulted before any parameter values are computed for a container. When it returns
    /// false, the values are left as they are.
    /// </summary>
    private readonly Func<ICompositeSessionContainerController, bool> shouldDisplayProcessingExecute;

    private readonly ISignalBus signalBus;

    /// <summary>
    /// One SessionViewModel for each composite session, in the order returned by
    /// getCompositeSessions. SynchroniseSessions rebuilds this list whenever that order or count
    /// changes.
    /// </summary>
    private readonly IList<SessionViewModel> sessions = new List<SessionViewModel>();
    private readonly IStatisticsSettings statisticsSettings;

    /// <summary>
    /// Per-instance definitions for the lap, display and session levels: five options each, indexes
    /// 1 to 15. They are instance fields because reference cursor use swaps their headers and
    /// property arguments in place.
    /// </summary>
    private readonly List<LegendColumnDefinition> statisticsColumns = new List<LegendColumnDefinition>
      {
        new LegendColumnDefinition(StatisticLevel.Lap, StatisticOption.Min, Properties.Resources.LegendLapMinColumnHeader, "LMin", 1), new LegendColumnDefinition(StatisticLevel.Lap, StatisticOption.Max, Properties.Resources.LegendLapMaxColumnHeader, "LMax", 2), new LegendColumnDefinition(StatisticLevel.Lap, StatisticOption.Mean, Properties.Resources.LegendLapMeanColumnHeader, "LMean", 3), new LegendColumnDefinition(StatisticLevel.Lap, StatisticOption.Delta, Properties.Resources.LegendLapDeltaColumnHeader, "LDelta", 4), new LegendColumnDefinition(StatisticLevel.Lap, StatisticOption.StandardDeviation, Properties.Resources.LegendLapStdDevColumnHeader, "LStandardDeviation", 5), new LegendColumnDefinition(StatisticLevel.Display, StatisticOption.Min, Properties.Resources.LegendDisplayMinColumnHeader, "DMin", 6), new LegendColumnDefinition(StatisticLevel.Display, StatisticOption.Max, Properties.Resources.LegendDisplayMaxColumnHeader, "DMax", 7), new LegendColumnDefinition(StatisticLevel.Display, StatisticOption.Mean, Properties.Resources.LegendDisplayMeanColumnHeader, "DMean", 8), new LegendColumnDefinition(StatisticLevel.Display, StatisticOption.Delta, Properties.Resources.LegendDisplayDeltaColumnHeader, "DDelta", 9), new LegendColumnDefinition(StatisticLevel.Display, StatisticOption.StandardDeviation, Properties.Resources.LegendDisplayStdDevColumnHeader, "DStandardDeviation", 10), new LegendColumnDefinition(StatisticLevel.Session, StatisticOption.Min, Properties.Resources.LegendSessionMinColumnHeader, "SMin", 11), new LegendColumnDefinition(StatisticLevel.Session, StatisticOption.Max, Properties.Resources.LegendSessionMaxColumnHeader, "SMax", 12), new LegendColumnDefinition(StatisticLevel.Session, StatisticOption.Mean, Properties.Resources.LegendSessionMeanColumnHeader, "SMean", 13), new LegendColumnDefinition(StatisticLevel.Session, StatisticOption.Delta, Properties.Resources.LegendSessionDeltaColumnHeader, "SDelta", 14), new LegendColumnDefinition(StatisticLevel.Session, StatisticOption.StandardDeviation, Properties.Resources.LegendSessionStdDevColumnHeader, "SStandardDeviation", 15)
      };
    /// <summary>
    /// Like the name column, its width changes are forwarded through PrincipleColumnWidthChanged.
    /// </summary>
    private readonly LegendColumnDefinition unitsColumn = new LegendColumnDefinition(StatisticLevel.None, StatisticOption.Value, Properties.Resources.LegendUnitColumnHeader, string.Empty, -1);

    private readonly IWindowLoader windowLoader;

    private Size actualSize;

    private CursorMode cursorMode;
    private bool disabled;
    /// <summary>
    /// Passed to every value calculation. A change only triggers a recomputation while the cursor
    /// mode is Gradient.
    /// </summary>
    private double gradientCursorMultiplier;

    private bool inGenericXAxisMode;
    private bool isReferenceCursorMode;
    private ICollectionView parameterSetsView;

    /// <summary>
    /// None means reference statistics appear in their own reference columns. Any other level means
    /// the columns of that level show reference statistics instead.
    /// </summary>
    private StatisticLevel referenceCursorUses;

    private bool showUnits;

    private bool showWarningIndicators;

    /// <summary>
    /// Starts true and is set by RefreshColumns from the session count once at least one composite
    /// session exists.
    /// </summary>
    private bool singleSet = true;
    #endregion

    #region Constructors and Destructor

    /// <summary>
    /// The order of steps matters. The collection and its view must exist before the subjects are
    /// subscribed. The subjects must be subscribed before the initial controllers are pushed, and
    /// the reference mode is applied before the statistic columns are initialised.
    /// </summary>
    public LegendViewModel(ISignalBus signalBus, IKeyHandlingService keyHandlingService, IClipboardService clipboardService,
      IDispatcherSchedulerProvider dispatcherSchedulerProvider, IParameterSetProvider parameterSetProvider, IDisplayCache displayCache,
      IGenericXAxisAssistant genericXAxisAssistant, Func<ICompositeSessionContainerController, bool> shouldDisplayProcessingExecute,
      Func<ICompositeSessionContainerController> getCompositeSessionContainerController,
      Func<IReadOnlyList<ICompositeSessionController>> getCompositeSessions, IStatisticsSettings statisticsSettings,
      IWindowLoader windowLoader, Guid parentInstanceIdentifier, bool showWarningIndicators, bool showUnits, bool isReferenceCursorActive,
      StatisticLevel referenceCursorUses)
    {
      this.ParentInstanceIdentifier = parentInstanceIdentifier;

      this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
      this.ParameterSetProvider = parameterSetProvider;

      this.displayCache = displayCache;

      this.genericXAxisAssistant = genericXAxisAssistant;

      this.shouldDisplayProcessingExecute = shouldDisplayProcessingExecute;
      this.getCompositeSessionContainerController = getCompositeSessionContainerController;
      this.getCompositeSessions = getCompositeSessions;

      this.statisticsSettings = statisticsSettings;

      this.windowLoader = windowLoader;

      this.showWarningIndicators = showWarningIndicators;
      this.showUnits = showUnits;

      this.referenceCursorUses = referenceCursorUses;

      this.signalBus = signalBus;
      this.keyHandlingService = keyHandlingService;
      this.clipboardService = clipboardService;

      // Only the name and unit columns report width changes. Per-session columns are rebuilt
      // copies and are not observed.
      this.nameColumn.PropertyChanged += this.HandleColumnPropertyChanged;
      this.unitsColumn.PropertyChanged += this.HandleColumnPropertyChanged;

      // The name column is always the first header column. RefreshColumns' offset of 1 for session
      // blocks assumes exactly this one column sits before them.
      this.headerColumns.Add(this.nameColumn);

      if (showUnits)
      {
        this.headerColumns.Add(this.unitsColumn);
      }

      // Created before BindToParameters, because that method wraps this instance in the sorted
      // view.
      this.parameterSetViewModels = new DeferredNotificationObservableCollection<ParameterSetViewModel>();
      this.BindToParameters();

      // A Subject does not replay values, so these subscriptions must exist before the controller
      // loop below pushes the existing sets. Because of ObserveOn, the view models are created
      // later on the dispatcher, not inside the constructor.
      this.addParameterSubscription = this.parameterSetsAddSubject.ObserveOn(dispatcherSchedulerProvider).Subscribe(this.AddParameterSetControllers);
      this.removeParameterSubscription = this.parameterSetsRemoveSubject.ObserveOn(dispatcherSchedulerProvider).Subscribe(this.RemoveParameterSetControllers);

      // Assigned through the property, so a true value runs RefreshColumnsForReferenceCursor. No
      // parameter sets exist yet at this point, so the loop that pushes the mode to each set has
      // nothing to visit.
      this.IsReferenceCursorMode = isReferenceCursorActive;

      this.InitialiseColumns();

      // Background parameter sets are left out here, and likewise in the controller-added handler.
      foreach (IParameterSetController controller in this.ParameterSetProvider.ParameterSetControllers)
      {
        if (!controller.IsBackgroundParameter)
        {
          this.parameterSetsAddSubject.OnNext(controller);
        }
      }

      this.SubscribeToParameterSetProviderEvents();

      // StatisticsChanged is filtered to signals carrying this waveform's identifier. Rainbow and
      // global session signals are taken from any source.
      this.disposables
        .AddSubscription<StatisticsChanged>(signalBus, this.HandleEnabledStatisticsChanged, x => x.Data.WaveformIdentifier == this.ParentInstanceIdentifier, this.dispatcherSchedulerProvider.Dispatcher)
        .AddSubscription<ToggleRainbowMode>(signalBus, this.HandleToggleRainbowMode, this.dispatcherSchedulerProvider.Dispatcher)
        .AddSubscriptionOnUiThread<ToggleGlobalSessionEnabled>(signalBus, this.HandleToggleGlobalSessionEnabled);

      this.RegisterKeyInputs();

      // The command parameter supplies the target time, the statistic level and the session key.
      // All three are forwarded unchanged.
      this.SetCursorPositionCommand = new DelegateCommand<SetCursorPositionCommandParameter>(
        p => this.SetCursorPositionBasedOnStatistic(p.CursorTarget, p.StatisticLevel, p.CompositeSessionKey));
    }

    #endregion

    #region Public Properties

    /// <summary>
    ///   Gets or sets ActualSize.
    /// </summary>
    public Size ActualSize
    {
      get
      {
        return this.actualSize;
      }

      set
      {
        this.actualSize = value;
        this.OnPropertyChanged(nameof(this.ActualSize));
      }
    }

    public ObservableCollection<LegendColumnDefinition> Columns { get; } = new ObservableCollection<LegendColumnDefinition>();

    /// <summary>
    ///   Gets a value indicating whether HasSelectedParameters.
    /// </summary>
    public bool HasSelectedParameters
    {
      get
      {
        // Evaluated on every read against a snapshot of the sets, so it reflects the selection at
        // the moment the binding asks for it.
        return this.GetParameterSetViewModelsCopy().Any(p => p.IsSelected);
      }
    }
    
    /// <summary>
    ///   Gets or sets a value indicating whether InGenericXAxisMode.
    /// </summary>
    public bool InGenericXAxisMode
    {
      get
      {
        return this.inGenericXAxisMode;
      }

      set
      {
        // Only existing parameter sets receive the new mode, and no PropertyChanged is raised for
        // it here.
        if (this.inGenericXAxisMode != value)
        {
          this.inGenericXAxisMode = value;
          foreach (ParameterSetViewModel parameterSetViewModel in this.GetParameterSetViewModelsCopy())
          {
            parameterSetViewModel.InGenericXAxisMode = value;
          }
        }
      }
    }

    /// <summary>
    ///   Gets or sets a value indicating whether IsReferenceCursorMode.
    /// </summary>
    public bool IsReferenceCursorMode
    {
      get
      {
        return this.isReferenceCursorMode;
      }

      set
      {
        // SetProperty returns true only on an actual change. The columns are reworked first, and
        // then each set learns the mode.
        if (this.SetProperty(ref this.isReferenceCursorMode, value))
        {
          this.RefreshColumnsForReferenceCursor();
          foreach (ParameterSetViewModel parameterSetViewModel in this.GetParameterSetViewModelsCopy())
          {
            parameterSetViewModel.IsReferenceCursorMode = value;
          }
        }
      }
    }

    public DataGridLength NameColumnWidth
    {
      get
      {
        return this.nameColumn.Width;
      }

      // Writing the width goes through the column, whose Width change handler raises
      // PrincipleColumnWidthChanged with the column's header.
      set
      {
        this.nameColumn.Width = value;
      }
    }

    public IParameterSetProvider ParameterSetProvider { get; }

    /// <summary>
    ///   Gets or sets ParameterSetsView.
    /// </summary>
    public ICollectionView ParameterSetsView
    {
      get
      {
        return this.parameterSetsView;
      }

      private set
      {
        this.parameterSetsView = value;
        this.OnPropertyChanged(nameof(this.ParameterSetsView));
      }
    }

    /// <summary>
    ///   Gets ParentInstanceIdentifier.
    /// </summary>
    public Guid ParentInstanceIdentifier { get; }

    /// <summary>
    ///   Gets or sets PrincipleColumnWidthChanged.
    /// </summary>
    public EventHandler<LegendColumnWidthEventArgs> PrincipleColumnWidthChanged { get; set; }

    public StatisticLevel ReferenceCursorUses
    {
      get
      {
        return this.referenceCursorUses;
      }

      set
      {
        // The previous level is needed to undo its header swap. For example, moving from Lap to
        // Session restores the Lap columns and then converts the Session columns.
        StatisticLevel oldValue = this.referenceCursorUses;
        if (!this.SetProperty(ref this.referenceCursorUses, value))
        {
          return;
        }

        foreach (ParameterSetViewModel parameterSetViewModel in this.GetParameterSetViewModelsCopy())
        {
          parameterSetViewModel.ReferenceCursorUses = value;
        }

        // Outside reference cursor mode only the parameter sets are told the new level, and the
        // columns stay as they are.
        if (!this.IsReferenceCursorMode)
        {
          return;
        }

        // When leaving None, the separate reference columns are hidden because the chosen level's
        // columns will carry the reference statistics. When returning to None, the reference
        // columns come back with the options that were chosen for the old level, and that level's
        // columns get their own headers back.
        if (oldValue == StatisticLevel.None)
        {
          this.HideReferenceCursorColumns();
          this.UpdateStatisticsForReferenceCursorUse(value);
        }
        else if (value == StatisticLevel.None)
        {
          this.ShowReferenceCursorStatisticsColumnsToMatchLevel(oldValue);
          this.ResetStatisticsColumnsToDefaultLevel(oldValue);
        }
        else
        {
          this.ResetStatisticsColumnsToDefaultLevel(oldValue);
          this.UpdateStatisticsForReferenceCursorUse(value);
        }

        this.RefreshColumns();
      }
    }

    public DelegateCommand<SetCursorPositionCommandParameter> SetCursorPositionCommand { get; }
    
    /// <summary>
    ///   Gets or sets a value indicating whether ShowStatistics.
    /// </summary>
    public bool ShowStatistics { get; set; }

    /// <summary>
    ///   Gets or sets ShowUnits.
    /// </summary>
    public bool ShowUnits
    {
      get
      {
        return this.showUnits;
      }

      set
      {
        if (this.showUnits != value)
        {
          this.showUnits = value;

          // Adding to the end places the unit column after the name column. In the rebuilt list it
          // then ends up after all session blocks.
          if (value)
          {
            this.headerColumns.Add(this.unitsColumn);
          }
          else
          {
            this.headerColumns.Remove(this.unitsColumn);
          }

          this.RefreshColumns();
        }
      }
    }

    /// <summary>
    ///   Gets or sets ShowWarningIndicators.
    /// </summary>
    public bool ShowWarningIndicators
    {
      get
      {
        return this.showWarningIndicators;
      }

      set
      {
        if (this.showWarningIndicators != value)
        {
          // The flag is pushed to each set before RefreshColumns. RefreshColumns reads it to
          // decide whether each session block gets a warning column.
          this.showWarningIndicators = value;
          foreach (ParameterSetViewModel parameterSetViewModel in this.GetParameterSetViewModelsCopy())
          {
            parameterSetViewModel.ShowWarningIndicators = value;
          }

          this.RefreshColumns();
        }
      }
    }

    /// <summary>
    ///   Gets or sets a value indicating whether SingleSet.
    /// </summary>
    public bool SingleSet
    {
      get
      {
        return this.singleSet;
      }

      private set
      {
        this.SetProperty(ref this.singleSet, value);
      }
    }

    public DataGridLength UnitColumnWidth
    {
      get
      {
        return this.unitsColumn.Width;
      }

      set
      {
        this.unitsColumn.Width = value;
      }
    }
    #endregion

    #region Protected Methods

    /// <summary>
    ///   Called when [dispose managed resources].
    /// </summary>
    protected override void OnDisposeManagedResources()
    {
      // The add and remove subscriptions are disposed first, so no further batches are delivered.
      // Then the sets and sessions are disposed, and finally the provider events and signal
      // subscriptions are released.
      this.addParameterSubscription.Dispose();
      this.removeParameterSubscription.Dispose();
      foreach (ParameterSetViewModel model in this.GetParameterSetViewModelsCopy())
      {
        model.Dispose();
      }

      foreach (SessionViewModel model in this.sessions)
      {
        model.Dispose();
      }

      this.UnsubscribeToParameterSetProviderEvents();
      
      this.disposables.Dispose();
      this.sessions.Clear();
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Produces tab-separated text: a header line of every non-empty column header, then one line
    /// per legend item from LegendItem.ToString. With selectedItems set, only the selected rows are
    /// included.
    /// </summary>
    internal void CopyToClipboard(bool selectedItems)
    {
      StringBuilder legendContent = new StringBuilder();

      // The array is sized with the same predicate that fills it below, so the count and the
      // number of writes match.
      string[] labels = new string[this.Columns.Count(c => !c.Header.Equals(string.Empty))];
      int i = 0;
      foreach (string h in this.Columns.Select(c => c.Header).Where(h => !h.Equals(string.Empty)))
      {
        labels[i++] = h;
      }

      legendContent.AppendLine(string.Join("\t", labels));

      this.GetLegendItems(selectedItems).ToList().ForEach(x => legendContent.AppendLine(x.ToString()));

      this.clipboardService.CopyToClipboard(legendContent.ToString());
    }

    /// <summary>
    /// Works on a snapshot, so sets added or removed meanwhile are not visited.
    /// </summary>
    internal void DeselectAll()
    {
      foreach (ParameterSetViewModel parameterSetViewModel in this.GetParameterSetViewModelsCopy())
      {
        parameterSetViewModel.IsSelected = false;
      }
    }

    /// <summary>
    /// The disabled flag makes RefreshColumns and both public UpdateParameterValues overloads
    /// return at once. Handlers on the existing sets, the provider events, the signal subscriptions
    /// and the column width handlers are all detached.
    /// </summary>
    internal void Disable()
    {
      this.disabled = true;

      foreach (ParameterSetViewModel parameterSetViewModel in this.GetParameterSetViewModelsCopy())
      {
        parameterSetViewModel.PropertyChanged -= this.HandleParameterSetViewModelPropertyChanged;
        parameterSetViewModel.Parameters.CollectionChanged -= this.HandleParameterCollectionChanged;
        parameterSetViewModel.Disable();
      }

      this.UnsubscribeToParameterSetProviderEvents();
      this.disposables.Dispose();

      this.nameColumn.PropertyChanged -= this.HandleColumnPropertyChanged;
      this.unitsColumn.PropertyChanged -= this.HandleColumnPropertyChanged;
    }

    /// <summary>
    /// Skip(1) drops the value column. It is always first, because it is never removed and every
    /// other entry has a higher Index.
    /// </summary>
    internal IEnumerable<PropertyChangedEventArgs> GetActiveStatisticsColumns()
    {
      return this.activeSessionColumns.Skip(1).Select(d => d.PropertyChangedEventArgs);
    }

    /// <summary>
    /// GetLegendItems
    /// </summary>
    /// <param name="selectedItems">Selected Item(s)</param>
    /// <returns>list of LegendItems</returns>
    internal IReadOnlyList<LegendItem> GetLegendItems(bool selectedItems)
    {
      // Both branches take a fresh snapshot. Rows appear in collection order, not in the sorted
      // order of the view.
      IEnumerable<ParameterSetViewModel> parameterSetViewModels = !selectedItems ? this.GetParameterSetViewModelsCopy() : this.GetParameterSetViewModelsCopy().Where(p => p.IsSelected);

      List<LegendItem> list = new List<LegendItem>();
      foreach (ParameterSetViewModel parameterSet in parameterSetViewModels)
      {
        string legendItemName = parameterSet.Name;
        List<string> stringValues = new List<string>();
        List<string> statisticsStringValues = new List<string>();
        // Starts at 1 to skip the name column and runs through the last column; the unit column
        // (last when shown) is skipped because the unit is written at the end of each row. Headers
        // are used to find the statistic property, so a header that differs from the property
        // name will not resolve.
        for (int j = 1; j < this.Columns.Count; j++)
        {
          LegendColumnDefinition c = this.Columns[j];
          if (!c.Header.Equals(string.Empty) && c != this.unitsColumn)
          {
            // On rebuilt columns, Index holds the session position passed by
            // InsertColumnDefinition. For example, the second session's LMin column has Index 1,
            // so the row's parameter for that session is used.
            ParameterViewModel parameterViewModel = parameterSet.Parameters[c.Index];
            // Columns whose header is not "Value" are read by reflection.
            // GetStatisticColumnPropertyName turns the header into a ParameterViewModel property
            // name.
            if (!c.Header.Equals("Value"))
            {
              object statVal = typeof(ParameterViewModel).GetProperty(this.GetStatisticColumnPropertyName(c))?.GetValue(parameterViewModel, null);
              // Time-based statistics provide their display text through Value. Any other result
              // is written with ToString.
              if (statVal is TimeBasedParameterStatistic)
              {
                TimeBasedParameterStatistic tbPStat = (TimeBasedParameterStatistic)statVal;
                statisticsStringValues.Add(tbPStat.Value);
              }
              else
              {
                statisticsStringValues.Add(statVal.ToString());
              }
            }
            else
            {
              stringValues.Add(parameterViewModel.StringValue);
            }
          }
        }

        list.Add(new LegendItem { Name = legendItemName, StringValues = stringValues, StatisticsStringValues = statisticsStringValues, Unit = parameterSet.Unit });
      }

      return list;
    }

    /// <summary>
    /// GetParameterSetViewModel
    /// </summary>
    /// <param name="parameterSetControllerIdentifier">given parameter</param>
    /// <returns>ParameterSetViewModel that matches the given parameter or null if no match is found</returns>
    internal ParameterSetViewModel GetParameterSetViewModel(Guid parameterSetControllerIdentifier)
    {
      return this.GetParameterSetViewModelsCopy().FirstOrDefault(p => p.Model.InstanceIdentifier == parameterSetControllerIdentifier);
    }

    internal void OnParameterDoubleClick()
    {
      this.windowLoader.ShowParameterProperties();
    }

    /// <summary>
    /// Does nothing once disabled. Otherwise the sessions are synchronised, then the full column
    /// list is rebuilt and merged into Columns.
    /// </summary>
    internal void RefreshColumns()
    {
      if (this.disabled)
      {
        return;
      }

      // The session list is read once, so the session sync and the layout below both use the same
      // count.
      IReadOnlyList<ICompositeSessionController> compositeSessions = this.getCompositeSessions();
      int compositeSessionCount = compositeSessions.Count;

      // Note: Synchronise sessions and columns must occur before checking session count
      this.SynchroniseSessions(compositeSessions);

      if (compositeSessionCount > 0)
      {
        // False only when two or more composite sessions exist.
        this.SingleSet = compositeSessionCount <= 1;

        // Works on a copy, because the inserts below must not change headerColumns itself.
        List<LegendColumnDefinition> newColumns = this.headerColumns.ToList();
        int sessionColumnCount = this.activeSessionColumns.Count;
        // Example: with Name and Unit as header columns, Value and LMin active, and warnings on,
        // colsPerSession is 3. Session 0 gets Value at 1, LMin at 2 and Warning at 3. Session 1
        // gets Value at 4, LMin at 5 and Warning at 6. Each insert pushes Unit further right, so
        // the list ends as Name, Value0, LMin0, Warning0, Value1, LMin1, Warning1, Unit.
        int colsPerSession = this.ShowWarningIndicators ? sessionColumnCount + 1 : sessionColumnCount;
        for (int i = 0; i < compositeSessionCount; i++)
        {
          for (int j = 0; j < sessionColumnCount; j++)
          {
            LegendColumnDefinition c = this.activeSessionColumns[j];
            // Each session gets fresh copies bound to "Parameters[i]", carrying that session's
            // view model when one exists at position i.
            InsertColumnDefinition(newColumns, c, 1 + (i * colsPerSession) + j, "Parameters[" + i + "]", i, this.sessions.ElementAtOrDefault(i));
          }

          if (this.ShowWarningIndicators)
          {
            // The warning column closes each block at the block's last position, and its Index
            // takes the default of 0.
            InsertColumnDefinition(newColumns, WarningIndicatorColumn, (i + 1) * colsPerSession, "Parameters[" + i + "]");
          }
        }

        this.SynchroniseColumns(newColumns);
      }
      else
      {
        // With no composite sessions the grid shows no columns at all, not even the name column.
        this.Columns.Clear();
      }
    }

    internal void RemoveHighlights()
    {
      // Iterates the live collection while holding the lock, instead of using a snapshot.
      lock (this.parameterSetLocker)
      {
        foreach (ParameterSetViewModel paramSetViewModel in this.parameterSetViewModels)
        {
          paramSetViewModel.RemoveHighlighting();
        }
      }
    }
    
    internal void SelectAll()
    {
      foreach (ParameterSetViewModel parameterSetViewModel in this.GetParameterSetViewModelsCopy())
      {
        parameterSetViewModel.IsSelected = true;
      }
    }

    /// <summary>
    /// Converts a target time taken from the selected session's statistic into the primary
    /// session's timebase, and then moves the primary cursor there. A negative result at any stage
    /// abandons the move.
    /// </summary>
    internal void SetCursorPositionBasedOnStatistic(long cursorTarget, StatisticLevel statisticLevel, CompositeSessionKey compositeSessionKey)
    {
      ICompositeSessionContainerController compositeSessionContainerController = this.getCompositeSessionContainerController();
      // The session is found by key. When there is no container, or the key is no longer present,
      // nothing happens.
      ICompositeSessionController selectedSession = compositeSessionContainerController?.CompositeSessions.FirstOrDefault(cs => cs.Key == compositeSessionKey);
      if (selectedSession == null)
      {
        return;
      }

      // Applies to a secondary session compared by lap. A session-level target is ignored in that
      // case, and other levels are remapped onto the primary's laps.
      if (compositeSessionContainerController.InCompareMode && !selectedSession.IsPrimary && selectedSession.SessionCompareMode.IsLapMode())
      {
        if (statisticLevel == StatisticLevel.Session)
        {
          return;
        }

        // In Lap-Lap or Lap-LapLap Compare Mode the target on the primary session is recalculated
        cursorTarget = this.RecalculateCursorTargetForSingleLapCompare(
          compositeSessionContainerController.PrimaryCompositeSession,
          selectedSession,
          cursorTarget,
          statisticLevel);

        if (cursorTarget < 0)
        {
          return;
        }
      }
      else
      {
        // Otherwise the target is shifted onto the primary timebase by subtracting the session's
        // offset from the primary.
        cursorTarget -= selectedSession.OffsetFromPrimary();
      }

      // In generic x-axis mode the offset is taken through the assistant's mapping instance.
      // Otherwise it is taken without one.
      long secondarySessionTimeOffset = selectedSession.ToTimeOffset(this.InGenericXAxisMode ? this.genericXAxisAssistant.MappingInstance : null);
      cursorTarget = ApplyAutofitAdjustedManualOffsetToTarget(
        cursorTarget,
        compositeSessionContainerController.PrimaryCompositeSession,
        selectedSession,
        secondarySessionTimeOffset);

      if (cursorTarget < 0)
      {
        return;
      }

      compositeSessionContainerController.PrimaryCompositeSession.SetPoint(cursorTarget);
    }

    internal void SetDefaultReferenceCursorColumnsVisibility(bool visible)
    {
      // Only the reference Delta column is switched. The other reference options are not affected
      // by this call.
      this.UpdateActiveColumns(ReferenceColumns.Single(c => c.Option == StatisticOption.Delta), StatisticLevel.Reference, visible);
      this.RefreshColumns();
    }

    internal void UpdateCursorMode(CursorMode newCursorMode)
    {
      // Cursor mode is pushed to each set only when it actually changes.
      if (this.cursorMode != newCursorMode)
      {
        this.cursorMode = newCursorMode;

        foreach (ParameterSetViewModel paramSetViewModel in this.GetParameterSetViewModelsCopy())
        {
          paramSetViewModel.UpdateCursorMode(newCursorMode);
        }
      }
    }

    internal void UpdateGradientCursorMultiplier(double value)
    {
      // An exact comparison, so any difference at all counts as a change. Values are recomputed
      // only when the gradient cursor is active.
      if (!this.gradientCursorMultiplier.Equals(value))
      {
        this.gradientCursorMultiplier = value;
        if (this.cursorMode == CursorMode.Gradient)
        {
          this.UpdateParameterValues(this.getCompositeSessionContainerController());
        }
      }
    }

    internal void UpdateParameterValues(ICompositeSessionContainerController compositeSessionContainerController, IParameterController parameterController)
    {
      if (this.disabled)
      {
        return;
      }

      // Unavailable parameters and containers rejected by the gate are skipped. Otherwise the
      // first view model wrapping this controller, searched across every set, is updated.
      if (parameterController.IsAvailable && this.shouldDisplayProcessingExecute(compositeSessionContainerController))
      {
        ParameterViewModel parameterViewModel = this.GetParameterSetViewModelsCopy().SelectMany(ps => ps.Parameters).FirstOrDefault(p => p.Model == parameterController);
        if (parameterViewModel != null)
        {
          this.UpdateParameterValues(compositeSessionContainerController, parameterViewModel);
        }
      }
    }

    internal void UpdateParameterValues(ICompositeSessionContainerController compositeSessionContainerController)
    {
      if (this.disabled)
      {
        return;
      }

      if (compositeSessionContainerController == null)
      {
        return;
      }

      // Only available parameters are recomputed, and all of them in a single pass, so they share
      // one cursor position.
      if (this.shouldDisplayProcessingExecute(compositeSessionContainerController))
      {
        var availableParameters = this.GetParameterSetViewModelsCopy().SelectMany(ps => ps.Parameters)
          .Where(p => p.Model.IsAvailable).ToArray();

        this.UpdateParameterValues(compositeSessionContainerController, availableParameters);
      }
    }

    internal void UpdateStatisticLevel(StatisticLevel level)
    {
      // The active list is taken once and given to every parameter with the level, so each
      // parameter sees the same set of columns.
      List<PropertyChangedEventArgs> activeColumns = this.GetActiveStatisticsColumns().ToList();

      foreach (ParameterViewModel parameterViewModel in this.GetParameterSetViewModelsCopy().SelectMany(vm => vm.Parameters))
      {
        parameterViewModel.UpdateActiveStatisticProperties(level, activeColumns);
      }
    }

    /// <summary>
    /// Turning on adds columns for the current level and option selections. Turning off removes
    /// every lap, display and session statistic column. Reference columns are touched only while
    /// the reference cursor is active with no level in use. Columns are refreshed in both cases.
    /// </summary>
    internal void UpdateVisibleStatisticsColumns(bool toggle)
    {
      if (toggle)
      {
        foreach (KeyValuePair<StatisticLevel, StatisticOption> kvp in this.statisticsSettings.GetCurrentStatisticLevelOptionSelections())
        {
          if (kvp.Key == StatisticLevel.Reference)
          {
            if (this.IsReferenceCursorMode && this.ReferenceCursorUses == StatisticLevel.None)
            {
              foreach (LegendColumnDefinition refColumn in ReferenceColumns.Where(c => c.Level == kvp.Key && kvp.Value.HasFlag(c.Option)))
              {
                this.UpdateActiveColumns(refColumn, refColumn.Level, true);
              }
            }
          }
          else
          {
            foreach (LegendColumnDefinition refColumn in this.statisticsColumns.Where(c => c.Level == kvp.Key && kvp.Value.HasFlag(c.Option)))
            {
              this.UpdateActiveColumns(refColumn, refColumn.Level, true);
            }
          }
        }
      }
      else
      {
        foreach (LegendColumnDefinition refColumn in this.statisticsColumns)
        {
          this.UpdateActiveColumns(refColumn, refColumn.Level, false);
        }

        if (this.IsReferenceCursorMode && this.ReferenceCursorUses == StatisticLevel.None)
        {
          foreach (LegendColumnDefinition refColumn in ReferenceColumns)
          {
            this.UpdateActiveColumns(refColumn, refColumn.Level, false);
          }
        }
      }

      this.RefreshColumns();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Controllers that already have a view model in the current snapshot are skipped. New view
    /// models are wired up and their values computed first, and then they are added to the
    /// collection in one call under the lock.
    /// </summary>
    private void AddParameterSetControllers(IList<IParameterSetController> parameterSetControllers)
    {
      List<ParameterSetViewModel> newViewModels = new List<ParameterSetViewModel>();

      foreach (IParameterSetController parameterSetController in parameterSetControllers)
      {
        ParameterSetViewModel parameterSetViewModel = this.GetParameterSetViewModelsCopy().FirstOrDefault(p => p.Model == parameterSetController);
        if (parameterSetViewModel == null)
        {
          // Every parameter of a new set is told the statistic options merged across all levels,
          // before its view model is built. See GetCurrentStatisticsEnabled.
          if (this.statisticsSettings.ShowStatistics)
          {
            StatisticOption currentStatisticOption = this.GetCurrentStatisticsEnabled();

            if (currentStatisticOption != StatisticOption.None)
            {
              foreach (IParameterController parameter in parameterSetController.ParameterControllers)
              {
                parameter.SetValue(WellKnownParameterPropertyNames.StatisticToDisplay, currentStatisticOption);
              }
            }
          }

          parameterSetViewModel = this.CreateParameterSetViewModel(parameterSetController);
          parameterSetViewModel.PropertyChanged += this.HandleParameterSetViewModelPropertyChanged;
          parameterSetViewModel.Parameters.CollectionChanged += this.HandleParameterCollectionChanged;
          // The back reference lets the set reach this legend. RemoveParameterSetControllers
          // clears it before disposing the set.
          parameterSetViewModel.LegendViewModel = this;
          newViewModels.Add(parameterSetViewModel);

          ICompositeSessionContainerController compositeSessionContainerController = this.getCompositeSessionContainerController();

          if (this.shouldDisplayProcessingExecute(compositeSessionContainerController))
          {
            this.UpdateParameterValues(compositeSessionContainerController, parameterSetViewModel.Parameters.ToArray());
          }
        }
      }

      lock (this.parameterSetLocker)
      {
        this.parameterSetViewModels.AddRange(newViewModels);
      }

      // Refreshes the sorted view and recomputes values for every available parameter, so new rows
      // appear in Index order.
      this.NotifyCollectionChange();
    }

    private void AddSessionColum(LegendColumnDefinition legendColumnDefinition)
    {
      // Inserts at the count of entries with a lower Index, which keeps the list sorted. Example:
      // with Value(0), LMin(1) and DMin(6) active, adding LMax(2) counts 2 lower entries, giving
      // Value, LMin, LMax, DMin.
      int insertIndex = this.activeSessionColumns.Count(c => c.Index < legendColumnDefinition.Index);
      this.activeSessionColumns.Insert(insertIndex, legendColumnDefinition);
    }
    
    private static long ApplyAutofitAdjustedManualOffsetToTarget(long currentTargetOnPrimarySessionTimebase, ICompositeSessionController primarySession, ICompositeSessionController secondarySession, long secondarySessionTimeOffset)
    {
      // Whole-session comparison, autofit turned off, or a zero offset all use the plain offset.
      if (secondarySession.SessionCompareMode.IsWholeSessionMode() || !secondarySession.AutoFitLaps || secondarySessionTimeOffset == 0)
      {
        return currentTargetOnPrimarySessionTimebase - secondarySessionTimeOffset;
      }

      ILap primaryLap = primarySession.GetLapUnderPoint(currentTargetOnPrimarySessionTimebase);
      ILap foundSecondaryLap = secondarySession.Laps.FirstOrDefault(l => l.LapId == secondarySession.CompareLapId);
      if (foundSecondaryLap == null)
      {
        return -1;
      }

      // The offset is scaled by the ratio of the primary lap time to the compare lap time.
      // Example: laps of 90 s and 100 s give a ratio of 0.9, so a 10 s offset becomes 9 s before
      // it is subtracted.
      double primaryToSecondaryRatio = primaryLap.LapTime.Value / (double)foundSecondaryLap.LapTime.Value;
      long summedOffset = (long)(secondarySessionTimeOffset * primaryToSecondaryRatio);
      return currentTargetOnPrimarySessionTimebase - summedOffset;
    }

    /// <summary>
    /// Reports a change when the session count differs, when a key differs at the same position, or
    /// when any set holds a parameter count other than one per session.
    /// </summary>
    private bool CheckSessionsUpdate(IReadOnlyList<ICompositeSessionController> compositeSessions)
    {
      bool sessionsUpdated = false;
      int sessionCount = this.sessions.Count;
      if (sessionCount != compositeSessions.Count)
      {
        sessionsUpdated = true;
      }
      else
      {
        // ReSharper disable once LoopCanBeConvertedToQuery
        for (int i = 0; i < sessionCount; i++)
        {
          if (this.sessions[i].Model.Key != compositeSessions[i].Key)
          {
            sessionsUpdated = true;
            break;
          }
        }
      }

      if (!sessionsUpdated && this.GetParameterSetViewModelsCopy().Any(p => p.Parameters.Count != compositeSessions.Count))
      {
        sessionsUpdated = true;
      }

      return sessionsUpdated;
    }

    private static bool ColumnDefinitionsAreEqual(LegendColumnDefinition newColumn, LegendColumnDefinition c)
    {
      // Columns match on Identifier alone. A match keeps the existing column object in
      // SynchroniseColumns.
      return newColumn.Identifier.Equals(c.Identifier);
    }

    private ParameterSetViewModel CreateParameterSetViewModel(IParameterSetController parameterSetController)
    {
      // The new set starts from the legend's current warning, cursor, reference and active column
      // state.
      return new ParameterSetViewModel(this.dispatcherSchedulerProvider, this.ParameterSetProvider, this.statisticsSettings, this.displayCache, this.GetActiveStatisticsColumns(), parameterSetController, this.ShowWarningIndicators, this.cursorMode, this.ReferenceCursorUses, this.IsReferenceCursorMode);
    }

    private void HandleColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only width changes are forwarded, together with the column's header, so listeners can tell
      // the name and unit columns apart.
      if (e.PropertyName is "Width")
      {
        if (!(sender is LegendColumnDefinition column))
        {
          return;
        }

        this.PrincipleColumnWidthChanged?.Invoke(this, new LegendColumnWidthEventArgs(column.Header, column.Width));
      }
    }

    private void EnsureOnlySessionIsVisibleAndInRainbowMode()
    {
      // Acts only when exactly one session exists.
      if (this.sessions.Count != 1)
      {
        return;
      }

      SessionViewModel session = this.sessions.FirstOrDefault();
      if (session == null)
      {
        return; // No sessions; nothing to ensure
      }

      // With a single session both conditions hold, so rainbow mode and trace visibility are both
      // requested as enabled whatever the session's current state.
      if (!session.RainbowModeEnabled || this.sessions.Count == 1)
      {
        this.ToggleRainbowMode(session.Model.Key, true);
      }

      if (!session.TraceVisibilityModeEnabled || this.sessions.Count == 1)
      {
        this.signalBus.Send(new ToggleTraceVisibility(session.Model.Key, true));
      }
    }

    private long GetAutofitAdjustedOffset(ILap primaryLap, ILap compareLap, long unadjustedOffset, bool applyAutofit, double autofitLimit)
    {
      // Autofit also needs both lap times to be present. Otherwise the offset is returned
      // unchanged.
      if (!applyAutofit || primaryLap.LapTime == null || compareLap.LapTime == null)
      {
        return unadjustedOffset; // Not in auto fit mode, return unadjusted
      }

      double primaryToSecondaryRatio = primaryLap.LapTime.GetValueOrDefault() / (double)compareLap.LapTime.GetValueOrDefault();
      // The limit is a percentage of deviation from equal lap times. Example: laps of 95 s and 100
      // s give a ratio of 0.95, a 5% deviation. A limit of 10 scales the offset by 0.95, while a
      // limit of 3 keeps it unchanged.
      if (Math.Abs(primaryToSecondaryRatio - 1) * 100 > autofitLimit)
      {
        return unadjustedOffset; // Outside of autofit limits, return unadjusted
      }
      
      return (long)(unadjustedOffset * primaryToSecondaryRatio);
    }

    private IEnumerable<LegendColumnDefinition> GetColumnsToAdd(StatisticLevel level, StatisticOption option)
    {
      List<LegendColumnDefinition> columns = new List<LegendColumnDefinition>();
      // Levels held in statisticsColumns come from there. Any other level is looked up in the
      // reference columns.
      List<LegendColumnDefinition> referenceColumn = this.statisticsColumns.Any(c => c.Level == level) ? this.statisticsColumns : ReferenceColumns;

      if (option.HasFlag(StatisticOption.Min))
      {
        columns.AddRange(referenceColumn.Where(c => c.Level == level && c.Option == StatisticOption.Min));
      }

      if (option.HasFlag(StatisticOption.Max))
      {
        columns.AddRange(referenceColumn.Where(c => c.Level == level && c.Option == StatisticOption.Max));
      }

      if (option.HasFlag(StatisticOption.Mean))
      {
        columns.AddRange(referenceColumn.Where(c => c.Level == level && c.Option == StatisticOption.Mean));
      }

      if (option.HasFlag(StatisticOption.Delta))
      {
        columns.AddRange(referenceColumn.Where(c => c.Level == level && c.Option == StatisticOption.Delta));
      }

      if (option.HasFlag(StatisticOption.StandardDeviation))
      {
        columns.AddRange(referenceColumn.Where(c => c.Level == level && c.Option == StatisticOption.StandardDeviation));
      }

      return columns;
    }

    /// <summary>
    /// Returns None while statistics are hidden. Otherwise it returns the union of the options
    /// selected at every level.
    /// </summary>
    private StatisticOption GetCurrentStatisticsEnabled()
    {
      StatisticOption currentStatisticOption = StatisticOption.None;

      if (!this.statisticsSettings.ShowStatistics)
      {
        return currentStatisticOption;
      }

      foreach (KeyValuePair<StatisticLevel, StatisticOption> kvp in this.statisticsSettings.GetCurrentStatisticLevelOptionSelections())
      {
        if (!currentStatisticOption.HasFlag(kvp.Value))
        {
          // The flags of each level are merged into one option, so with Min at one level and
          // Min|Max at another the result is Min|Max.
          currentStatisticOption |= kvp.Value;
        }
      }

      return currentStatisticOption;
    }

    /// <summary>
    /// Returns null when there is no primary session, and callers then skip the update. In generic
    /// x-axis mode the primary point is converted to an absolute axis value.
    /// </summary>
    private long? GetCursorAxisNanoValue(ICompositeSessionContainerController compositeSessionContainerController)
    {
      ICompositeSessionController primaryCompositeSessionController = compositeSessionContainerController?.PrimaryCompositeSession;
      if (primaryCompositeSessionController == null)
      {
        return null;
      }

      long axisValue = primaryCompositeSessionController.Point;
      if (this.InGenericXAxisMode)
      {
        axisValue = this.genericXAxisAssistant.GetAbsoluteAxisNanoValueIntoSessionAtTimestamp(primaryCompositeSessionController, axisValue);
      }

      return axisValue;
    }

    /// <summary>
    /// The copy is taken under the lock, so callers can iterate while other code adds or removes
    /// sets. The empty branch only covers reads made before the constructor creates the collection.
    /// </summary>
    private ReadOnlyCollection<ParameterSetViewModel> GetParameterSetViewModelsCopy()
    {
      lock (this.parameterSetLocker)
      {
        return this.parameterSetViewModels != null
          ? new ReadOnlyCollection<ParameterSetViewModel>(this.parameterSetViewModels.ToList())
          : new ReadOnlyCollection<ParameterSetViewModel>(new List<ParameterSetViewModel>());
      }
    }

    private SessionViewModel GetRelatedCompareSetOption(CompositeSessionKey compositeSessionKey)
    {
      // Sessions are found through the columns currently shown. Only session columns carry a
      // session, so a session with no visible column yields null.
      return this.Columns.OfType<LegendColumnDefinition>().Select(d => d.Session).FirstOrDefault(c => c != null && c.Model.Key == compositeSessionKey);
    }

    private string GetStatisticColumnPropertyName(LegendColumnDefinition column)
    {
      if (column.Option.Equals(StatisticOption.StandardDeviation))
      {
        // Maps a standard-deviation header to its property name by replacing "StdDev" with
        // "StandardDeviation". Other headers are used as property names unchanged.
        return column.Header.Replace("StdDev", "StandardDeviation");
      }

      return column.Header;
    }

    private void HandleEnabledStatisticsChanged(StatisticsChanged payload)
    {
      if (this.statisticsSettings.ShowStatistics)
      {
        if (this.IsReferenceCursorMode && this.ReferenceCursorUses == StatisticLevel.None)
        {
          // The reference columns follow the signal only while the reference cursor is active with
          // no level in use.
          foreach (KeyValuePair<StatisticLevel, StatisticOption> kvp in payload.Data.Statistics)
          {
            LegendColumnDefinition refColumn = ReferenceColumns.SingleOrDefault(c => c.Level == kvp.Key && c.Option == kvp.Value);
            if (refColumn != null)
            {
              this.UpdateActiveColumns(refColumn, kvp.Key, payload.Data.IsEnabled);
            }
          }
        }

        foreach (KeyValuePair<StatisticLevel, StatisticOption> kvp in payload.Data.Statistics)
        {
          // Matching is on the exact option value, so a pair only affects the single column with
          // that level and option.
          LegendColumnDefinition refColumn = this.statisticsColumns.SingleOrDefault(c => c.Level == kvp.Key && c.Option == kvp.Value);
          if (refColumn != null)
          {
            this.UpdateActiveColumns(refColumn, kvp.Key, payload.Data.IsEnabled);
          }
        }
      }

      // Runs even when statistics are hidden, so the layout reflects the current session state.
      this.RefreshColumns();
    }
    
    private void HandleParameterCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      // The collection can change off the UI thread, so the view refresh is scheduled on the
      // dispatcher.
      Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, this.NotifyCollectionChange);
    }

    private void HandleParameterSetControllersReordered(object sender, ParameterSetControllersEventArgs e)
    {
      // Reorders that arrive while there is no container are ignored.
      if (this.getCompositeSessionContainerController() == null)
      {
        return;
      }

      Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
      {
        this.RefreshColumns();
        if (this.sessions.Count == 1)
        {
          this.EnsureOnlySessionIsVisibleAndInRainbowMode();
        }
      });
    }
    
    private void HandleParameterSetProviderDisplayIndexesRefreshed(object sender, EventArgs e)
    {
      Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, () =>
      {
        // Refreshing the view re-sorts the rows by their updated Index values.
        this.parameterSetsView.Refresh();
        this.RefreshColumns();
      });
    }

    private void HandleParameterSetProviderParameterSetControllerAdded(object sender, ParameterSetControllerEventArgs e)
    {
      if (e.ParameterSetController.IsBackgroundParameter)
      {
        return;
      }

      this.parameterSetsAddSubject.OnNext(e.ParameterSetController);
    }

    private void HandleParameterSetProviderParameterSetControllerRemoved(object sender, ParameterSetControllerEventArgs e)
    {
      // Not filtered for background sets. A controller without a view model matches nothing when
      // the removal is handled.
      this.parameterSetsRemoveSubject.OnNext(e.ParameterSetController);
    }

    private void HandleParameterSetViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // A set becoming available or unavailable changes both its visibility and which parameters
      // get recomputed.
      if (e.PropertyName is "IsAvailable")
      {
        Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, this.NotifyCollectionChange);
      }
    }

    private void HandleToggleGlobalSessionEnabled(ToggleGlobalSessionEnabled signal)
    {
      var compositeSessions = this.getCompositeSessions();

      if (!compositeSessions.Any())
      {
        return;
      }

      // Only the first composite session is considered.
      CompositeSessionKey sessionKey = compositeSessions[0].Key;
      SessionViewModel sessionViewModel = this.sessions.FirstOrDefault(s => s.Model.Key == sessionKey);
      if (sessionViewModel == null)
      {
        return;
      }

      // Enabling with exactly two sessions turns off the first session's rainbow mode. Disabling
      // while only one session remains makes that session visible and rainbow-coloured.
      if (signal.Data.IsEnabled)
      {
        if (compositeSessions.Count == 2 && sessionViewModel.RainbowModeEnabled)
        {
          this.ToggleRainbowMode(sessionKey, false);
        }
      }
      else if (compositeSessions.Count == 1)
      {
        this.EnsureOnlySessionIsVisibleAndInRainbowMode();
      }
    }

    private void HandleToggleRainbowMode(ToggleRainbowMode payload)
    {
      IReadOnlyList<ICompositeSessionController> compositeSessions = this.getCompositeSessions();
      if (!compositeSessions.Any())
      {
        return;
      }

      // With a single session a request to disable rainbow mode is ignored, so the lone session
      // stays rainbow-coloured.
      if (compositeSessions.Count == 1 && !payload.IsRainbowModeEnabled)
      {
        return;
      }

      foreach (SessionViewModel sessionVm in this.sessions.Where(s => s.Model.Key == payload.CompositeSessionKey).ToList())
      {
        sessionVm.SetRainbowModeEnabled(payload.IsRainbowModeEnabled);
      }
    }

    private void HandleToggleTraceVisibilityKeyboardInput(object sender, KeyInputInfo keyInputInfo)
    {
      ICompositeSessionContainerController container = this.getCompositeSessionContainerController();
      if (container != null && container.InCompareMode)
      {
        // The last character of the key name is read as a 1-based session number. For example, a
        // key named "D2" gives 2 and selects the second session. This happens only in compare
        // mode.
        string keyAsString = keyInputInfo.Key.ToString();
        int key = keyAsString.Substring(keyAsString.Length - 1).ToInt(0);
        IReadOnlyList<ICompositeSessionController> sessions = this.getCompositeSessions();

        if (sessions.Count > key - 1)
        {
          CompositeSessionKey sessionKey = sessions[key - 1].Key;

          SessionViewModel sessionVm = this.GetRelatedCompareSetOption(sessionKey);
          if (sessionVm != null)
          {
            // Toggling takes effect only if the session currently has a column shown.
            sessionVm.TraceVisibilityModeEnabled = !sessionVm.TraceVisibilityModeEnabled;
          }
        }
      }
    }

    /// <summary>
    /// Removes every reference column from the active set. This is done when a statistic level
    /// takes over showing the reference statistics.
    /// </summary>
    private void HideReferenceCursorColumns()
    {
      if (!this.ShowStatistics)
      {
        // If in reference cursor mode, there's no need to hide the statistics columns since they will be turned off the moment 'Show Statistics' is unchecked
        return;
      }

      foreach (LegendColumnDefinition refColumn in ReferenceColumns)
      {
        this.UpdateActiveColumns(refColumn, refColumn.Level, false);
      }
    }

    private void InitialiseColumns()
    {
      if (this.statisticsSettings.ShowStatistics)
      {
        // Only lap, display and session selections are added here. Reference columns are handled
        // by the reference cursor logic.
        foreach (KeyValuePair<StatisticLevel, StatisticOption> kvp in this.statisticsSettings.GetCurrentStatisticLevelOptionSelections().Where(e => this.statisticsColumns.Select(c => c.Level).Contains(e.Key)))
        {
          foreach (LegendColumnDefinition column in this.GetColumnsToAdd(kvp.Key, kvp.Value))
          {
            this.AddSessionColum(column);
          }
        }
      }

      // The first layout is scheduled on the dispatcher, after construction has finished.
      Scheduler.Schedule(this.dispatcherSchedulerProvider.Dispatcher, this.RefreshColumns);
    }

    private static void InsertColumnDefinition(IList<LegendColumnDefinition> newColumns, LegendColumnDefinition c, int index, string property, int parameterIndex = 0, SessionViewModel session = null)
    {
      // A new definition is created for each insert, so the shared templates never enter Columns
      // and each copy can carry its own session and property path.
      newColumns.Insert(index, new LegendColumnDefinition(c.Level, c.Option, c.Header, property, parameterIndex, session));
    }
    
    private bool IsTargetPointVisibleOnSecondarySession(long primarySessionSelectedLapLength, long compareLapLength, long compareLapTarget, ICompositeSessionController secondarySession)
    {
      // If returning true, secondarySession.point has been aligned to apply to compareLapTarget

      if (secondarySession.AutoFitLaps || compareLapLength <= primarySessionSelectedLapLength || secondarySession.SessionCompareMode.IsWholeSessionMode())
      {
        return true; // Target point is always visible when the secondary lap is smaller than the primary session laps, or comparing WholeSession, or using autofit
      }

      // In every other case the target, minus the session offset, must fall within the primary
      // lap. Example: a 90 s lap, a 95 s target and a 10 s offset give 85 s, so the point counts
      // as visible.
      long summedOffset = secondarySession.ToTimeOffset(this.InGenericXAxisMode ? this.genericXAxisAssistant.MappingInstance : null);
      long adjustedTarget = compareLapTarget - summedOffset;
      return !(adjustedTarget < 0 || adjustedTarget > primarySessionSelectedLapLength);
    }

    private void NotifyCollectionChange()
    {
      // Re-sorts the rows and then recomputes values for every available parameter at the current
      // cursor.
      this.parameterSetsView.Refresh();

      this.UpdateParameterValues(this.getCompositeSessionContainerController());
    }
    
    private long RecalculateCursorTargetForSingleLapCompare(ICompositeSessionController primarySession, ICompositeSessionController selectedSession, long selectedSessionTargetTime, StatisticLevel statisticLevel)
    {
      ILap compareLap = selectedSession.Laps.FirstOrDefault(l => l.LapId == selectedSession.CompareLapId);
      if (compareLap == null)
      {
        return -1;
      }

      // To convert from the secondary target on its own timebase to its relative offset we just need to subtract the laps start time
      long targetTimeRelativeToSessionPlusOffset = selectedSessionTargetTime - compareLap.StartTime;

      long time;
      // At Display level the mapping starts from the lap containing the start of the primary's
      // visible range. If the mapped time, less the session offset, falls before that start, the
      // next primary lap is used instead. Other levels map onto the lap under the current point.
      if (statisticLevel == StatisticLevel.Display)
      {
        long currentTarget = primarySession.Timebase.Start;
        ILap currentSelectedLap = primarySession.GetLapUnderPoint(currentTarget);
        
        long summedOffset = this.GetAutofitAdjustedOffset(currentSelectedLap, compareLap, targetTimeRelativeToSessionPlusOffset, selectedSession.AutoFitLaps, selectedSession.AutoFitLimit);
        long secondsSessionTimeOffset = selectedSession.ToTimeOffset(this.InGenericXAxisMode ? this.genericXAxisAssistant.MappingInstance : null);

        long newTimeEquivalent = currentSelectedLap.StartTime + summedOffset;
        if (newTimeEquivalent - secondsSessionTimeOffset < currentTarget)
        {
          // Find the next lap (if there is one)
          ILap nextLapOnMainSession = primarySession.Laps.ElementAtOrDefault(currentSelectedLap.Number); // 0-index will work without -1
          if (nextLapOnMainSession == null)
          {
            return -1;
          }

          if (!this.IsTargetPointVisibleOnSecondarySession(nextLapOnMainSession.LapTime.GetValueOrDefault(), compareLap.LapTime.GetValueOrDefault(), targetTimeRelativeToSessionPlusOffset, selectedSession))
          {
            return -1;
          }

          summedOffset = this.GetAutofitAdjustedOffset(nextLapOnMainSession, compareLap, targetTimeRelativeToSessionPlusOffset, selectedSession.AutoFitLaps, selectedSession.AutoFitLimit);
          time = nextLapOnMainSession.StartTime + summedOffset;
        }
        else
        {
          if (!this.IsTargetPointVisibleOnSecondarySession(currentSelectedLap.LapTime.GetValueOrDefault(), compareLap.LapTime.GetValueOrDefault(), targetTimeRelativeToSessionPlusOffset, selectedSession))
          {
            return -1;
          }

          time = newTimeEquivalent;
        }
      }
      else
      {
        // Navigate to a new time on the main session
        ILap currentSelectedLap = primarySession.GetLapUnderCurrentPoint();

        if (!this.IsTargetPointVisibleOnSecondarySession(currentSelectedLap.LapTime.GetValueOrDefault(), compareLap.LapTime.GetValueOrDefault(), targetTimeRelativeToSessionPlusOffset, selectedSession))
        {
          return -1;
        }

        long summedOffset = this.GetAutofitAdjustedOffset(currentSelectedLap, compareLap, targetTimeRelativeToSessionPlusOffset, selectedSession.AutoFitLaps, selectedSession.AutoFitLimit);

        time = currentSelectedLap.StartTime + summedOffset;
      }

      return time;
    }

    private void RefreshColumnsForReferenceCursor()
    {
      // With no level in use, the reference columns for the selected reference options follow the
      // mode.
      if (this.ShowStatistics && this.ReferenceCursorUses == StatisticLevel.None)
      {
        foreach (KeyValuePair<StatisticLevel, StatisticOption> kvp in this.statisticsSettings.GetCurrentStatisticLevelOptionSelections())
        {
          if (kvp.Key == StatisticLevel.Reference)
          {
            foreach (LegendColumnDefinition refColumn in ReferenceColumns.Where(c => kvp.Value.HasFlag(c.Option)))
            {
              this.UpdateActiveColumns(refColumn, refColumn.Level, this.IsReferenceCursorMode);
            }
          }
        }
      }

      // With a level in use, that level's columns are switched to reference statistics while the
      // mode is on, and restored when it is off.
      if (this.ReferenceCursorUses != StatisticLevel.None)
      {
        if (this.IsReferenceCursorMode)
        {
          this.UpdateStatisticsForReferenceCursorUse(this.ReferenceCursorUses);
        }
        else
        {
          this.ResetStatisticsColumnsToDefaultLevel(this.ReferenceCursorUses);
        }
      }

      this.RefreshColumns();
    }

    private void RegisterKeyInputs()
    {
      // Registers the handler for the session-visibility key command.
      this.keyHandlingService.RegisterKeyInputHandler(InputCommandId.ToggleSessionVisibility, this.HandleToggleTraceVisibilityKeyboardInput, true);
    }

    private void RemoveParameterSetControllers(IList<IParameterSetController> parameterSetControllers)
    {
      // Removal walks a snapshot while holding the lock, so the live collection can be changed
      // safely during the loop. Each set is detached from the legend and its handlers before it is
      // disposed.
      lock (this.parameterSetLocker)
      {
        foreach (ParameterSetViewModel paramSetViewModel in this.GetParameterSetViewModelsCopy().Where(vm => parameterSetControllers.Contains(vm.Model)))
        {
          paramSetViewModel.LegendViewModel = null;
          this.parameterSetViewModels.Remove(paramSetViewModel);
          paramSetViewModel.PropertyChanged -= this.HandleParameterSetViewModelPropertyChanged;
          paramSetViewModel.Parameters.CollectionChanged -= this.HandleParameterCollectionChanged;
          paramSetViewModel.Dispose();
        }
      }
    }

    private void ResetStatisticsColumnsToDefaultLevel(StatisticLevel level)
    {
      // Each column of the level gets its default header and property back, and so does its entry
      // in the active list. Parameters are then told about the level.
      foreach (LegendColumnDefinition statisticColumn in this.statisticsColumns.Where(c => c.Level == level))
      {
        statisticColumn.Reset();
        this.activeSessionColumns.FirstOrDefault(c => c.Identifier == statisticColumn.Identifier)?.Reset();
      }

      this.UpdateStatisticLevel(level);
    }

    private void ShowReferenceCursorStatisticsColumnsToMatchLevel(StatisticLevel level)
    {
      if (!this.ShowStatistics)
      {
        return;
      }
      
      IDictionary<StatisticLevel, StatisticOption> currentStatisticOptions = this.statisticsSettings.GetCurrentStatisticLevelOptionSelections();

      // Nothing is shown when the level has no current selection.
      if (currentStatisticOptions.ContainsKey(level))
      {
        StatisticOption newLevelOptionsValue = currentStatisticOptions[level];
        foreach (LegendColumnDefinition refColumn in ReferenceColumns.Where(c => newLevelOptionsValue.HasFlag(c.Option)))
        {
          this.UpdateActiveColumns(refColumn, StatisticLevel.Reference, true);
        }
      }
    }

    /// <summary>
    /// Shows the parameter set rows through a view ordered by their position in the provider, so a refresh of the
    /// view applies a reorder.
    /// </summary>
    private void BindToParameters()
    {
      // The default view of this collection is used, so the grid and this class share the same
      // sorting.
      ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(this.parameterSetViewModels);
      view.SortDescriptions.Add(new SortDescription(nameof(ParameterSetViewModel.Index), ListSortDirection.Ascending));
      this.ParameterSetsView = view;
    }

    private void SubscribeToParameterSetProviderEvents()
    {
      this.ParameterSetProvider.DisplayIndexesRefreshed += this.HandleParameterSetProviderDisplayIndexesRefreshed;
      this.ParameterSetProvider.ParameterSetControllerAdded += this.HandleParameterSetProviderParameterSetControllerAdded;
      this.ParameterSetProvider.ParameterSetControllerRemoved += this.HandleParameterSetProviderParameterSetControllerRemoved;
      this.ParameterSetProvider.ParameterSetControllersReordered += this.HandleParameterSetControllersReordered;
    }

    private void SynchroniseColumns(IReadOnlyList<LegendColumnDefinition> newColumns)
    {
      // Columns whose identifier no longer appears are removed first. Each position is then either
      // filled with the new column or kept, with only its session updated, so unchanged columns
      // keep their state, such as width.
      foreach (LegendColumnDefinition c in this.Columns.Where(c => !newColumns.Any(newColumn => ColumnDefinitionsAreEqual(newColumn, c))).ToList())
      {
        this.Columns.Remove(c);
      }

      for (int i = 0; i < newColumns.Count; i++)
      {
        LegendColumnDefinition newColumn = newColumns[i];

        if (this.Columns.Count <= i || !ColumnDefinitionsAreEqual(this.Columns[i], newColumn))
        {
          this.Columns.InsertOrAdd(i, newColumn);
        }
        else
        {
          // No need to change, update session
          this.Columns[i].Session = newColumn.Session;
        }
      }
    }

    private void SynchroniseSessions(IReadOnlyList<ICompositeSessionController> compositeSessionControllers)
    {
      bool sessionsUpdated = this.CheckSessionsUpdate(compositeSessionControllers);

      // This should be handled by a subscribed event, but just in case
      if (this.sessions.Count == 1 && compositeSessionControllers.Count > 1)
      {
        this.ToggleRainbowMode(this.sessions[0].Model.Key, false);
      }

      // With no sessions the list is cleared, even when nothing else changed.
      if (sessionsUpdated || compositeSessionControllers.Count == 0)
      {
        foreach (SessionViewModel session in this.sessions.ToList())
        {
          this.sessions.Remove(session);
          session.Dispose();
        }

        foreach (ICompositeSessionController compositeSessionController in compositeSessionControllers)
        {
          // A single session is always created with rainbow mode on. With several sessions each
          // one uses its controller's own setting.
          SessionViewModel sessionViewModel = new SessionViewModel(this.signalBus, compositeSessionController, compositeSessionControllers.Count == 1 || compositeSessionController.RainbowModeEnabled);
          this.sessions.Add(sessionViewModel);
        }

        foreach (ParameterSetViewModel parameterSetViewModel in this.GetParameterSetViewModelsCopy())
        {
          lock (this.parameterSetLocker)
          {
            // Each set resizes its parameters to match the new sessions. This is the per-set
            // parameter count that CheckSessionsUpdate compares.
            parameterSetViewModel.SynchroniseParameters(this.getCompositeSessionContainerController());
          }
        }
      }
    }

    private void ToggleRainbowMode(CompositeSessionKey compositeSessionKey, bool enabled)
    {
      // The change is sent as a signal rather than being applied directly to the session view
      // model.
      this.signalBus.Send(new ToggleRainbowMode(compositeSessionKey, enabled));
    }

    private void UnsubscribeToParameterSetProviderEvents()
    {
      this.ParameterSetProvider.DisplayIndexesRefreshed -= this.HandleParameterSetProviderDisplayIndexesRefreshed;
      this.ParameterSetProvider.ParameterSetControllerAdded -= this.HandleParameterSetProviderParameterSetControllerAdded;
      this.ParameterSetProvider.ParameterSetControllerRemoved -= this.HandleParameterSetProviderParameterSetControllerRemoved;
      this.ParameterSetProvider.ParameterSetControllersReordered -= this.HandleParameterSetControllersReordered;
    }

    private void UpdateActiveColumns(LegendColumnDefinition legendColumnDefinition, StatisticLevel level, bool toAdd)
    {
      if (toAdd)
      {
        // Adding a column that is already active, or removing one that is not, leaves the list
        // unchanged, but the parameters are still updated.
        if (!this.activeSessionColumns.Contains(legendColumnDefinition))
        {
          this.AddSessionColum(legendColumnDefinition);
        }
      }
      else if (this.activeSessionColumns.Contains(legendColumnDefinition))
      {
        this.activeSessionColumns.Remove(legendColumnDefinition);
      }

      // Each parameter receives the new list together with the level the change belongs to.
      List<PropertyChangedEventArgs> activeColumns = this.GetActiveStatisticsColumns().ToList();

      foreach (ParameterViewModel parameterViewModel in this.GetParameterSetViewModelsCopy().SelectMany(vm => vm.Parameters))
      {
        parameterViewModel.UpdateActiveStatisticProperties(level, activeColumns);
      }
    }

    private void UpdateParameterValues(ICompositeSessionContainerController compositeSessionContainerController, params ParameterViewModel[] parameterViewModels)
    {
      if (compositeSessionContainerController != null && parameterViewModels.Any())
      {
        // Auto-scroll is on only when the panner reports an explicit selection.
        bool autoScroll = compositeSessionContainerController.PannerState() == PanningState.ExplicitSelectionMade;
        long? cursorAxisNanoValue = this.GetCursorAxisNanoValue(compositeSessionContainerController);
        if (!cursorAxisNanoValue.HasValue)
        {
          return;
        }

        for (int i = parameterViewModels.Length, j = 0; j < i; j++)
        {
          double? secondaryParameterValue = null;
          // Difference parameters in compare mode with a generic x-axis also need the value of the
          // set's first parameter at the same position, unless the parameter being updated is that
          // first parameter.
          bool isDifference = compositeSessionContainerController.InCompareMode && this.InGenericXAxisMode && parameterViewModels[j].Model.IsDifference;
          if (isDifference)
          {
            ParameterViewModel primaryParameterViewModel = parameterViewModels[j].ParameterSetViewModel.Parameters[0];

            if (!ReferenceEquals(primaryParameterViewModel, parameterViewModels[j]))
            {
              secondaryParameterValue = primaryParameterViewModel.CalculateDataValue(this.gradientCursorMultiplier, cursorAxisNanoValue.Value, autoScroll);
            }
          }

          parameterViewModels[j].UpdateValue(this.gradientCursorMultiplier, cursorAxisNanoValue.Value, autoScroll, isDifference, secondaryParameterValue);
        }
      }
    }

    private void UpdateStatisticsForReferenceCursorUse(StatisticLevel level)
    {
      // Each column of the level takes the header and property arguments of the reference column
      // with the same option. This is done on both the template and its active copy.
      foreach (LegendColumnDefinition statisticColumn in this.statisticsColumns.Where(c => c.Level == level))
      {
        LegendColumnDefinition referenceColumn = ReferenceColumns.Single(c => c.Option == statisticColumn.Option);

        statisticColumn.UseForAlternativeStatisticOption(referenceColumn.Header, referenceColumn.PropertyChangedEventArgs);

        this.activeSessionColumns.FirstOrDefault(c => c.Identifier == statisticColumn.Identifier)?.UseForAlternativeStatisticOption(referenceColumn.Header, referenceColumn.PropertyChangedEventArgs);
      }

      // Parameters are then told that the reference level is in use, with the current active
      // columns.
      this.UpdateStatisticLevel(StatisticLevel.Reference);
    }
    #endregion
  }
}
