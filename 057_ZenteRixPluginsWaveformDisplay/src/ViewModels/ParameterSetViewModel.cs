/*
 * Keeps an observable collection of per-parameter view models in step with the parameters of one
 * wrapped parameter set controller, and exposes set-level name, colour, unit, selection and
 * drop-target state for display. Added and removed parameters arrive as controller events, which
 * are pushed into subjects and replayed on the scheduler from the dispatcher provider. Both the
 * add and remove paths take one shared lock, attach or detach per-parameter handlers, and then
 * raise Unit and IsSelected notifications. Set-wide settings (warning indicators, reference cursor
 * mode and statistic level, cursor mode) are cached here, pushed into existing rows when they
 * change, and handed to each new row when it is built. Disable stops set-level event handling and
 * freezes Unit, and disposal also detaches every row's handlers.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayCache;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Media;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    /// <summary>
    /// Reports itself as selected when the set controller is selected, or when every row's
    /// parameter controller is selected.
    /// </summary>
    internal sealed class ParameterSetViewModel : DisposableWrapperViewModel<IParameterSetController>, ISelectable
    {
        #region Private Fields

        /// <summary>
        /// Cached event args, reused for every notification; each string must match the property
        /// name it announces, for example "Colour".
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs NamePropertyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("Name");
        private static readonly System.ComponentModel.PropertyChangedEventArgs UnitPropertyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("Unit");
        private static readonly System.ComponentModel.PropertyChangedEventArgs IsSelectedPropertyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("IsSelected");
        private static readonly System.ComponentModel.PropertyChangedEventArgs IsHiddenPropertyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("IsHidden");
        private static readonly System.ComponentModel.PropertyChangedEventArgs ColorPropertyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("Colour");
        private static readonly System.ComponentModel.PropertyChangedEventArgs FirstParameterColourPropertyChangedEventArgs = new System.ComponentModel.PropertyChangedEventArgs("FirstParameterColour");
        /// <summary>
        /// Passed unchanged to every row and enumerated again on each read of
        /// NumberOfActiveStatistics.
        /// </summary>
        private readonly IEnumerable<System.ComponentModel.PropertyChangedEventArgs> activeStatistics;
        private readonly IDisposable addParameterSubscription;
        private readonly IDisplayCache displayCache;
        /// <summary>
        /// Guards Parameters in the add and remove paths, which can run from the scheduler, the
        /// constructor or SynchroniseParameters.
        /// </summary>
        private readonly object modifyParametersLock = new object();
        private readonly IParameterSetProvider parameterSetProvider;
        /// <summary>
        /// Carries controllers, not view models, so rows for added parameters are created on the
        /// scheduler thread.
        /// </summary>
        private readonly Subject<IParameterController> parametersAddSubject = new Subject<IParameterController>();
        private readonly Subject<ParameterViewModel> parametersRemoveSubject = new Subject<ParameterViewModel>();
        private readonly IDisposable removeParameterSubscription;
        private readonly IStatisticsSettings statisticsSettings;
        /// <summary>
        /// Stored before rows exist so that CreateParameterViewModel and RefreshUnit can read it.
        /// </summary>
        private CursorMode cursorMode;
        /// <summary>
        /// Once set by Disable, the Unit setter ignores every write.
        /// </summary>
        private bool disabled;
        private bool dropAbove;
        private bool dropBelow;
        private bool inGenericXAxisMode;
        private bool isAvailable;
        private bool isReferenceCursorMode;
        private StatisticLevel referenceCursorUses;
        private bool showWarningIndicators;
        private string unit;

        #endregion

        #region Constructors

        /// <summary>
        /// Order matters: Parameters and the subject subscriptions exist before anything can be
        /// queued, and cursorMode is stored before the initial rows are built. Set-controller
        /// events are hooked only after the initial load. A queued add for a controller that is
        /// already loaded is then skipped as a duplicate.
        /// </summary>
        public ParameterSetViewModel(IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IParameterSetProvider parameterSetProvider,
            IStatisticsSettings statisticsSettings,
            IDisplayCache displayCache,
            IEnumerable<System.ComponentModel.PropertyChangedEventArgs> activeStatistics,
            IParameterSetController parameterSetController,
            bool showWarningIndicators,
            CursorMode cursorMode,
            StatisticLevel referenceCursorUses,
            bool isReferenceCursorMode)
            : base(parameterSetController)
        {
            this.parameterSetProvider = parameterSetProvider;
            this.statisticsSettings = statisticsSettings;
            this.displayCache = displayCache;
            this.activeStatistics = activeStatistics;
            Parameters = new DeferredNotificationObservableCollection<ParameterViewModel>();
            // Events may be raised on any thread; the observers run on the scheduler supplied by
            // the provider.
            addParameterSubscription = parametersAddSubject.ObserveOn(dispatcherSchedulerProvider).Subscribe(AddParameterControllers);
            removeParameterSubscription = parametersRemoveSubject.ObserveOn(dispatcherSchedulerProvider).Subscribe(RemoveParameterViewModels);
            IsAvailable = Model.IsAvailable;
            ShowWarningIndicators = showWarningIndicators;
            ReferenceCursorUses = referenceCursorUses;
            IsReferenceCursorMode = isReferenceCursorMode;
            UpdateCursorMode(cursorMode);
            // Initial load from a snapshot, called directly rather than through the subject, so it
            // runs on the constructing thread.
            AddParameterControllers(Model.ParameterControllers.ToList());
            SubscribeToParameterSetControllerEvents();
        }

        #endregion

        #region ISelectable Members

        /// <summary>
        /// Determines whether an object is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                if (Model.IsSelected)
                {
                    return true;
                }

                // All returns true on an empty collection, so a set with no rows reads as
                // selected.
                return Parameters.All(p => p.Model.IsSelected);
            }
            set
            {
                // Writes even when the set flag already matches. For example, with value true and
                // the set flag true but one parameter controller false, the assignment still
                // happens.
                if (Model.IsSelected != value || Model.ParameterControllers.Any(p => p.IsSelected != value))
                {
                    Model.IsSelected = value;
                }
            }
        }

        #endregion

        #region Public Properties

        public Color Colour => Model.Color.ToMediaColor();

        public bool DropAbove
        {
            get { return dropAbove; }
            set
            {
                // SetProperty returns true only on a real change. Setting DropAbove true clears
                // DropBelow, and that nested false write leaves DropAbove alone, so there is no
                // loop.
                if (SetProperty(ref dropAbove, value))
                {
                    if (value)
                    {
                        DropBelow = false;
                    }
                }
            }
        }

        public bool DropBelow
        {
            get { return dropBelow; }
            set
            {
                if (SetProperty(ref dropBelow, value))
                {
                    if (value)
                    {
                        DropAbove = false;
                    }
                }
            }
        }

        public int DropTargetIndex
        {
            // Example: a set at Index 2 with DropBelow true gives a drop target of 3, and with
            // DropAbove gives 2.
            get { return DropBelow ? Index + 1 : Index; }
        }

        /// <summary>
        /// Falls back to the default colour when the set has no rows.
        /// </summary>
        public Color FirstParameterColour => Parameters.FirstOrDefault()?.Colour ?? AtlasColor.Default.ToMediaColor();

        public bool HasMultipleSessions
        {
            // Counts rows, so two rows of the same set give true.
            get { return Parameters.Count > 1; }
        }

        /// <summary>
        /// Zero-based index of this set in the list of all sets.
        /// </summary>
        public int Index
        {
            // Copies the provider's list and searches it linearly on every read; returns -1 when
            // the model is not in the provider.
            get { return parameterSetProvider.ParameterSetControllers.ToList().IndexOf(Model); }
        }

        public bool InGenericXAxisMode
        {
            // The setter refreshes the unit text even when the value has not changed, because the
            // gradient suffix depends on this flag.
            private get { return inGenericXAxisMode; }
            set
            {
                inGenericXAxisMode = value;
                RefreshUnit();
            }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
            set { SetProperty(ref isAvailable, value); }
        }

        public bool IsHidden
        {
            // True as soon as any one row is hidden; false when there are no rows.
            get { return Parameters.Any(vm => vm.Model.IsHidden); }
        }

        public bool IsReferenceCursorMode
        {
            get { return isReferenceCursorMode; }
            set
            {
                // Pushed to existing rows only on change; rows created later receive the current
                // value in CreateParameterViewModel.
                if (SetProperty(ref isReferenceCursorMode, value))
                {
                    foreach (var parameter in Parameters)
                    {
                        parameter.IsReferenceCursorMode = value;
                    }
                }
            }
        }

        public LegendViewModel LegendViewModel { get; set; }

        public string Name => Model.DisplayName;

        public int NumberOfActiveStatistics
        {
            get { return activeStatistics.Count(); }
        }

        public DeferredNotificationObservableCollection<ParameterViewModel> Parameters { get; private set; }

        public StatisticLevel ReferenceCursorUses
        {
            get { return referenceCursorUses; }
            set
            {
                // Rows built later get this value through the object initializer in
                // CreateParameterViewModel.
                if (SetProperty(ref referenceCursorUses, value))
                {
                    foreach (var parameter in Parameters)
                    {
                        parameter.ReferenceCursorUses = value;
                    }
                }
            }
        }

        public bool ShowWarningIndicators
        {
            get { return showWarningIndicators; }
            set
            {
                if (SetProperty(ref showWarningIndicators, value))
                {
                    foreach (var parameter in Parameters)
                    {
                        parameter.ShowWarningIndicator = value;
                    }
                }
            }
        }

        public string StatusSign => string.Empty;

        public string StringValue => string.Empty;

        public string Unit
        {
            get { return unit; }
            private set
            {
                // Blocks both the stored value and its notification; UpdateOverallProperties can
                // still raise Unit with the old value.
                if (!disabled)
                {
                    SetProperty(ref unit, value);
                }
            }
        }

        #endregion

        #region Public Methods

        public void RemoveHighlighting()
        {
            DropAbove = false;
            DropBelow = false;
        }

        /// <summary>
        /// Positions are row indices in Parameters. Rows missing from the list are deselected and
        /// out-of-range entries are ignored; for example, [0, 2] on three rows selects the first
        /// and third.
        /// </summary>
        public void SetSelectedParameter(List<int> selectedParameterColumns)
        {
            for (var i = 0; i < Parameters.Count; i++)
            {
                var isSelected = selectedParameterColumns.Contains(i);
                Parameters[i].IsSelected = isSelected;
            }
        }

        /// <summary>
        /// Runs directly on the caller's thread, not through the subjects. Every row is removed
        /// first, so a null argument leaves the set empty.
        /// </summary>
        public void SynchroniseParameters(ICompositeSessionContainerController compositeSessionContainerController)
        {
            RemoveParameterViewModels(Parameters.ToList());

            if (compositeSessionContainerController == null)
            {
                return;
            }

            // Collects the keys of enabled composite sessions; a parameter survives only if its
            // composite session key is among them.
            var enabledCompositeSessionKeys = new HashSet<SELNEVO.Core.CompositeSessionKey>();

            foreach (var compositeSessionController in compositeSessionContainerController.CompositeSessions)
            {
                if (compositeSessionController.Enabled)
                {
                    enabledCompositeSessionKeys.Add(compositeSessionController.Key);
                }
            }

            var modelParameterControllers = Model.ParameterControllers;
            var newParameterControllers = new List<IParameterController>();

            for (var i = 0; i < modelParameterControllers.Count; i++)
            {
                var parameterController = modelParameterControllers[i];

                if (enabledCompositeSessionKeys.Contains(parameterController.CompositeSessionKey))
                {
                    newParameterControllers.Add(parameterController);
                }
            }

            // AddParameterControllers still skips any controller no longer in
            // Model.ParameterControllers.
            AddParameterControllers(newParameterControllers);
        }

        public void UnselectAllParameters()
        {
            foreach (var parameter in Parameters)
            {
                parameter.IsSelected = false;
            }
        }

        #endregion

        #region OnDisposeManagedResources

        /// <summary>
        /// Detaches the per-row handlers as well as the set-level ones, so the controllers no
        /// longer reference this view model through them.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            addParameterSubscription.Dispose();
            removeParameterSubscription.Dispose();
            UnsubscribeFromParameterSetControllerEvents();

            foreach (var parameter in Parameters)
            {
                UnsubscribeFromParameterControllerEvents(parameter.Model);
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Stops queued adds and removes and set-level events. Row handlers stay attached until
        /// disposal, but their unit refreshes no longer change Unit.
        /// </summary>
        internal void Disable()
        {
            disabled = true;
            addParameterSubscription.Dispose();
            removeParameterSubscription.Dispose();
            UnsubscribeFromParameterSetControllerEvents();
        }

        /// <summary>
        /// Updates the cached mode for future rows, forwards it to existing rows, then recomputes
        /// the gradient suffix.
        /// </summary>
        internal void UpdateCursorMode(CursorMode newCursorMode)
        {
            cursorMode = newCursorMode;

            foreach (var parameter in Parameters)
            {
                parameter.UpdateCursorMode(newCursorMode);
            }

            RefreshUnit();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the new rows outside the collection and adds them in one AddRange batch. A
        /// controller is skipped if it already has a row, so a controller listed twice gets one
        /// row.
        /// </summary>
        private void AddParameterControllers(IEnumerable<IParameterController> parameterControllers)
        {
            lock (modifyParametersLock)
            {
                var itemsToAdd = new List<ParameterViewModel>();

                foreach (var parameterController in parameterControllers)
                {
                    // Controllers already removed from the model while queued get no row.
                    if (Parameters.Any(p => p.Model == parameterController) || !Model.ParameterControllers.Contains(parameterController))
                    {
                        continue;
                    }

                    var parameterViewModel = CreateParameterViewModel(parameterController);
                    itemsToAdd.Add(parameterViewModel);
                }

                Parameters.AddRange(itemsToAdd);
            }

            // Set-level state is refreshed after the lock is released.
            IsAvailable = Model.IsAvailable;

            RefreshUnit();
            UpdateOverallProperties();
        }

        private ParameterViewModel CreateParameterViewModel(IParameterController parameterController)
        {
            // Handlers are attached before the row exists, and RemoveParameterViewModels detaches
            // them again.
            SubscribeToParameterControllerEvents(parameterController);

            return new ParameterViewModel(statisticsSettings, displayCache, activeStatistics, ShowWarningIndicators, IsReferenceCursorMode, cursorMode, parameterController)
            {
                ParameterSetViewModel = this,
                ReferenceCursorUses = ReferenceCursorUses
            };
        }

        private void HandleParameterColorChanged(object sender, ValueChangedEventArgs<AtlasColor> e)
        {
            // A colour change can alter the first row's colour, so both properties are announced.
            OnPropertyChanged(ColorPropertyChangedEventArgs);
            OnPropertyChanged(FirstParameterColourPropertyChangedEventArgs);
        }

        private void HandleParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            // Only queues the controller; the row is created later on the scheduler.
            parametersAddSubject.OnNext(e.Parameter);
        }

        private void HandleParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            // The lookup runs on the raising thread. If the row is not in the collection yet (its
            // add is still queued), nothing is queued for removal.
            var viewModel = Parameters.FirstOrDefault(p => p.Model == e.Parameter);
            if (viewModel != null)
            {
                parametersRemoveSubject.OnNext(viewModel);
            }

            // Availability is refreshed at once, without waiting for the queued removal.
            IsAvailable = Model.IsAvailable;
        }

        private void HandleParameterControllerShowUnitChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            RefreshUnit();
        }

        private void HandleParameterControllerUnitsChanged(object sender, ValueChangedEventArgs<string> e)
        {
            RefreshUnit();
        }

        private void HandleParameterIsAvailableChanged(object sender, IsAvailableChangedEventArgs isAvailableChangedEventArgs)
        {
            // Recomputes the unit too, since availability changes can come with unit changes on
            // the rows.
            IsAvailable = Model.IsAvailable;

            RefreshUnit();
        }

        private void HandleParameterIsHiddenChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            OnPropertyChanged(IsHiddenPropertyChangedEventArgs);
        }

        private void HandleParameterIsSelectedChanged(object sender, ValueChangedEventArgs<bool> e)
        {
            OnPropertyChanged(IsSelectedPropertyChangedEventArgs);
        }

        private void HandleParameterNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            OnPropertyChanged(NamePropertyChangedEventArgs);
        }

        private void RefreshUnit()
        {
            // Takes the first row whose controller shows units. If that row's units are empty,
            // Unit becomes empty even when later rows have units.
            var unit = Parameters.FirstOrDefault(p => p?.Model != null && p.Model.ShowUnits)?.Model.Units;

            if (string.IsNullOrEmpty(unit))
            {
                Unit = string.Empty;
                return;
            }

            // Example: units "V" in Gradient mode gives "V" plus the distance suffix in generic
            // X-axis mode, or the time suffix otherwise.
            if (cursorMode == CursorMode.Gradient)
            {
                string unitSuffix = InGenericXAxisMode
                    ? Resources.GradientCursorUnitSuffixDistance
                    : Resources.GradientCursorUnitSuffixTime;
                Unit = unit + unitSuffix;
            }
            else
            {
                Unit = unit;
            }
        }

        private void RemoveParameterViewModels(IEnumerable<ParameterViewModel> parameterViewModels)
        {
            lock (modifyParametersLock)
            {
                List<int> indices = new List<int>();

                // Distinct prevents the same index from being collected twice.
                foreach (var parameterViewModel in parameterViewModels.Distinct())
                {
                    var index = Parameters.IndexOf(parameterViewModel);
                    if (index != -1)
                    {
                        indices.Add(index);
                    }

                    // Handlers are detached and the back-reference cleared even when the row is
                    // not in the collection.
                    UnsubscribeFromParameterControllerEvents(parameterViewModel.Model);
                    parameterViewModel.ParameterSetViewModel = null;
                }

                Parameters.ClearRange(indices);
            }

            UpdateOverallProperties();
        }

        /// <summary>
        /// Must mirror UnsubscribeFromParameterControllerEvents handler for handler, or detached
        /// controllers would keep calling into this view model.
        /// </summary>
        private void SubscribeToParameterControllerEvents(IParameterController parameterController)
        {
            parameterController.IsAvailableChanged += HandleParameterIsAvailableChanged;
            parameterController.NameChanged += HandleParameterNameChanged;
            parameterController.UnitsChanged += HandleParameterControllerUnitsChanged;
            parameterController.ShowUnitsChanged += HandleParameterControllerShowUnitChanged;
            parameterController.IsSelectedChanged += HandleParameterIsSelectedChanged;
            parameterController.IsHiddenChanged += HandleParameterIsHiddenChanged;
            parameterController.ColorChanged += HandleParameterColorChanged;
        }

        private void SubscribeToParameterSetControllerEvents()
        {
            Model.ParameterControllerAdded += HandleParameterControllerAdded;
            Model.ParameterControllerRemoved += HandleParameterControllerRemoved;
            // Cleared is handled like a single removal, using the parameter carried in the event
            // args.
            Model.ParameterControllerCleared += HandleParameterControllerRemoved;
            // The set's own selection change is handled the same way as a parameter's selection
            // change: it re-announces IsSelected.
            Model.IsSelectedChanged += HandleParameterIsSelectedChanged;
        }

        private void UnsubscribeFromParameterControllerEvents(IParameterController parameterController)
        {
            parameterController.IsAvailableChanged -= HandleParameterIsAvailableChanged;
            parameterController.NameChanged -= HandleParameterNameChanged;
            parameterController.UnitsChanged -= HandleParameterControllerUnitsChanged;
            parameterController.ShowUnitsChanged -= HandleParameterControllerShowUnitChanged;
            parameterController.IsSelectedChanged -= HandleParameterIsSelectedChanged;
            parameterController.IsHiddenChanged -= HandleParameterIsHiddenChanged;
            parameterController.ColorChanged -= HandleParameterColorChanged;
        }

        private void UnsubscribeFromParameterSetControllerEvents()
        {
            Model.ParameterControllerAdded -= HandleParameterControllerAdded;
            Model.ParameterControllerRemoved -= HandleParameterControllerRemoved;
            Model.ParameterControllerCleared -= HandleParameterControllerRemoved;
            Model.IsSelectedChanged -= HandleParameterIsSelectedChanged;
        }

        /// <summary>
        /// Raised after every add or remove, because both the unit source and the all-selected
        /// check depend on the rows.
        /// </summary>
        private void UpdateOverallProperties()
        {
            OnPropertyChanged(UnitPropertyChangedEventArgs);
            OnPropertyChanged(IsSelectedPropertyChangedEventArgs);
        }

        #endregion
    }
}
