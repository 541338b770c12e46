/*
 * Holds a circuit display's settings and view state, and passes each setting change, most commands
 * and every subscribed event to a CircuitDisplayController as work items on WorkQueue, each tagged
 * with a controller work id. The public setters store a value and queue the matching work only
 * when it changed. The explicit ICircuitProperties setters store values without queuing anything,
 * so state written that way starts no further controller work. The controller is built in the
 * constructor, creates its processors in OnRegisterProcessors, and is initialised in OnInitialised
 * with a snapshot of the current properties, the work queue and a throttler. Event subscriptions
 * follow ShouldRetrieveData, and on disposal they are dropped after queued work is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.ParameterDataAccess;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Extensions;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.Controllers;
using ZenteRix.Plugins.CircuitDisplay.Interfaces;
using ZenteRix.Plugins.CircuitDisplay.Properties;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs;
using SELNEVO.Core;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
    /// <summary>
    /// Several properties exist twice: once public and once as an explicit ICircuitProperties
    /// member with the same name. The caller's view of the object decides whether a write queues
    /// work.
    /// </summary>
    internal sealed class CircuitDisplayViewModel : WorkQueueUpdateableViewModelBase, ICircuitDisplayViewModel, ICircuitProperties, IKeyHandlingSupported
    {
        #region Member Variables

        /// <summary>
        /// Workbook key read in OnInitialised. A non-empty value makes this display turn
        /// CircuitFile into a global display property, and the key is then set to an empty string
        /// so that later displays skip the step.
        /// </summary>
        private const string WorkbookCurrentCircuitDisplayName = @"CurrentCircuitDisplayName";
        /// <summary>
        /// Passed to SetMaximumNumberOfParameters in the constructor, so the display takes a single
        /// parameter.
        /// </summary>
        private const int MaximumNumberOfParameters = 1;
        /// <summary>
        /// Bounds used by the CircuitRotationAngle setter. An angle at or beyond either bound is
        /// reduced with the remainder operator.
        /// </summary>
        private const double MinCircuitRotation = -360.0;
        private const double MaxCircuitRotation = 360.0;

        /// <summary>
        /// Does the display's processing. It is created in the constructor and driven through
        /// queued work ids, plus direct calls for initialisation, processor creation, the
        /// auto-resolution check, color bar unsubscription and disposal.
        /// </summary>
        private readonly CircuitDisplayController circuitDisplayController;
        /// <summary>
        /// Constructed here rather than resolved. Its refreshed, unresolved and reset events reach
        /// the controller only while this view model is subscribed.
        /// </summary>
        private readonly ICircuitInformationProvider circuitInformationProvider;
        private readonly ICircuitService circuitService;
        private readonly IContextMenuManager contextMenuManager;
        private readonly IDisplayPropertyService displayPropertyService;
        /// <summary>
        /// Created per instance from InstanceIdentifier and disposed together with this view model.
        /// </summary>
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ISessionService sessionService;
        private readonly IViewFactory viewFactory;
        private readonly IWorkbookService workbookService;
        private readonly IWorkThrottlerFactory workThrottlerFactory;
        /// <summary>
        /// Each backing field below is written both by a public setter, which queues work, and by
        /// an explicit ICircuitProperties setter, which does not.
        /// </summary>
        private CircuitData circuitData;
        private CircuitViewModel circuitViewModel;
        /// <summary>
        /// Built in OnInitialised from the refresh rate at that moment. Later rate changes reach
        /// the controller as a work item instead.
        /// </summary>
        private IWorkThrottler workThrottler;
        private IXAxisMappingInstance xAxisMappingInstance;
        private IColorBarControlViewModel colorBarControlViewModel;
        private SectorsViewModel sectorsViewModel;
        private SegmentsViewModel segmentsViewModel;
        private string distanceValue;
        private bool distanceVisible;
        private string parameterValue;
        private Size size;
        private string xAxisMappingInstanceErrorText;
        private bool xAxisMappingInstanceErrorVisible;
        #endregion

        public CircuitDisplayViewModel(IComponentResolver componentResolver) : base(componentResolver)
        {
            // The services are resolved first because the information provider and the controller
            // built below take them or their siblings.
            viewFactory = componentResolver.Resolve<IViewFactory>();
            circuitService = componentResolver.Resolve<ICircuitService>();
            sessionService = componentResolver.Resolve<ISessionService>();
            workbookService = componentResolver.Resolve<IWorkbookService>();
            contextMenuManager = componentResolver.Resolve<IContextMenuManager>();
            displayPropertyService = componentResolver.Resolve<IDisplayPropertyService>();
            workThrottlerFactory = componentResolver.Resolve<IWorkThrottlerFactory>();

            var configurationService = componentResolver.Resolve<IConfigurationService>();
            var pdaService = componentResolver.Resolve<IPdaService>();

            circuitInformationProvider = new CircuitInformationProvider(
                configurationService,
                circuitService,
                pdaService,
                Logger);

            var keyHandlingServiceFactory = componentResolver.Resolve<IKeyHandlingServiceFactory>();
            // The generate-circuit key handler is registered for this instance's identifier.
            // ExecuteGenerateCircuit still compares the input's ViewModelId before acting.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
            keyHandlingService.RegisterKeyInputHandler(
                Commands.InputCommandId.GenerateCircuitInstance,
                ExecuteGenerateCircuit);

            // Gives the parameter set provider the current XAxisMappingInstance before the
            // controller, which receives the same provider, is created.
            ParameterSetProvider.SetXAxisMappingInstance(XAxisMappingInstance);

            // Built after the information provider, because it takes that provider along with the
            // resolver, logger, parameter set provider and this instance.
            circuitDisplayController = new CircuitDisplayController(
                componentResolver,
                Logger,
                ParameterSetProvider,
                circuitInformationProvider,
                this);

            // Starts from the circuit service's busy state at construction time.
            IsBusy = circuitService.IsBusy;
            var viewService = componentResolver.Resolve<IViewService>();
            // Edit opens the circuit editor window with the result of CircuitData.Clone() rather
            // than the displayed instance. The command can run only while CircuitData is not null,
            // which also keeps the Clone call from running on null.
            EditCommand = new DelegateCommand(
                () => viewService.OpenOrActivateWindow(
                    Resources.CircuitEditorWindow,
                    new Parameter<CircuitData>((CircuitData)CircuitData.Clone())),
                () => CircuitData != null);

            AutoGenerateCircuitCommand = new DelegateCommand(ExecuteAutoGenerateCircuit);

            SetMaximumNumberOfParameters(MaximumNumberOfParameters);

            // This collection is handed to the controller inside CommonCircuitProperties in
            // OnInitialised. Its items are disposed in OnDisposeManagedResources.
            Parameters = new DeferredNotificationObservableCollection<ParameterViewModel>();

            // Takes a nullable point. Its handler ignores null points.
            MoveToPointOnCircuitCommand = new DelegateCommand<Point?>(ExecuteMoveToPointOnCircuitCommand);

            RestartPannerCommand = new DelegateCommand(ExecuteRestartPannerCommand);
        }

        #region Public properties

        /// <summary>
        /// Stored display property, High when unset. A change queues the new rate for the
        /// controller, while the throttler built in OnInitialised keeps the interval it was created
        /// with.
        /// </summary>
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get => GetPropertyValue(AutoDataRefreshRatesHz.High);
            set
            {
                if (SetPropertyValue(AutoDataRefreshRateHz, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.UpdateFrequencyHertzWorkId, value);
                }
            }
        }

        public ICommand AutoGenerateCircuitCommand { get; }

        /// <summary>
        /// A stored System.Windows.Media color takes precedence. When one is present, it is removed
        /// from the model, converted and written through the setter, so later reads skip this
        /// branch and return the stored AtlasColor, which defaults to black.
        /// </summary>
        public override AtlasColor BackgroundColor
        {
            get
            {
                var backgroundColor = DisplayBackgroundColor;
                if (backgroundColor != default(System.Windows.Media.Color))
                {
                    Model.RemoveValue(nameof(DisplayBackgroundColor));
                    return BackgroundColor = backgroundColor.ToAtlasColor();
                }

                return GetPropertyValue(AtlasColors.Black);
            }

            set => SetPropertyValue(BackgroundColor, value);
        }

        /// <summary>
        /// A change queues a circuit data update. Assigning the same reference again queues
        /// nothing, because SetProperty reports no change.
        /// </summary>
        public CircuitData CircuitData
        {
            get => circuitData;
            set
            {
                if (SetProperty(ref circuitData, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.UpdateCircuitDataWorkId, value);
                }
            }
        }

        /// <summary>
        /// Stores without queuing work, but raises a CircuitFile notification because the
        /// CircuitFile getter can read the file from the circuit data.
        /// </summary>
        CircuitData ICircuitProperties.CircuitData
        {
            set
            {
                if (SetProperty(ref circuitData, value))
                {
                    NotifyPropertyChanged(nameof(CircuitFile));
                }
            }
        }

        /// <summary>
        /// Under automatic circuit resolution, the file always comes from the Auto entry's File,
        /// whatever value is stored. Otherwise the stored value is returned, with that Auto file as
        /// its default. Null writes are dropped, so the stored file cannot be cleared through this
        /// setter.
        /// </summary>
        public string CircuitFile
        {
            get
            {
                if (circuitDisplayController.IsConfiguredForAutoCircuitResolution())
                {
                    return CircuitData.Auto.File;
                }

                return GetPropertyValue(CircuitData.Auto.File);
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (SetPropertyValue(CircuitFile, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetCircuitFileWorkId, value);
                }
            }
        }

        /// <summary>
        /// Same null rule as the public setter, but the file is only stored and
        /// SetCircuitFileWorkId is not queued.
        /// </summary>
        string ICircuitProperties.CircuitFile
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                SetPropertyValue(CircuitFile, value);
            }
        }

        /// <summary>
        /// Stored angle, 0 when unset.
        /// </summary>
        public double CircuitRotationAngle
        {
            get => GetPropertyValue(0.0);
            set
            {
                // The C# remainder keeps the dividend's sign. For example, -450 % -360 = -90, -360
                // becomes zero, 400 % 360 = 40 and 720 becomes zero, so a stored angle stays
                // strictly between -360 and 360. Values already inside that range pass through
                // unchanged.
                if (value <= MinCircuitRotation)
                {
                    value %= MinCircuitRotation;
                }

                if (value >= MaxCircuitRotation)
                {
                    value %= MaxCircuitRotation;
                }

                if (SetPropertyValue(CircuitRotationAngle, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetCircuitRotationAngleWorkId, value);
                }
            }
        }

        /// <summary>
        /// The public set queues the new view model for the controller. The interface setter below
        /// only stores it.
        /// </summary>
        public CircuitViewModel CircuitViewModel
        {
            get => circuitViewModel;
            set
            {
                if (SetProperty(ref circuitViewModel, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetCircuitViewModelWorkId, value);
                }
            }
        }

        CircuitViewModel ICircuitProperties.CircuitViewModel
        {
            set => SetProperty(ref circuitViewModel, value);
        }

        /// <summary>
        /// Same pattern as CircuitViewModel: the public set queues the color bar view model, and
        /// the interface set stores it silently.
        /// </summary>
        public IColorBarControlViewModel ColorBarControlViewModel
        {
            get => colorBarControlViewModel;
            set
            {
                if (SetProperty(ref colorBarControlViewModel, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetColorBarControlViewModelWorkId, value);
                }
            }
        }

        IColorBarControlViewModel ICircuitProperties.ColorBarControlViewModel
        {
            set => SetProperty(ref colorBarControlViewModel, value);
        }

        /// <summary>
        /// Visibility has no work id of its own. A change resends the current color bar view model
        /// under SetColorBarControlViewModelWorkId, and a workbook change to this property takes
        /// the same path.
        /// </summary>
        public bool ColorBarVisible
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(ColorBarVisible, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetColorBarControlViewModelWorkId, colorBarControlViewModel);
                }
            }
        }

        /// <summary>
        /// Rebuilt on each read, so the menu always lists the current commands and options.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems => GetContextMenuItemsForDisplay();

        /// <summary>
        /// The default color means that no such value is stored. The BackgroundColor getter relies
        /// on this to decide whether to convert.
        /// </summary>
        private System.Windows.Media.Color DisplayBackgroundColor =>
            GetPropertyColorValue(default(System.Windows.Media.Color));

        /// <summary>
        /// Set directly and queues no work. The same holds for DistanceVisible and ParameterValue
        /// below.
        /// </summary>
        public string DistanceValue
        {
            get => distanceValue;
            set => SetProperty(ref distanceValue, value);
        }

        public bool DistanceVisible
        {
            get => distanceVisible;
            set => SetProperty(ref distanceVisible, value);
        }

        public ICommand EditCommand { get; }

        /// <summary>
        /// Stored, false when unset. The public set queues SetIsAutoWorkId on change, and the
        /// interface set below only stores.
        /// </summary>
        public bool IsAuto
        {
            get => GetPropertyValue(false);
            set
            {
                if (SetPropertyValue(IsAuto, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetIsAutoWorkId, value);
                }
            }
        }

        bool ICircuitProperties.IsAuto
        {
            set => SetPropertyValue(IsAuto, value);
        }

        /// <summary>
        /// Interface writes are passed straight to IsLive.
        /// </summary>
        bool ICircuitProperties.IsLive
        {
            set => IsLive = value;
        }

        /// <summary>
        /// Bound to pointer input. Its handler queues a move only while the left mouse button is
        /// held down.
        /// </summary>
        public DelegateCommand<Point?> MoveToPointOnCircuitCommand { get; set; }

        /// <summary>
        /// Created once in the constructor and cleared on disposal, after each item has been
        /// disposed.
        /// </summary>
        public DeferredNotificationObservableCollection<ParameterViewModel> Parameters { get; }

        public string ParameterValue
        {
            get => parameterValue;
            set => SetProperty(ref parameterValue, value);
        }

        public ICommand RestartPannerCommand { get; set; }

        /// <summary>
        /// Public set queues the new sectors view model. The interface set only stores it.
        /// </summary>
        public SectorsViewModel SectorsViewModel
        {
            get => sectorsViewModel;
            set
            {
                if (SetProperty(ref sectorsViewModel, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetSectorsViewModelWorkId, value);
                }
            }
        }

        SectorsViewModel ICircuitProperties.SectorsViewModel
        {
            set => SetProperty(ref sectorsViewModel, value);
        }

        /// <summary>
        /// Shown by default. A change queues SetSectorsVisibleWorkId, and the workbook handler
        /// queues the current value again when the workbook reports this property.
        /// </summary>
        public bool SectorsVisible
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(SectorsVisible, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetSectorsVisibleWorkId, value);
                }
            }
        }

        /// <summary>
        /// Same pattern as SectorsViewModel, but for segments.
        /// </summary>
        public SegmentsViewModel SegmentsViewModel
        {
            get => segmentsViewModel;
            set
            {
                if (SetProperty(ref segmentsViewModel, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetSegmentsViewModelWorkId, value);
                }
            }
        }

        SegmentsViewModel ICircuitProperties.SegmentsViewModel
        {
            set => SetProperty(ref segmentsViewModel, value);
        }

        /// <summary>
        /// Shown by default. It queues SetSegmentsVisibleWorkId on change and when the workbook
        /// reports it.
        /// </summary>
        public bool SegmentsVisible
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(SegmentsVisible, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetSegmentsVisibleWorkId, value);
                }
            }
        }

        /// <summary>
        /// Defaults to the API's default color bar name. When a write does not change the value, a
        /// notification is still raised, so bindings re-read the stored name instead of keeping
        /// what was typed or picked.
        /// </summary>
        public string SelectedColorBarName
        {
            get => GetPropertyValue(Api.Properties.Resources.DefaultColorBarName);
            set
            {
                if (SetPropertyValue(SelectedColorBarName, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetSelectedColorBarNameWorkId, value);
                }
                else
                {
                    NotifyPropertyChanged(nameof(SelectedColorBarName));
                }
            }
        }

        /// <summary>
        /// Stores without queuing work, and raises the notification only when the value changed.
        /// </summary>
        string ICircuitProperties.SelectedColorBarName
        {
            set
            {
                if (SetPropertyValue(SelectedColorBarName, value))
                {
                    NotifyPropertyChanged(nameof(SelectedColorBarName));
                }
            }
        }

        /// <summary>
        /// View size, held in the field. No work is queued for it.
        /// </summary>
        public Size Size
        {
            get => size;
            set => SetProperty(ref size, value);
        }

        /// <summary>
        /// True when unset. It is also queued again by the workbook handler when the workbook
        /// reports a change to it.
        /// </summary>
        public bool UseGlobalCircuitDefinition
        {
            get => GetPropertyValue(true);
            set
            {
                if (SetPropertyValue(UseGlobalCircuitDefinition, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetUseGlobalCircuitDefinitionWorkId, value);
                }
            }
        }

        /// <summary>
        /// A public set queues the new mapping for the controller. The constructor hands the
        /// initial value to ParameterSetProvider directly.
        /// </summary>
        public IXAxisMappingInstance XAxisMappingInstance
        {
            get => xAxisMappingInstance;
            set
            {
                if (SetProperty(ref xAxisMappingInstance, value))
                {
                    WorkQueue.Enqueue(CircuitDisplayController.SetXAxisMappingInstanceWorkId, value);
                }
            }
        }

        IXAxisMappingInstance ICircuitProperties.XAxisMappingInstance
        {
            set => SetProperty(ref xAxisMappingInstance, value);
        }

        /// <summary>
        /// Set without queuing work. Only the visibility flag below informs the controller.
        /// </summary>
        public string XAxisMappingInstanceErrorText
        {
            get => xAxisMappingInstanceErrorText;
            set => SetProperty(ref xAxisMappingInstanceErrorText, value);
        }

        /// <summary>
        /// Queues work only when the flag actually changes. The interface setter below stores it
        /// without queuing.
        /// </summary>
        public bool XAxisMappingInstanceErrorVisible
        {
            get => xAxisMappingInstanceErrorVisible;
            set
            {
                if (SetProperty(ref xAxisMappingInstanceErrorVisible, value))
                {
                    WorkQueue.Enqueue(
                        CircuitDisplayController.SetXAxisMappingInstanceErrorVisibleWorkId,
                        value);
                }
            }
        }

        bool ICircuitProperties.XAxisMappingInstanceErrorVisible
        {
            set => SetProperty(ref xAxisMappingInstanceErrorVisible, value);
        }

        #endregion

        #region DisplayViewModelBase overrides

        /// <summary>
        /// Items run in this order: Edit, Auto Generate with its shortcut text, the keyboard
        /// shortcut items, the option items under the "Circuit Display" label, and then the base
        /// items.
        /// </summary>
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            var contextMenuItems = new List<IContextMenuItemViewModel>
            {
                contextMenuManager.CreateMenuItem(Resources.Edit, false, EditCommand),
                contextMenuManager.CreateMenuItem(
                    Resources.AutoGenerateCircuit,
                    Resources.AutoGenerateCircuitShortcut,
                    false,
                    AutoGenerateCircuitCommand)
            };

            contextMenuItems.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay());
            contextMenuItems.AddRange(GetContextMenuOptionsForDisplay("Circuit Display"));
            contextMenuItems.AddRange(base.GetContextMenuItemsForDisplay());

            return contextMenuItems;
        }

        /// <summary>
        /// Base handling runs first. Each property with its own work id queues its current value,
        /// ColorBarVisible resends the color bar view model as its setter does, and any other
        /// property name is passed to the controller as text.
        /// </summary>
        protected override void HandleWorkbookDisplayPropertyChanged(WorkbookDisplayPropertyChanged obj)
        {
            base.HandleWorkbookDisplayPropertyChanged(obj);

            switch (obj.Data.PropertyName)
            {
                case nameof(UseGlobalCircuitDefinition):
                    WorkQueue.Enqueue(
                        CircuitDisplayController.SetUseGlobalCircuitDefinitionWorkId,
                        UseGlobalCircuitDefinition);
                    break;
                case nameof(CircuitData):
                    WorkQueue.Enqueue(CircuitDisplayController.UpdateCircuitDataWorkId, CircuitData);
                    break;
                case nameof(CircuitFile):
                    WorkQueue.Enqueue(CircuitDisplayController.SetCircuitFileWorkId, CircuitFile);
                    break;
                case nameof(CircuitRotationAngle):
                    WorkQueue.Enqueue(CircuitDisplayController.SetCircuitRotationAngleWorkId, CircuitRotationAngle);
                    break;
                case nameof(SectorsVisible):
                    WorkQueue.Enqueue(CircuitDisplayController.SetSectorsVisibleWorkId, SectorsVisible);
                    break;
                case nameof(SegmentsVisible):
                    WorkQueue.Enqueue(CircuitDisplayController.SetSegmentsVisibleWorkId, SegmentsVisible);
                    break;
                case nameof(ColorBarVisible):
                    WorkQueue.Enqueue(
                        CircuitDisplayController.SetColorBarControlViewModelWorkId,
                        colorBarControlViewModel);
                    break;
                default:
                    WorkQueue.Enqueue(
                        CircuitDisplayController.HandleWorkbookDisplayPropertyChangedWorkId,
                        obj.Data.PropertyName);
                    break;
            }
        }

        /// <summary>
        /// Base handling runs first, so ShouldRetrieveData is already current. WorkQueue is
        /// null-checked here, unlike elsewhere, so a change made before any queue exists only
        /// subscribes to events.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();

            if (ShouldRetrieveData)
            {
                SubscribeToEvents();
                WorkQueue?.Enqueue(CircuitDisplayController.NotifyShouldRetrieveDataWorkId);
            }
            else
            {
                UnsubscribeFromEvents();
            }
        }

        /// <summary>
        /// Attaches to the new container controller after the base update. The changed work item is
        /// queued even when the new controller is null.
        /// </summary>
        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();

            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionChanged += HandlePrimarySessionChanged;
            }

            WorkQueue.Enqueue(CircuitDisplayController.OnCompositeSessionContainerChangedWorkId,
                CompositeSessionContainerController);
        }

        /// <summary>
        /// Detaches from the current container controller before it is replaced, so the outgoing
        /// controller stops calling HandlePrimarySessionChanged.
        /// </summary>
        protected override void OnCompositeSessionContainerChanging()
        {
            base.OnCompositeSessionContainerChanging();

            if (CompositeSessionContainerController != null)
            {
                CompositeSessionContainerController.PrimaryCompositeSessionChanged -= HandlePrimarySessionChanged;
            }
        }

        /// <summary>
        /// Only queues work; the base implementation is not called.
        /// </summary>
        protected override void OnCompositeSessionEnabledChanged(ICompositeSessionController session)
        {
            WorkQueue.Enqueue(CircuitDisplayController.OnCompositeSessionEnabledChangedWorkId);
        }

        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            base.OnDataPointChanged(session);
            WorkQueue.Enqueue(CircuitDisplayController.OnDataPointChangedWorkId);
        }

        /// <summary>
        /// A data range change queues nothing and skips base handling.
        /// </summary>
        protected override void OnDataRangeChanged(ICompositeSessionController session)
        {
        }

        /// <summary>
        /// Queued work is cancelled first, so no work item runs while the controller and parameters
        /// are torn down. Parameter view models are disposed before the collection is cleared, and
        /// base cleanup runs last.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            CancelWorkQueues(true);

            UnsubscribeFromEvents();

            foreach (var parameterViewModel in Parameters)
            {
                parameterViewModel.Dispose();
            }

            circuitDisplayController.Dispose();
            Parameters.Clear();
            keyHandlingService.Dispose();

            base.OnDisposeManagedResources();
        }

        protected override void OnInitialised()
        {
            // The throttler must exist before controller initialisation below, which receives it,
            // and it uses the refresh rate at this moment.
            workThrottler = workThrottlerFactory.CreateWorkThrottler(AutoDataRefreshRateHz.ConvertToTimeSpan());

            base.OnInitialised();

            // Subscribes here as well as on ShouldRetrieveData changes, so a display that already
            // retrieves data at initialisation receives events.
            if (ShouldRetrieveData)
            {
                SubscribeToEvents();
            }

            // Snapshot of the current property values for the controller. Parameters is passed as
            // the live collection itself, not as a copy of its items.
            var commonProperties = new CommonCircuitProperties
            {
                AutoDataRefreshRateHz = AutoDataRefreshRateHz,
                CircuitData = CircuitData,
                CircuitFile = CircuitFile,
                CircuitRotationAngle = CircuitRotationAngle,
                CircuitViewModel = CircuitViewModel,
                ColorBarControlViewModel = ColorBarControlViewModel,
                IsAuto = IsAuto,
                Parameters = Parameters,
                SectorsViewModel = SectorsViewModel,
                SectorsVisible = SectorsVisible,
                SegmentsViewModel = SegmentsViewModel,
                SegmentsVisible = SegmentsVisible,
                SelectedColorBarName = SelectedColorBarName,
                UseGlobalCircuitDefinition = UseGlobalCircuitDefinition,
                XAxisMappingInstance = XAxisMappingInstance,
                XAxisMappingInstanceErrorVisible = XAxisMappingInstanceErrorVisible
            };

            circuitDisplayController.Initialise(
                commonProperties,
                WorkQueue,
                workThrottler,
                ScopeIdentity);

            // A non-empty workbook value makes this display build a display properties view model
            // for itself and mark CircuitFile as a global value. The key is then emptied, so a
            // later display does not repeat the step.
            var currentCircuitDisplayName =
                workbookService.CurrentWorkbook.GetValue(WorkbookCurrentCircuitDisplayName, (string) null);
            if (!string.IsNullOrEmpty(currentCircuitDisplayName))
            {
                var displayPropertiesViewModel =
                     (IDisplayPropertiesViewModel)viewFactory.CreateView(DisplayPropertiesViewName)
                         .DataContext;
                displayPropertiesViewModel.SetDisplayViewModel(this);
                displayPropertyService.MakeGlobalValue(
                    displayPropertiesViewModel,
                    nameof(CircuitFile));
                workbookService.CurrentWorkbook.SetValue(WorkbookCurrentCircuitDisplayName, string.Empty);
            }

            // Queued last, after the controller has been initialised and any global file setting
            // has been applied.
            WorkQueue.Enqueue(CircuitDisplayController.OnInitialisedWorkId);
        }

        /// <summary>
        /// Base handling runs first, then the same controllers are queued for the display
        /// controller.
        /// </summary>
        protected override void OnParameterAdded(
            IParameterController parameterController,
            IParameterSetController parameterSetController)
        {
            base.OnParameterAdded(parameterController, parameterSetController);
            WorkQueue.Enqueue(
                CircuitDisplayController.OnParameterAddedWorkId,
                parameterController,
                parameterSetController);
        }

        protected override void OnParameterCleared(IParameterController parameterController)
        {
            base.OnParameterCleared(parameterController);
            WorkQueue.Enqueue(CircuitDisplayController.OnParameterClearedWorkId, parameterController);
        }

        /// <summary>
        /// The controller creates its processors on this view model's queue, using the shared
        /// throttler factory.
        /// </summary>
        protected override void OnRegisterProcessors()
        {
            circuitDisplayController.CreateProcessors(WorkQueue, workThrottlerFactory);
        }

        #endregion

        private void ExecuteAutoGenerateCircuit()
        {
            WorkQueue.Enqueue(CircuitDisplayController.ExecuteAutoGenerateCircuitWorkId);
        }

        /// <summary>
        /// Input triggers generation only when its ViewModelId matches this instance, so other
        /// displays' key presses are ignored.
        /// </summary>
        private void ExecuteGenerateCircuit(object sender, IInputInfo keyInputInfo)
        {
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                ExecuteAutoGenerateCircuit();
            }
        }

        /// <summary>
        /// A point is queued only while the left mouse button is down, so pointer movement without
        /// a press does nothing.
        /// </summary>
        private void ExecuteMoveToPointOnCircuitCommand(Point? obj)
        {
            if (!obj.HasValue || Mouse.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            WorkQueue.Enqueue(CircuitDisplayController.ExecuteMoveToPointOnCircuitCommandWorkId, obj.Value);
        }

        private void ExecuteRestartPannerCommand()
        {
            WorkQueue.Enqueue(CircuitDisplayController.ExecuteRestartPannerCommandWorkId);
        }

        /// <summary>
        /// None of the event handlers below does any processing. Each queues a work id plus the
        /// event data the controller needs, so the handling happens on the work queue.
        /// </summary>
        private void HandleAllParameterSetControllersSyncedToSession(object sender, ParameterSetControllersEventArgs e)
        {
            WorkQueue.Enqueue(CircuitDisplayController.AllParameterSetControllersSyncedToSessionWorkId);
        }

        /// <summary>
        /// Returns without queuing when no controller is present.
        /// </summary>
        private void HandleCircuitCollectionChanged(object sender, EventArgs e)
        {
            if (circuitDisplayController == null)
            {
                return;
            }

            WorkQueue.Enqueue(CircuitDisplayController.CircuitCollectionChangedWorkId);
        }

        private void HandleCircuitInformationProviderCircuitInformationRefreshed(
            object sender,
            CircuitInformationEventArgs e)
        {
            WorkQueue.Enqueue(
                CircuitDisplayController.CircuitInformationProviderCircuitInformationRefreshedWorkId,
                e.CircuitData,
                e.CompositeSessionKey);
        }

        private void HandleCircuitInformationProviderCircuitInformationReset(object sender, EventArgs eventArgs)
        {
            WorkQueue.Enqueue(CircuitDisplayController.CircuitInformationProviderCircuitInformationResetWorkId);
        }

        private void HandleCircuitInformationProviderCircuitUnresolved(object sender, EventArgs e)
        {
            WorkQueue.Enqueue(CircuitDisplayController.CircuitInformationProviderCircuitUnresolvedWorkId);
        }

        private void HandleCompositeSessionContainerControllerSet(object sender, EventArgs e)
        {
            WorkQueue.Enqueue(CircuitDisplayController.CompositeSessionContainerControllerSetWorkId);
        }

        private void HandleParameterSetProviderParameterSetControllerAdded(object sender, ParameterSetControllerEventArgs e)
        {
            WorkQueue.Enqueue(
                CircuitDisplayController.ParameterSetProviderParameterSetControllerAddedWorkId,
                e.ParameterSetController);
        }

        private void HandlePrimarySessionChanged(object sender, PrimaryCompositeSessionChangedEventArgs e)
        {
            WorkQueue.Enqueue(CircuitDisplayController.PrimarySessionChangedWorkId);
        }

        /// <summary>
        /// A circuit data with no circuit gives a null id. The file is passed as it is.
        /// </summary>
        private void HandleSelectedCircuitChanged(object sender, CircuitData args)
        {
            WorkQueue.Enqueue(
                CircuitDisplayController.SelectedCircuitChangedWorkId,
                args.Circuit?.Id,
                args.File);
        }

        /// <summary>
        /// Passes the loading container's identifier together with the loaded session controller.
        /// </summary>
        private void HandleSessionServiceCompositeSessionLoaded(
            object sender,
            CompositeSessionControllerEventArgs e)
        {
            WorkQueue.Enqueue(
                CircuitDisplayController.SessionServiceCompositeSessionLoadedWorkId,
                e.CompositeSessionContainerController.InstanceIdentifier,
                e.CompositeSessionController);
        }

        /// <summary>
        /// Like HandleCircuitCollectionChanged, it queues nothing when no controller is present,
        /// and it passes only the container's identifier.
        /// </summary>
        private void HandleSessionServiceCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            if (circuitDisplayController == null)
            {
                return;
            }

            WorkQueue.Enqueue(
                CircuitDisplayController.SessionServiceCompositeSessionParametersChangedWorkId,
                e.CompositeSessionContainerController.InstanceIdentifier);
        }

        /// <summary>
        /// Passes the removed session's key and its container's identifier.
        /// </summary>
        private void HandleSessionServiceCompositeSessionUnloaded(
            object sender,
            CompositeSessionRemovedEventArgs e)
        {
            WorkQueue.Enqueue(
                CircuitDisplayController.SessionServiceCompositeSessionUnloadedWorkId,
                e.CompositeSessionKey,
                e.CompositeSessionContainerInstanceIdentifier);
        }

        private void HandleWorkbookXAxisMappingChanged(object sender, EventArgs eventArgs)
        {
            WorkQueue.Enqueue(CircuitDisplayController.WorkbookXAxisMappingChangedWorkId);
        }

        /// <summary>
        /// Does nothing once disposed, so a ShouldRetrieveData change arriving after disposal
        /// cannot attach handlers again.
        /// </summary>
        private void SubscribeToEvents()
        {
            if (IsDisposed)
            {
                return;
            }

            sessionService.CompositeSessionLoaded += HandleSessionServiceCompositeSessionLoaded;
            sessionService.CompositeSessionParametersChanged += HandleSessionServiceCompositeSessionParametersChanged;
            sessionService.CompositeSessionUnloaded += HandleSessionServiceCompositeSessionUnloaded;
            circuitService.CircuitChanged += HandleSelectedCircuitChanged;
            circuitService.CircuitCollectionChanged += HandleCircuitCollectionChanged;
            circuitService.WorkbookXAxisMappingChanged += HandleWorkbookXAxisMappingChanged;
            CompositeSessionContainerControllerSet += HandleCompositeSessionContainerControllerSet;
            circuitInformationProvider.CircuitInformationRefreshed +=
                HandleCircuitInformationProviderCircuitInformationRefreshed;
            circuitInformationProvider.CircuitInformationUnresolved += HandleCircuitInformationProviderCircuitUnresolved;
            circuitInformationProvider.CircuitInformationReset += HandleCircuitInformationProviderCircuitInformationReset;

            ParameterSetProvider.AllParameterSetControllersSyncedToSession += HandleAllParameterSetControllersSyncedToSession;
            ParameterSetProvider.ParameterSetControllerAdded += HandleParameterSetProviderParameterSetControllerAdded;
        }

        /// <summary>
        /// Removes every handler that SubscribeToEvents adds, and also detaches the controller's
        /// color bar handlers. It has no disposed check because disposal itself calls it.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            sessionService.CompositeSessionLoaded -= HandleSessionServiceCompositeSessionLoaded;
            sessionService.CompositeSessionParametersChanged -= HandleSessionServiceCompositeSessionParametersChanged;
            circuitService.CircuitChanged -= HandleSelectedCircuitChanged;
            circuitService.WorkbookXAxisMappingChanged -= HandleWorkbookXAxisMappingChanged;
            circuitInformationProvider.CircuitInformationRefreshed -=
                HandleCircuitInformationProviderCircuitInformationRefreshed;
            circuitInformationProvider.CircuitInformationUnresolved -= HandleCircuitInformationProviderCircuitUnresolved;
            circuitInformationProvider.CircuitInformationReset -= HandleCircuitInformationProviderCircuitInformationReset;

            ParameterSetProvider.AllParameterSetControllersSyncedToSession -=
                HandleAllParameterSetControllersSyncedToSession;
            ParameterSetProvider.ParameterSetControllerAdded -= HandleParameterSetProviderParameterSetControllerAdded;
            CompositeSessionContainerControllerSet -= HandleCompositeSessionContainerControllerSet;
            circuitService.CircuitCollectionChanged -= HandleCircuitCollectionChanged;
            sessionService.CompositeSessionUnloaded -= HandleSessionServiceCompositeSessionUnloaded;

            circuitDisplayController.UnsubscribeFromColorBarControlViewModelEvents();
        }
    }
}
