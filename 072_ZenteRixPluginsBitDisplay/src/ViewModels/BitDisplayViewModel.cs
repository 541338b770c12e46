/*
 * Shows parameters as rows of bits and keeps them in step with the current data point. Parameter
 * set controllers reported by ParameterSetProvider events are pushed through two Rx subjects and
 * handled on the dispatcher, which adds or removes ParameterSetViewModel entries in a collection
 * guarded by parameterSetsLock. Periodic work on the work queue asks each available set to refresh
 * one sample asynchronously; the completion handler turns the first sample of each parameter into
 * a BitArray and writes it into the bit view models. View refreshes are queued on a separate work
 * id and also make every available set use the same bit count. OnRegisterProcessors must run
 * before any rate change is processed, because it creates the throttler that
 * SetUpdateFrequencyHertz adjusts.
 */
using Autofac;
using Autofac.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Work;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Navigation;
using ZenteRix.Plugins.BitDisplay.Extensions;
using ZenteRix.Plugins.BitDisplay.Interfaces;
using ZenteRix.Plugins.BitDisplay.Properties;
using ZenteRix.Plugins.BitDisplay.Views;
using ZenteRix.Plugins.Controls.Enumerations;
using SELNEVO.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
    internal sealed partial class BitDisplayViewModel : WorkQueueUpdateableViewModelBase, IDroppable
    {
        /// <summary>
        /// Passed to SetMaximumNumberOfParameters while the view model is being constructed.
        /// </summary>
        private const int MaximumNumberOfParameters = 20;

        /// <summary>
        /// Each id is generated once per process and shared by every instance; it ties an Enqueue
        /// call to the processor registered under the same id in OnRegisterProcessors.
        /// </summary>
        internal static readonly Guid UpdateFrequencyHertzWorkId = Guid.NewGuid();
        internal static readonly Guid RefreshParametersViewWorkId = Guid.NewGuid();
        internal static readonly Guid UpdateParameterValuesWorkId = Guid.NewGuid();
        /// <summary>
        /// Returned through DataTypes; Drop acts only on DraggedParameters payloads.
        /// </summary>
        private static readonly Type[] SupportedDragDropTypes = { typeof(DraggedParameters) };

        private readonly IWorkThrottlerFactory workThrottlerFactory;
        private readonly IBitConfigurationService bitConfigurationService;
        private readonly INavigationService navigationService;
        /// <summary>
        /// Every read and write of this collection in the class holds parameterSetsLock, including
        /// reads from worker threads in UpdateParameterValues and the sample completion handler.
        /// </summary>
        private readonly DeferredNotificationObservableCollection<ParameterSetViewModel> parameterSets;
        /// <summary>
        /// Provider events can be raised on any thread, so controllers are pushed here and applied
        /// on the dispatcher by the subscriptions set up in the constructor.
        /// </summary>
        private readonly Subject<IParameterSetController> parameterSetsAddSubject = new Subject<IParameterSetController>();
        private readonly object parameterSetsLock = new object();
        private readonly Subject<IParameterSetController> parameterSetsRemoveSubject = new Subject<IParameterSetController>();
        private readonly IViewService viewService;
        /// <summary>
        /// Stays null until OnRegisterProcessors creates it from the current refresh rate.
        /// </summary>
        private IWorkThrottler workThrottler;
        private ICollectionView parametersView;

        public BitDisplayViewModel(IBitConfigurationService bitConfigurationService, IViewService viewService, INavigationService navigationService, IComponentResolver componentResolver)
            : base(componentResolver)
        {
            this.viewService = viewService;
            this.navigationService = navigationService;
            this.workThrottlerFactory = componentResolver.Resolve<IWorkThrottlerFactory>();
            this.bitConfigurationService = bitConfigurationService;
            SetMaximumNumberOfParameters(MaximumNumberOfParameters);
            parameterSets = new DeferredNotificationObservableCollection<ParameterSetViewModel>();
            // WPF takes the same lock object whenever a binding reads the collection, so the UI
            // thread and the locked code in this class never touch it at the same time.
            BindingOperations.EnableCollectionSynchronization(parameterSets, parameterSetsLock);
            BindToParameters();

            // Subscribing here, and again whenever ShouldRetrieveData becomes true, attaches each
            // handler once, because SubscribeToEvents first removes any handlers already attached.
            // Each += adds another delegate and each -= removes only one.
            SubscribeToEvents();

            // Each controller pushed to a subject is handled on the dispatcher scheduler; both
            // subscriptions go into Disposables so they end with the view model.
            IDisposable parameterSetsAddSubscription = parameterSetsAddSubject.ObserveOn(DispatcherSchedulerProvider).Subscribe(AddParameterSets);
            IDisposable parameterSetsRemoveSubscription = parameterSetsRemoveSubject.ObserveOn(DispatcherSchedulerProvider).Subscribe(RemoveParameterSets);
            Disposables.Add(parameterSetsAddSubscription);
            Disposables.Add(parameterSetsRemoveSubscription);

            SelectParameterCommand = new DelegateCommand<ParameterSetViewModel>(SelectParameter);
            ShowBitOptionsCommand = new DelegateCommand(ShowBitOptions);
            // Copies the display-wide settings named in UpdatePropertyRelatedItems into every
            // parameter set whenever they change.
            PropertyChanged += UpdatePropertyRelatedItems;
        }

        /// <summary>
        /// Rebuilt on every read, so the checked state of the toggle items always matches the
        /// current property values.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems => GetContextMenuItemsForDisplay();

        public Type[] DataTypes => SupportedDragDropTypes;

        public bool HideGrid
        {
            get => GetPropertyValue<bool>(false, nameof(HideGrid));
            set => SetPropertyValue(HideGrid, value, nameof(HideGrid));
        }

        public bool HideHeaders
        {
            get => GetPropertyValue<bool>(false, nameof(HideHeaders));
            set => SetPropertyValue(HideHeaders, value, nameof(HideHeaders));
        }

        public bool HideInactiveBits
        {
            get => GetPropertyValue<bool>(false, nameof(HideInactiveBits));
            set => SetPropertyValue(HideInactiveBits, value, nameof(HideInactiveBits));
        }

        public DisplayOrientations Orientation
        {
            get => GetPropertyValue<DisplayOrientations>(DisplayOrientations.Vertical, nameof(Orientation));
            set => SetPropertyValue(Orientation, value, nameof(Orientation));
        }

        public ICollectionView ParametersView
        {
            get => parametersView;
            private set => SetProperty(ref parametersView, value);
        }

        public ICommand SelectParameterCommand { get; }

        public ICommand ShowBitOptionsCommand { get; }

        private Color DisplayBackgroundColor => GetPropertyValue<Color>(default(Color), nameof(DisplayBackgroundColor));

        public override AtlasColor BackgroundColor
        {
            get
            {
                // A colour stored under DisplayBackgroundColor is moved to BackgroundColor the
                // first time this getter runs: the old entry is removed and the converted value is
                // written through the setter. Later reads fall through to the stored
                // BackgroundColor. A stored value equal to default(Color) looks the same as no
                // value and is not converted.
                Color displayBackgroundColor = DisplayBackgroundColor;
                if (displayBackgroundColor != default)
                {
                    // Convert it
                    Model.RemoveValue(nameof(DisplayBackgroundColor));
                    return BackgroundColor = displayBackgroundColor.ToAtlasColor();
                }

                // Black is returned when nothing has been stored.
                return GetPropertyValue(AtlasColors.Black, nameof(BackgroundColor));
            }

            set => SetPropertyValue(BackgroundColor, value, nameof(BackgroundColor));
        }

        public override bool ShouldRetrieveData
        {
            get => base.ShouldRetrieveData;

            set
            {
                // Acts only on a real change, so repeated assignments of the same value neither
                // resubscribe nor queue extra work.
                if (base.ShouldRetrieveData != value)
                {
                    base.ShouldRetrieveData = value;

                    if (value)
                    {
                        SubscribeToEvents();
                        // After subscribing, a view refresh is queued so that bit counts are
                        // brought back in line after a period without data.
                        RequestBitDisplayUpdate(true);
                    }
                    else
                    {
                        UnsubscribeFromEvents();
                    }
                }
            }
        }

        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get => GetPropertyValue<AutoDataRefreshRatesHz>(AutoDataRefreshRatesHz.FiveHertz, nameof(AutoDataRefreshRateHz));
            set
            {
                // SetPropertyValue reports whether the value changed; the new interval is queued
                // only then and is applied to the throttler by SetUpdateFrequencyHertz on the work
                // queue.
                if (SetPropertyValue(AutoDataRefreshRateHz, value, nameof(AutoDataRefreshRateHz)))
                {
                    TimeSpan v = AutoDataRefreshRateHz.ConvertToTimeSpan();

                    WorkQueue.Enqueue(UpdateFrequencyHertzWorkId, v);
                }
            }
        }

        public bool Drop(object data, IDropTarget dropTarget = null, bool removeDragSource = false)
        {
            bool result = false;
            // Any payload that is not DraggedParameters is ignored and false is returned.
            if (data is DraggedParameters pms)
            {
                // Do not do this if we are dragging data from the same display.
                if (InstanceIdentifier != pms.SourceDisplayIdentifier)
                {
                    AddParameters(pms.ParameterSetModels);
                    result = true;
                }
            }

            return result;
        }

        #region WorkQueueViewModelBase

        /// <summary>
        /// Queues a value update on every tick; the throttler and the filter registered in
        /// OnRegisterProcessors decide whether and how often UpdateParameterValues actually runs.
        /// Nothing is queued while WorkQueue is null.
        /// </summary>
        protected override void OnUpdate(TimeSpan elapsedTime)
        {
            WorkQueue?.Enqueue(UpdateParameterValuesWorkId);
        }

        protected override void OnRegisterProcessors()
        {
            // The throttler must exist before the task-pool processor below is registered with it;
            // its interval starts at the current refresh rate and later changes arrive through
            // UpdateFrequencyHertzWorkId.
            workThrottler = workThrottlerFactory.CreateWorkThrottler(AutoDataRefreshRateHz.ConvertToTimeSpan());

            // Carries the TimeSpan payload queued by the AutoDataRefreshRateHz setter and by
            // OnInitialised.
            WorkQueue.AddProcessor<TimeSpan>(UpdateFrequencyHertzWorkId, (_, rate) => SetUpdateFrequencyHertz(rate));
            // Runs on the dispatcher because it refreshes a view bound to the UI.
            WorkQueue.AddDispatcherProcessor(RefreshParametersViewWorkId, _ => RefreshParametersView());
            // Runs off the UI thread and is suppressed whenever
            // FilterBasedOnShouldDisplayProcessingExecute says data should not be processed.
            WorkQueue.AddTaskPoolProcessor(UpdateParameterValuesWorkId, _ => UpdateParameterValues(), workThrottler,
                                           context => FilterBasedOnShouldDisplayProcessingExecute());
        }

        #endregion

        #region IParameterSetAwareViewModel implementation

        protected override void NotifyShouldRetrieveDataChanged()
        {
            // Follows the same rule as the ShouldRetrieveData setter: subscribe while data is
            // wanted, unsubscribe otherwise.
            base.NotifyShouldRetrieveDataChanged();

            if (ShouldRetrieveData)
            {
                SubscribeToEvents();
            }
            else
            {
                UnsubscribeFromEvents();
            }
        }

        #endregion

        internal void AddParameters(IEnumerable<ParameterSetModel> parameterIdentifiers)
        {
            // Hands the models to the AddParameters extension together with the session service,
            // composite session container and parameter set provider.
            parameterIdentifiers.AddParameters(SessionService, CompositeSessionContainerController, ParameterSetProvider);
        }

        /// <summary>
        /// This method will convert a data value from its own base into a BitArray of binary value.
        /// For instance, if the value is a hexadecimal 000F, the returned BitArray will be 0000000000001111. 
        /// </summary>
        internal BitArray ConvertParameterValueToBitArray(IParameterController availableParameterController, decimal dataValueDecimal)
        {
            decimal originalDecimal;
            // The format string is lower-cased first, so a trailing X, O or S is accepted as well;
            // values with these formats are kept exactly as received.
            if (availableParameterController.FormatString.ToLower().EndsWith("x", StringComparison.Ordinal) || 
                availableParameterController.FormatString.ToLower().EndsWith("o", StringComparison.Ordinal) ||
                availableParameterController.FormatString.ToLower().EndsWith("s", StringComparison.Ordinal))
            {
                originalDecimal = dataValueDecimal;
            }
            else
            {
                // value will be casted to an int format if it is not an integer already.
                originalDecimal = Math.Truncate(dataValueDecimal);
            }

            // decimal.GetBits returns four ints: the low, middle and high parts of the 96-bit
            // magnitude, then a flags word holding the scale in bits 16–23 and the sign in bit 31.
            // BitArray turns them into 128 bits, with bit 0 the lowest bit of the first int. For
            // 15 the ints are {15,0,0,0}, so bits 0–3 are set. For -5 they are
            // {5,0,0,int.MinValue}: bits 0 and 2 come from the magnitude, not two's complement,
            // and bit 127 holds the sign. An untruncated 5.7 is stored as 57 with scale 1, giving
            // {57,0,0,65536}, so bit 112 is set as well.
            return new BitArray(decimal.GetBits(originalDecimal));
        }

        private void AddParameterSets(IList<IParameterSetController> parameterSetControllers)
        {
            // The lock is taken once per controller rather than around the whole loop, so UI
            // bindings can read the collection between additions.
            foreach (IParameterSetController parameterSetController in parameterSetControllers)
            {
                lock (parameterSetsLock)
                {
                    // Controllers are matched by reference; one that already has a view model is
                    // skipped, so duplicate add events create only one row.
                    ParameterSetViewModel parameterSetViewModel = parameterSets.FirstOrDefault(p => p.Model == parameterSetController);
                    if (parameterSetViewModel == null)
                    {
                        parameterSetViewModel = CreateParameterSetViewModel(parameterSetController);
                        // These three handlers are detached again in RemoveParameterSets and in
                        // OnDisposeManagedResources.
                        parameterSetViewModel.PropertyChanged += HandleParameterSetViewModelPropertyChanged;
                        parameterSetViewModel.Parameters.CollectionChanged += HandleParameterCollectionChanged;
                        parameterSetViewModel.Model.RefreshSampleDataCompleted += HandleParameterSetRefreshCompleted;
                        parameterSets.Add(parameterSetViewModel);
                    }
                }
            }

            // Force a Size update.
            RequestBitDisplayUpdate(true);
        }

        private ProcessorFilterResult FilterBasedOnShouldDisplayProcessingExecute()
        {
            // Work is suppressed unless data is being retrieved and a primary composite session
            // exists.
            return !ShouldDisplayProcessingExecute() ? ProcessorFilterResult.Suppress : ProcessorFilterResult.Continue;
        }

        private void HandleBitConfigurationServiceBitConfigurationSaved(object sender, EventArgs e)
        {
            // Each set re-reads its bits from the saved configuration first, then the queued view
            // refresh makes every set use the same bit count again.
            RefreshBits();
            RequestBitDisplayUpdate(true);
        }

        private void HandleParameterProviderParameterControllerChanged(object sender, ParameterControllerEventArgs e)
        {
            RequestBitDisplayUpdate(false);
        }

        private void HandleParameterSetControllersReordered(object sender, ParameterSetControllersEventArgs e)
        {
            // Reordering and both session sync events all lead to a full rebuild of the parameter
            // sets on the dispatcher.
            RefreshParameterSetControllers();
        }

        private void HandleParameterSetProviderDisplayIndexesRefreshed(object sender, EventArgs e)
        {
            // ICollectionView.Refresh rebuilds the view, so its order and filter are applied again
            // to the new display indexes.
            parametersView.Refresh();
        }

        private void HandleParameterSetProviderParameterControllerAdded(object sender, ParameterSetControllerEventArgs e)
        {
            // Forwarded through the subject so the set is added on the dispatcher, whatever thread
            // raised the event.
            parameterSetsAddSubject.OnNext(e.ParameterSetController);
        }

        private void HandleParameterSetProviderParameterControllerRemoved(object sender, ParameterSetControllerEventArgs e)
        {
            parameterSetsRemoveSubject.OnNext(e.ParameterSetController);
        }

        private void HandleParameterSetRefreshCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            try
            {
                // The sender is the controller whose asynchronous sample refresh has finished, as
                // started in UpdateParameterValues.
                IParameterSetController parameterSetController = (IParameterSetController)sender;
                ParameterSetViewModel parameterSetViewModel;
                // The lock covers only the lookup; the bits are updated after the lock is
                // released.
                lock (parameterSetsLock)
                {
                    parameterSetViewModel = parameterSets.FirstOrDefault(p => p.Model == parameterSetController);
                }

                if (parameterSetViewModel == null)
                {
                    // A set removed while its refresh was still running no longer has a view model
                    // and is ignored.
                    return;
                }

                foreach (IParameterController availableParameterController in parameterSetController.AvailableParameterControllers)
                {
                    // The result arrives locked. Each path that gets a non-null result reaches the
                    // finally below, which unlocks it, including the continue statements inside
                    // the try.
                    ISampleDataResult result = availableParameterController.GetSampleDataResultLocked();
                    if (result == null)
                    {
                        continue;
                    }

                    try
                    {
                        // Only the first sample is used; a missing or empty result leaves that
                        // parameter's bits as they were.
                        if (result.Result == null || result.Result.Data.Length == 0)
                        {
                            continue;
                        }

                        // Bits are updated only when the first status entry is non-zero; otherwise
                        // the previous bit states stay on screen.
                        if (result.Result.DataStatus[0] != 0)
                        {
                            ParameterViewModel parameterViewModel = parameterSetViewModel.Parameters.FirstOrDefault(p => p.Model == availableParameterController);
                            if (parameterViewModel == null)
                            {
                                continue;
                            }

                            // This cast throws OverflowException when the sample is outside the
                            // decimal range or is NaN or infinity. The catch below handles that
                            // case for this parameter, and the remaining parameters still update.
                            decimal dataValueDecimal = (decimal)result.Result.Data[0];

                            // With a hex format and a sample of 15, bits 0–3 come back set and all
                            // others clear.
                            BitArray value = ConvertParameterValueToBitArray(availableParameterController, dataValueDecimal);
                            if (value == null)
                            {
                                continue;
                            }

                            // Only as many bits are written as both sides have: with 16 bit view
                            // models and a 128-bit array, k is 16 and bits 0–15 are updated, while
                            // a set with more than 128 bit view models gets only 128 updates.
                            for (int k = Math.Min(parameterViewModel.BitViewModels.Count, value.Length), i = 0; i < k; i++)
                            {
                                parameterViewModel.UpdateBit(i, value.Get(i));
                            }
                        }
                    }
                    catch (OverflowException ex)
                    {
                        Logger.Trace(ex.Message, ex);
                    }
                    finally
                    {
                        result.Unlock();
                    }
                }
            }
            catch(OverflowException ex) // Defect 141673
            {
                Logger.Trace(ex.Message, ex);
            }
        }

        private void HandlerParameterProviderUnderlyingDataSourceChanged(object sender, EventArgs e)
        {
            RequestBitDisplayUpdate(false);
        }

        private void RefreshBits()
        {
            // The view is copied to a list before the loop, and only the sets the view currently
            // exposes are refreshed, in the view's order.
            foreach (ParameterSetViewModel parameterSetVm in parametersView.Cast<ParameterSetViewModel>().ToList())
            {
                parameterSetVm.RefreshBits();
            }
        }

        private void RefreshParameterSetControllers()
        {
            // Runs on the dispatcher, like the subject subscriptions, so the collection is changed
            // only from the UI thread here as well.
            DispatcherSchedulerProvider.Dispatcher.Schedule(() =>
            {
                // Remove all the parameters.
                RemoveParameterSets(ParameterSetProvider.ParameterSetControllers.ToList());

                // And add all the current ones back in.
                AddParameterSets(ParameterSetProvider.ParameterSetControllers.ToList());

            });
        }

        private void RemoveParameterSets(IList<IParameterSetController> parameterSetControllers)
        {
            lock (parameterSetsLock)
            {
                // The matching sets are copied to a list first, because removing items while
                // enumerating the collection itself would throw.
                foreach (ParameterSetViewModel parameterSetViewModel in parameterSets.Where(vm => parameterSetControllers.Contains(vm.Model)).ToList())
                {
                    // Handlers are detached before Dispose so a disposed set cannot raise events
                    // back into this view model.
                    parameterSetViewModel.PropertyChanged -= HandleParameterSetViewModelPropertyChanged;
                    parameterSetViewModel.Parameters.CollectionChanged -= HandleParameterCollectionChanged;
                    parameterSetViewModel.Model.RefreshSampleDataCompleted -= HandleParameterSetRefreshCompleted;
                    parameterSets.Remove(parameterSetViewModel);
                    parameterSetViewModel.Dispose();
                }

                // Queues a view refresh so the remaining sets are sized again without the removed
                // ones.
                RequestBitDisplayUpdate(true);
            }
        }

        /// <summary>
        /// Select one parameter in a BitDisplay results in the other parameters de-selected.
        /// </summary>
        private void SelectParameter(ParameterSetViewModel parameterSetViewModel)
        {
            // Only sets exposed by the view are deselected; any set the view filters out keeps its
            // selection.
            var parameterSetControllers = ParametersView.OfType<ParameterSetViewModel>().Where(vm => vm != parameterSetViewModel).Select(vm => vm.Model);
            foreach (IParameterSetController parameterSetController in parameterSetControllers)
            {
                parameterSetController.IsSelected = false;
            }

            // set the current one to be selected.
            parameterSetViewModel.Model.IsSelected = true;
        }

        private bool ShouldDisplayProcessingExecute()
        {
            // Both conditions must hold; a missing container or primary session counts as false.
            return ShouldRetrieveData && CompositeSessionContainerController?.PrimaryCompositeSession != null;
        }

        private void ShowBitOptions()
        {
            ParameterSetViewModel parameterSet;
            lock (parameterSetsLock)
            {
                // The first selected set is taken; when none is selected, nothing happens.
                parameterSet = parameterSets.FirstOrDefault(p => p.Model.IsSelected);
            }

            // The command runs outside the lock, so anything it opens does not hold
            // parameterSetsLock.
            parameterSet?.ShowBitOptionsCommand.Execute(this);
        }

        private void SubscribeToEvents()
        {
            // Keeps a late change of ShouldRetrieveData from attaching handlers to a view model
            // that has already been disposed.
            if (IsDisposed)
            {
                return;
            }

            UnsubscribeFromEvents();
            ParameterSetProvider.DisplayIndexesRefreshed += HandleParameterSetProviderDisplayIndexesRefreshed;
            ParameterSetProvider.ParameterSetControllerAdded += HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterSetControllerRemoved += HandleParameterSetProviderParameterControllerRemoved;
            ParameterSetProvider.ParameterSetControllersReordered += HandleParameterSetControllersReordered;
            ParameterSetProvider.ParameterControllerAdded += HandleParameterProviderParameterControllerChanged;
            ParameterSetProvider.ParameterControllerRemoved += HandleParameterProviderParameterControllerChanged;
            ParameterSetProvider.UnderlyingDataSourceChanged += HandlerParameterProviderUnderlyingDataSourceChanged;
            // Syncing all sets to the session and syncing one set both lead to the same full
            // rebuild as a reorder.
            ParameterSetProvider.AllParameterSetControllersSyncedToSession += HandleParameterSetControllersReordered;
            ParameterSetProvider.ParameterSetControllerSyncedToSession += HandleParameterSetControllersReordered;
            // Saved bit configurations reach the display only while it is subscribed.
            bitConfigurationService.BitConfigurationSaved += HandleBitConfigurationServiceBitConfigurationSaved;
        }

        private void SynchroniseBitCounts()
        {
            lock (parameterSetsLock)
            {
                if (parameterSets.Any())
                {
                    // Get a list of only the parameters that are presently available.
                    List<ParameterSetViewModel> availableParameterSetViewModels = parameterSets.Where(ps => ps.IsAvailable).ToList();

                    // MaxOrDefault is called such that it will return 0 in the case that the sequence has no elements.
                    int commonSize = availableParameterSetViewModels.MaxOrDefault(p => p.BitArraySize);

                    // Iterate over all the parameters, assigning the largest size to each one.
                    foreach (ParameterSetViewModel parameterSet in availableParameterSetViewModels)
                    {
                        // With available bit array sizes of 8, 16 and 32, every available set gets
                        // a Size of 32, so the rows line up.
                        parameterSet.Size = commonSize;
                    }
                }
            }
        }

        private void UnsubscribeFromEvents()
        {
            // Removing a handler that is not attached does nothing, so this can run any number of
            // times, as SubscribeToEvents and disposal need.
            ParameterSetProvider.DisplayIndexesRefreshed -= HandleParameterSetProviderDisplayIndexesRefreshed;
            ParameterSetProvider.ParameterSetControllerAdded -= HandleParameterSetProviderParameterControllerAdded;
            ParameterSetProvider.ParameterSetControllerRemoved -= HandleParameterSetProviderParameterControllerRemoved;
            ParameterSetProvider.ParameterSetControllersReordered -= HandleParameterSetControllersReordered;
            ParameterSetProvider.ParameterControllerAdded -= HandleParameterProviderParameterControllerChanged;
            ParameterSetProvider.ParameterControllerRemoved -= HandleParameterProviderParameterControllerChanged;
            ParameterSetProvider.UnderlyingDataSourceChanged -= HandlerParameterProviderUnderlyingDataSourceChanged;
            ParameterSetProvider.AllParameterSetControllersSyncedToSession -= HandleParameterSetControllersReordered;
            ParameterSetProvider.ParameterSetControllerSyncedToSession -= HandleParameterSetControllersReordered;
            bitConfigurationService.BitConfigurationSaved -= HandleBitConfigurationServiceBitConfigurationSaved;
        }

        private void UpdateParameterValues()
        {
            try
            {
                // Only the current point of the primary session is read, so each pass asks for a
                // single sample at that point.
                long time = CompositeSessionContainerController.PrimaryCompositeSession.Point;
                
                List<ParameterSetViewModel> parameterSetViewModels;
                lock (parameterSetsLock)
                {
                    // A snapshot is taken under the lock so the slow refresh calls below run
                    // without holding it.
                    parameterSetViewModels = parameterSets.ToList();
                }

                foreach (ParameterSetViewModel parameterSetViewModel in parameterSetViewModels.Where(s => s != null))
                {
                    IParameterSetController parameterSetController = parameterSetViewModel.Model;
                    if (!parameterSetController.IsAvailable)
                    {
                        continue;
                    }

                    // A new key is made for each set on each pass and is passed to
                    // RefreshSampleDataAsync with that set's request.
                    Guid key = Guid.NewGuid();
                    foreach (IParameterController controller in parameterSetController.AvailableParameterControllers)
                    {
                        // Assume that sample mode is fastest... If we could look at the rate of change of the parameters, I suppose we could pick it reasonably, but
                        // that seems onerous.
                        controller.SampleMode = SampleMode.Auto;
                    }

                    // The requested window runs from the current point to one tick later.
                    parameterSetController.Start = time;
                    parameterSetController.End = time + 1;
                    // Caching is bypassed; the result arrives later through
                    // RefreshSampleDataCompleted, which HandleParameterSetRefreshCompleted
                    // handles.
                    parameterSetController.RefreshSampleDataAsync(CompositeSessionContainerController.Key, IsLive, DataRequestFlags.NoCache, key);
                }
            }
            catch (Exception e)
            {
                // Any exception ends the whole pass and is logged; the next queued update tries
                // again.
                Logger.Error("Failed to update parameter sample values for Bit display", e);
            }
        }

        private void UpdatePropertyRelatedItems(object sender, PropertyChangedEventArgs e)
        {
            // Each value is read once before the lock and then copied into every set; other
            // property names are ignored here.
            switch (e.PropertyName)
            {
                case nameof(HideInactiveBits):
                    bool hideInactiveBits = HideInactiveBits;
                    lock (parameterSetsLock)
                    {
                        foreach (ParameterSetViewModel parameter in parameterSets)
                        {
                            parameter.HideInactiveBits = hideInactiveBits;
                        }
                    }

                    break;
                case nameof(ReverseBitOrder):
                    bool reverseBitOrderState = ReverseBitOrder;
                    lock (parameterSetsLock)
                    {
                        foreach (ParameterSetViewModel parameter in parameterSets)
                        {
                            parameter.ReverseBitOrder = reverseBitOrderState;
                        }
                    }
                    break;
                case nameof(ShowTellTaleBoxes):
                    bool showTellTaleBoxesState = ShowTellTaleBoxes;
                    lock (parameterSetsLock)
                    {
                        foreach (ParameterSetViewModel parameter in parameterSets)
                        {
                            parameter.ShowTellTaleBoxes = showTellTaleBoxesState;
                        }
                    }
                    break;
                case nameof(MinOnTimeSeconds):
                    int minOnTimeSecondsState = MinOnTimeSeconds;
                    lock (parameterSetsLock)
                    {
                        foreach (ParameterSetViewModel parameter in parameterSets)
                        {
                            parameter.MinOnTimeSeconds = minOnTimeSecondsState;
                        }
                    }
                    break;
            }
        }
        private void SetUpdateFrequencyHertz(TimeSpan value)
        {
            // Runs only through the work queue, after OnRegisterProcessors has created the
            // throttler.
            workThrottler.UpdateInterval = value;
        }

        #region Context menu related methods.
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            List<IContextMenuItemViewModel> contextMenuItems = new List<IContextMenuItemViewModel>();

            // The bit option, toggle and export items are offered only when the view shows at
            // least one set; shortcut and base items always follow.
            bool hasParameters = !ParametersView.IsEmpty;
            if (hasParameters)
            {
                contextMenuItems.Add(ContextMenuManager.CreateMenuItem(Resources.ShowBitOptions, false, ShowBitOptionsCommand));
                contextMenuItems.Add(ContextMenuManager.CreateMenuSeparator());

                // Hide Headers (toggle)
                IContextMenuItemViewModel hideHeadersMenuItem = ContextMenuManager.CreateMenuItem(Resources.DisplayPropertyHideHeadersName, true, new DelegateCommand(() => { HideHeaders = !HideHeaders; }));
                hideHeadersMenuItem.IsChecked = HideHeaders;
                contextMenuItems.Add(hideHeadersMenuItem);

                // Hide Inactive Bits
                IContextMenuItemViewModel hideInactiveBitsMenuItem = ContextMenuManager.CreateMenuItem(Resources.DisplayPropertyHideInactiveBitsName, true, new DelegateCommand(() => { HideInactiveBits = !HideInactiveBits; }));
                hideInactiveBitsMenuItem.IsChecked = HideInactiveBits;
                contextMenuItems.Add(hideInactiveBitsMenuItem);

                IContextMenuItemViewModel exportBitsMenuItem = ContextMenuManager.CreateMenuItem(Resources.ExportBitConfiguration, false, new DelegateCommand(ExportBitConfiguration));
                contextMenuItems.Add(exportBitsMenuItem);
            }

            contextMenuItems.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(hasParameters));

            contextMenuItems.AddRange(base.GetContextMenuItemsForDisplay());

            return contextMenuItems;
        }

        public bool ReverseBitOrder
        {
            get => GetPropertyValue<bool>(false, nameof(ReverseBitOrder));
            set => SetPropertyValue(ReverseBitOrder, value, nameof(ReverseBitOrder));
        }

        public bool ShowTellTaleBoxes
        {
            get => GetPropertyValue<bool>(false, nameof(ShowTellTaleBoxes));
            set => SetPropertyValue(ShowTellTaleBoxes, value, nameof(ShowTellTaleBoxes));
        }

        public int MinOnTimeSeconds
        {
            // Defaults to 10 when nothing has been stored; each set receives the value at creation
            // and on every later change.
            get => GetPropertyValue<int>(10, nameof(MinOnTimeSeconds));
            set => SetPropertyValue(MinOnTimeSeconds, value, nameof(MinOnTimeSeconds));
        }

        private void ExportBitConfiguration()
        {
            // Writes the provider's available parameter controllers, not only those shown in the
            // view.
            bitConfigurationService.WriteBitConfigToConfigFile(this.ParameterSetProvider.AvailableParameterControllers);
        }

        protected override void OnDisposeManagedResources()
        {
            // Queued work is cancelled first so no update or refresh runs against sets that are
            // about to be disposed.
            CancelWorkQueues(true);
            UnsubscribeFromEvents();

            lock (parameterSetsLock)
            {
                // Each set is unhooked from all three handlers before it is disposed, the same as
                // in RemoveParameterSets.
                foreach (ParameterSetViewModel parameterSet in parameterSets)
                {
                    parameterSet.PropertyChanged -= HandleParameterSetViewModelPropertyChanged;
                    parameterSet.Parameters.CollectionChanged -= HandleParameterCollectionChanged;
                    parameterSet.Model.RefreshSampleDataCompleted -= HandleParameterSetRefreshCompleted;
                    parameterSet.Dispose();
                }
            }

            base.OnDisposeManagedResources();
        }

        #endregion Context menu related methods.

        #region ParameterSetAwareViewModelBase overrides

        protected override void OnInitialised()
        {
            base.OnInitialised();

            // Sends the stored refresh rate to the throttler through the work queue, using the
            // same path as a later change to AutoDataRefreshRateHz.
            WorkQueue?.Enqueue(UpdateFrequencyHertzWorkId, AutoDataRefreshRateHz.ConvertToTimeSpan());
            RequestBitDisplayUpdate(true);

            foreach (IParameterSetController parameterSet in ParameterSetProvider.ParameterSetControllers)
            {
                // Controllers that exist before this display starts go through the add subject, so
                // they are added on the dispatcher just like ones that arrive later.
                parameterSetsAddSubject.OnNext(parameterSet);
            }
        }

        protected override void OnCompositeSessionEnabledChanged(ICompositeSessionController session)
        {
            // The base handler runs first, then the sets are rebuilt from the provider's current
            // controllers.
            base.OnCompositeSessionEnabledChanged(session);

            // Force a sync when the session is enabled.
            RefreshParameterSetControllers();
        }

        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            // The base handler is called only when processing should run, so point changes are
            // ignored while data is not retrieved or no primary session exists.
            if (ShouldDisplayProcessingExecute())
            {
                base.OnDataPointChanged(session);
                RequestBitDisplayUpdate(false);
            }
        }

        /// <summary>
        /// Left empty, so range changes neither reach the base handler nor queue any work; the
        /// display follows the data point only.
        /// </summary>
        protected override void OnDataRangeChanged(ICompositeSessionController session)
        {
        }

        protected override void HandleWorkbookDisplayPropertyChanged(WorkbookDisplayPropertyChanged workbookParameterPropertyChanged)
        {
            // A workbook-level change to HideInactiveBits is copied into every set before the base
            // handler runs.
            if (workbookParameterPropertyChanged.Data.PropertyName == nameof(HideInactiveBits))
            {
                lock (parameterSetsLock)
                {
                    foreach (ParameterSetViewModel p in parameterSets)
                    {
                        p.HideInactiveBits = HideInactiveBits;
                    }
                }
            }

            base.HandleWorkbookDisplayPropertyChanged(workbookParameterPropertyChanged);
        }
        #endregion

        #region ParameterSetViewModel handling.
        private ParameterSetViewModel CreateParameterSetViewModel(IParameterSetController parameterSet)
        {
            // New sets start with the display's current settings; later changes reach them through
            // UpdatePropertyRelatedItems.
            return new ParameterSetViewModel(this.bitConfigurationService,
                                             SessionService,
                                             viewService,
                                             DispatcherSchedulerProvider,
                                             navigationService,
                                             ParameterSetProvider,
                                             HideInactiveBits,
                                             ReverseBitOrder,
                                             parameterSet,
                                             ShowTellTaleBoxes,
                                             MinOnTimeSeconds);
        }

        /// <summary>
        /// We only want to force a update when certain properties change.
        /// </summary>
        private void HandleParameterSetViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A set becoming available or unavailable changes the common bit count, so a view
            // refresh is queued.
            if (e.PropertyName == nameof(ParameterSetViewModel.IsAvailable))
            {
                RequestBitDisplayUpdate(true);
            }
        }
        private void HandleParameterCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing parameters in any set can change its bit count, so a view refresh
            // is queued.
            RequestBitDisplayUpdate(true);
        }

        #endregion

        private void RefreshParametersView()
        {
            // Runs on the dispatcher through RefreshParametersViewWorkId; the view is rebuilt
            // first and then the available sets are given a common size.
            parametersView.Refresh();
            SynchroniseBitCounts();
        }

        private void RequestBitDisplayUpdate(bool refreshParameters)
        {
            // Only a true argument queues work, and it is skipped while WorkQueue is null;
            // repeated requests each add another item to the queue.
            if (refreshParameters)
            {
                WorkQueue?.Enqueue(RefreshParametersViewWorkId);
            }
        }
    }
}
