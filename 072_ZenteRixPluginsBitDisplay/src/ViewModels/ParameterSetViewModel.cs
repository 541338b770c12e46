/*
 * Presents one parameter set as a list of per-parameter bit display view models and keeps that
 * list, its display settings and its bit configuration in step with the underlying parameter set
 * controller. Add and remove events from the controller are pushed into Rx subjects and handled on
 * the dispatcher scheduler, so the observable collection changes on the UI side. Display settings
 * such as size, bit order, inactive-bit hiding, tell-tale boxes and minimum on-time are stored
 * here and copied into every child view model, both when it is created and whenever the setting
 * changes. Changes to a parameter's BitOptions or UseBitConfigFile values rebuild the shared
 * configuration, refresh any open options window for this set and then recompute each child's
 * bits.
 */
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Input;
using ActiproSoftware.Windows.Input;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Navigation;
using ZenteRix.Plugins.BitDisplay.Interfaces;
using ZenteRix.Plugins.BitDisplay.Models;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{

    /// <summary>
    /// Subscribes to the wrapped controller's events and to each child parameter's events; disposal
    /// detaches both and disposes every child view model.
    /// </summary>
    internal sealed class ParameterSetViewModel : DisposableWrapperViewModel<IParameterSetController>
    {
        private readonly ISessionService sessionService;
        private readonly IViewService viewService;
        private readonly INavigationService navigationService;
        private readonly IParameterSetProvider parameterSetProvider;
        /// <summary>
        /// Shared configuration passed to new child view models and to the options window; replaced
        /// by UpdateParameterViewModels, which reads it from the first parameter controller.
        /// </summary>
        private ParameterConfiguration parameterConfiguration;

        private static readonly PropertyChangedEventArgs NamePropertyChangedEventArgs = new PropertyChangedEventArgs("Name");

        /// <summary>
        /// Add and remove requests flow through these subjects so that the handlers run through
        /// ObserveOn on the dispatcher scheduler rather than on the thread that raised the event.
        /// </summary>
        private readonly Subject<IParameterController> parametersAddSubject = new Subject<IParameterController>();
        private readonly Subject<ParameterViewModel> parametersRemoveSubject = new Subject<ParameterViewModel>();
        private readonly IDisposable addParameterSubscription;
        private readonly IDisposable removeParameterSubscription;
        private readonly IBitConfigurationService bitConfigurationService;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private bool isAvailable;
        private bool hideInactiveBits;
        private bool reverseBitOrder;
        private bool showTellTaleBoxes;
        private int minOnTimeSeconds;
        private int? size;


        public ParameterSetViewModel(IBitConfigurationService bitConfigurationService, ISessionService sessionService, IViewService viewService, IDispatcherSchedulerProvider dispatcherSchedulerProvider, INavigationService navigationService, IParameterSetProvider parameterSetProvider, bool hideInactiveBits, bool reverseBitOrder,
             IParameterSetController parameterSetController, bool showTellTaleBoxes, int minOnTimeSeconds)
            : base(parameterSetController)
        {
            this.sessionService = sessionService;
            this.viewService = viewService;
            this.navigationService = navigationService;
            this.parameterSetProvider = parameterSetProvider;
            this.bitConfigurationService = bitConfigurationService;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.hideInactiveBits = hideInactiveBits;
            this.reverseBitOrder = reverseBitOrder;

            // These go through the setters, which check Parameters for null because the collection
            // is created further down.
            ShowTellTaleBoxes = showTellTaleBoxes;
            MinOnTimeSeconds = minOnTimeSeconds;

            // Parameters is still null at this point, so RefreshConfig only raises the size
            // notifications and parameterConfiguration keeps its default until the fallback below.
            RefreshConfig();

            if (parameterConfiguration == null)
            {
                parameterConfiguration = new ParameterConfiguration
                {
                    UseBitConfigFile = false
                };
            }

            ShowBitOptionsCommand = new DelegateCommand<BitDisplayViewModel>(ExecuteShowOptionsCommand);
            // The subscriptions must exist before SubscribeToEvents, so an add or remove raised
            // afterwards has somewhere to go; the controllers already present are then added
            // directly on the constructing thread.
            Parameters = new DeferredNotificationObservableCollection<ParameterViewModel>();

            addParameterSubscription = parametersAddSubject.ObserveOn(dispatcherSchedulerProvider)
                .Subscribe(AddParameterControllers);

            removeParameterSubscription = parametersRemoveSubject.ObserveOn(dispatcherSchedulerProvider)
                .Subscribe(RemoveParameterControllers);

            IsAvailable = Model.IsAvailable;
            SubscribeToEvents();
            AddParameterControllers(Model.ParameterControllers.ToList());
        }



        /// <summary>
        /// Rebuilds the configuration and child state only once the Parameters collection exists;
        /// bindings on BitArraySize and Size are always told to re-read.
        /// </summary>
        public void RefreshConfig()
        {
            // Dynamically update configurations for all associated ParameterViewModels, if necessary

            if (Parameters != null)
            {
                UpdateParameterViewModels();
            }

            OnPropertyChanged("BitArraySize");
            OnPropertyChanged("Size");
        }

        public ICommand ShowBitOptionsCommand { get; private set; }
        public DeferredNotificationObservableCollection<ParameterViewModel> Parameters { get; }
        public string Name => Model.Name;
        /// <summary>
        /// Position of this set in the provider's list of sets, or -1 if the provider does not hold
        /// it.
        /// </summary>
        public int Index => parameterSetProvider.ParameterSetControllers.ToList().IndexOf(Model);

        public int BitArraySize => parameterConfiguration.BitConfig.Length;

        /// <summary>
        /// An explicit size wins; while none has been set, the width follows the configuration,
        /// e.g. a BitConfig of 16 entries gives Size 16 until a value is assigned.
        /// </summary>
        public int Size
        {
            get => size ?? BitArraySize;
            set
            {
                // Only a changed value is pushed to the children, so reassigning the same size
                // does no work.
                if (size != value)
                {
                    size = value;

                    foreach (var param in Parameters)
                    {
                        param.Size = value;
                    }
                }
            }
        }


        public bool HideInactiveBits
        {
            get => hideInactiveBits;
            set
            {
                if (hideInactiveBits != value)
                {
                    hideInactiveBits = value;

                    foreach (var param in Parameters)
                    {
                        param.HideInactiveBits = value;
                    }
                }
            }
        }

        public bool ReverseBitOrder
        {
            get => reverseBitOrder;
            set
            {
                if (reverseBitOrder != value)
                {
                    reverseBitOrder = value;

                    foreach (var param in Parameters)
                    {
                        param.ReverseBitOrder = value;
                    }
                }
            }
        }

        public bool ShowTellTaleBoxes
        {
            get => showTellTaleBoxes;
            set
            {
                if (showTellTaleBoxes != value)
                {
                    showTellTaleBoxes = value;

                    // Null check is needed because the constructor assigns this before Parameters
                    // is created.
                    if (Parameters != null)
                    {
                        foreach (var param in Parameters)
                        {
                            param.ShowTellTaleBoxes = value;
                        }
                    }
                }
            }
        }

        public int MinOnTimeSeconds
        {
            get => minOnTimeSeconds;
            set
            {
                if (minOnTimeSeconds != value)
                {
                    minOnTimeSeconds = value;

                    if (Parameters != null)
                    {
                        foreach (var param in Parameters)
                        {
                            param.MinOnTimeSeconds = value;
                        }
                    }
                }
            }
        }

        public bool IsAvailable
        {
            get => isAvailable;
            set => SetProperty(ref isAvailable, value);
        }

        /// <summary>
        /// Subscriptions are disposed first so no queued add or remove runs against a collection
        /// being torn down, then the set's events are detached and any options window bound to this
        /// set is closed.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            // Remove Parameter Subscriptions
            addParameterSubscription.Dispose();
            removeParameterSubscription.Dispose();

            // Remove change event handlers from parameter set.
            UnsubscribeFromEvents();

            // Remove all associated bit options.
            viewService.CloseOpenViewModels<BitOptionsViewModel>(vm => vm.ParameterSetSetController == Model);

            // Unsubscribe change event handlers from ObservableObject properties, followed by disposal.
            foreach (var param in Parameters)
            {
                // Each child's parameter events are detached before it is disposed, so a late
                // event cannot reach a disposed child through these handlers.
                UnsubscribeFromParameterEvents(param.Model);
                param.Dispose();
            }
        }

        /// <summary>
        /// Bit options are read from the first available parameter that has a name and then applied
        /// to every child, including unavailable ones; with no such parameter nothing changes.
        /// </summary>
        public void RefreshBits()
        {
            var firstParam = Parameters.FirstOrDefault(p => p.Model.IsAvailable && p.Model.Name != null);

            if (firstParam == null)
            {
                // There is no active parameter.
                return;
            }

            bool useBitConfigFile;
            // Only the returned configuration is used here; the UseBitConfigFile flag from the out
            // parameter is ignored.
            var pc = bitConfigurationService.GetBitOptionsValue(firstParam.Model, out useBitConfigFile);

            // Refresh Parameter View Model's bit.
            foreach (var param in Parameters)
            {
                param.UpdateBits(pc);
            }
        }

        private void SubscribeToEvents()
        {
            Model.ParameterControllerAdded += HandleParameterControllerAdded;
            Model.ParameterControllerCleared += HandleParameterControllerCleared;
            Model.ParameterControllerRemoved += HandleParameterControllerRemoved;
        }

        private void UnsubscribeFromEvents()
        {
            Model.ParameterControllerAdded -= HandleParameterControllerAdded;
            Model.ParameterControllerCleared -= HandleParameterControllerCleared;
            Model.ParameterControllerRemoved -= HandleParameterControllerRemoved;
        }

        private void SubscribeToParameterEvents(IParameterController parameterController)
        {
            parameterController.ModelPropertyChanged += HandleModelPropertyChanged;
            parameterController.IsAvailableChanged += HandleParameterIsAvailableChanged;
            parameterController.NameChanged += HandleParameterNameChanged;
        }

        private void UnsubscribeFromParameterEvents(IParameterController parameterController)
        {
            parameterController.ModelPropertyChanged -= HandleModelPropertyChanged;
            parameterController.IsAvailableChanged -= HandleParameterIsAvailableChanged;
            parameterController.NameChanged -= HandleParameterNameChanged;
        }

        /// <summary>
        /// Runs on whatever thread the controller raises the event on; the subject hands the
        /// parameter to AddParameterControllers on the dispatcher.
        /// </summary>
        private void HandleParameterControllerAdded(object sender, ParameterControllerEventArgs e)
        {
            parametersAddSubject.OnNext(e.Parameter);
        }

        /// <summary>
        /// Wraps controllers that have no view model yet and inserts them at their position in the
        /// model's list, so the collection follows the model's order regardless of arrival order.
        /// </summary>
        private void AddParameterControllers(IList<IParameterController> parameterControllers)
        {
            // Store a ParameterModel to fetch configuration details from.
            var modelParameters = Model.ParameterControllers.ToList();
            // The first parameter in the model acts as the template whose bit settings are copied
            // to secondary composite-session parameters.
            ParameterModel existingParameter = null;
            if (modelParameters.Any())
            {
                existingParameter = modelParameters[0]?.Model;
            }

            // Create and add parameters to the observable collection
            foreach (var kvp in parameterControllers
                .Where(p => Parameters.All(vm => vm.Model != p))
                .Distinct()
                .ToDictionary(modelParameters.IndexOf, v => v)
                .OrderBy(kvp => kvp.Key))
            {
                var parameterController = kvp.Value;

                // Parameters of missing or disabled composite sessions should not be added.
                var compositeSessionModel = parameterSetProvider.CompositeSessionContainerController.CompositeSessions
                    .FirstOrDefault(s => s.Key == parameterController.CompositeSessionKey);
                // A parameter whose composite session cannot be found or is disabled gets no view
                // model and no event subscriptions.
                if (compositeSessionModel == null || !compositeSessionModel.Enabled)
                {
                    continue;
                }

                // If the parameter is in a secondary composite session, we copy the configuration from the primary session.
                if (parameterSetProvider.CompositeSessionContainerController.InCompareMode && !compositeSessionModel.IsPrimary)
                {
                    bool useBitConfigFile;
                    if (existingParameter != null && existingParameter.TryGetValue("UseBitConfigFile", out useBitConfigFile))
                    {
                        parameterController.SetValue("UseBitConfigFile", useBitConfigFile);
                    }

                    string bitOptions;
                    if (existingParameter != null && existingParameter.TryGetValue("BitOptions", out bitOptions))
                    {
                        parameterController.SetValue("BitOptions", bitOptions);
                    }
                }

                var vm = CreateParameterViewModel(parameterController);
                // Key is the model index, used as the insert position in the collection.
                Parameters.InsertOrAdd(kvp.Key, vm);
            }

            // Availability, configuration and bits are recomputed once after the whole batch
            // rather than per parameter.
            IsAvailable = Model.IsAvailable;
            RefreshConfig();
            RefreshBits();
        }

        /// <summary>
        /// Runs on the dispatcher; each view model is removed from the collection, detached from
        /// its parameter's events, then disposed.
        /// </summary>
        private void RemoveParameterControllers(IList<ParameterViewModel> parameterViewModels)
        {
            foreach (var viewModel in parameterViewModels)
            {
                Parameters.Remove(viewModel);
                UnsubscribeFromParameterEvents(viewModel.Model);
                viewModel.Dispose();
            }
        }

        /// <summary>
        /// Event subscription happens here, so every child created through this method has a
        /// matching unsubscribe in removal or disposal.
        /// </summary>
        private ParameterViewModel CreateParameterViewModel(IParameterController parameterController)
        {
            SubscribeToParameterEvents(parameterController);
            // New children receive the current settings of this set, so a parameter added later
            // matches those already shown.
            return new ParameterViewModel(navigationService, sessionService, HideInactiveBits, ReverseBitOrder, parameterConfiguration, parameterController) {Size = Size, ShowTellTaleBoxes = ShowTellTaleBoxes, MinOnTimeSeconds = MinOnTimeSeconds};
        }

        private void HandleParameterControllerRemoved(object sender, ParameterControllerEventArgs e)
        {
            var vm = Parameters.FirstOrDefault(p => p.Model == e.Parameter);
            if (vm != null)
            {
                parametersRemoveSubject.OnNext(vm);
            }
            IsAvailable = Model.IsAvailable;
        }

        /// <summary>
        /// A cleared parameter is handled exactly like a removed one: its view model, if any, is
        /// queued for removal.
        /// </summary>
        private void HandleParameterControllerCleared(object sender, ParameterControllerEventArgs e)
        {
            var vm = Parameters.FirstOrDefault(p => p.Model == e.Parameter);
            if (vm != null)
            {
                parametersRemoveSubject.OnNext(vm);
            }
            IsAvailable = Model.IsAvailable;
        }

        private void HandleParameterIsAvailableChanged(object sender, IsAvailableChangedEventArgs isAvailableChangedEventArgs)
        {
            IsAvailable = Model.IsAvailable;
        }

        private void HandleParameterNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // The set's Name property is re-announced when a parameter's name changes, using a
            // cached event args instance.
            OnPropertyChanged(NamePropertyChangedEventArgs);
        }

        /// <summary>
        /// At most one options window is open per parameter set; a second request while one is open
        /// does nothing.
        /// </summary>
        private void ExecuteShowOptionsCommand(BitDisplayViewModel displayViewModel)
        {
            // Only open the options screen if none is open yet for this parameter set.
            if (viewService.GetOpenViewModels<BitOptionsViewModel>().All(vm => vm.ParameterSetSetController != Model))
            {
                viewService.OpenWindow(Properties.Resources.BitOptionView,
                    new Parameter<IDisplayViewModel>(displayViewModel),
                    new Parameter<ParameterConfiguration>(parameterConfiguration),
                    new Parameter<IParameterSetController>(Model));
            }
        }

        private void HandleModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to these two values affect bit layout; the rebuild is scheduled on the
            // dispatcher because it touches open views and bound collections.
            if (e.PropertyName == "BitOptions" || e.PropertyName == "UseBitConfigFile")
            {
                dispatcherSchedulerProvider.Dispatcher.Schedule(UpdateParameterViewModels);
            }
        }

        /// <summary>
        /// Reads the configuration from the first parameter controller, pushes it to any open
        /// options window for this set, recomputes bits and then has each child apply the new
        /// configuration.
        /// </summary>
        private void UpdateParameterViewModels()
        {
            if (Model.ParameterControllers.Any())
            {
                var firstParamSetModel = Model.ParameterControllers.First();

                // An unnamed first parameter stops the whole update, so open option windows, bits
                // and child configurations are left unchanged.
                if (firstParamSetModel.Name == null)
                {
                    return;
                }

                bool useBitConfigFile;
                parameterConfiguration = bitConfigurationService.GetBitOptionsValue(firstParamSetModel, out useBitConfigFile);
                // The flag from the service is written onto the configuration it returned, so
                // consumers read both from one object.
                parameterConfiguration.UseBitConfigFile = useBitConfigFile;
            }

            foreach (var vm in viewService.GetOpenViewModels<BitOptionsViewModel>().Where(vm => vm.ParameterSetSetController == Model))
            {
                // If the bit options view is open for this parameter set, refresh the options for it.
                vm.RefreshBitOptions(parameterConfiguration);
            }

            // Must come before the per-child UpdateConfiguration calls so the active flags of bits
            // are current when configurations are applied.
            RefreshBits();

            // Update the configurations for each parameter view model.
            // This should be done after RefreshBits, so that the Active flag for bits is refreshed accordingly.
            foreach (var param in Parameters)
            {
                param.UpdateConfiguration();
            }
        }
    }
}
