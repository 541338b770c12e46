/*
 * A view model for a dashboard display that holds a list of simulator panels and chooses which raw
 * file data feeds them. Property setters save values through the base class's property store and
 * then enqueue work items on a work queue for the PcuDashController. Session, configuration and
 * property-change events feed the same queue only while data retrieval is switched on.
 * Initialisation loads the raw file list for the selected display name and restores the saved
 * selection by MD5. It then passes a snapshot of its properties to the controller. Disposal
 * cancels the queues, detaches the handlers and then disposes the controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using ActiproSoftware.Windows;
using CDSimClient.Interop.Pcu;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.PCUDash.Controllers;
using ZenteRix.Plugins.PCUDash.Input;
using ZenteRix.Plugins.PCUDash.Interfaces;
using ZenteRix.Plugins.PCUDash.Models;
using ZenteRix.Plugins.PCUDash.Properties;

namespace ZenteRix.Plugins.PCUDash.ViewModels
{
    internal sealed class PcuDashViewModel
        : WorkQueueUpdateableViewModelBase, IPcuDashProperties
    {
        /// <summary>
        /// The constructor passes this cap to the base class, and the MaximumParameters setter can
        /// change it later.
        /// </summary>
        private const int MaximumNumberOfParameters = 250;
        private readonly IClipboardService clipboardService;
        private readonly IConfigurationService configurationService;
        internal readonly PcuDashController Controller;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly IPcuDashDataService pcuDashDataService;
        private readonly IReadOnlyList<PcuDashInfo> pcuDashInfos;
        /// <summary>
        /// The field starts as the Auto entry and is never set to null, because the setter rejects
        /// null and OnInitialised falls back to Auto. So rawFileData.MD5 in the setter always has
        /// an object to read.
        /// </summary>
        private RawFileData rawFileData = RawFileData.Auto;

        public PcuDashViewModel(IComponentResolver componentResolver) : base(componentResolver)
        {
            IPcuDashInfoPersistenceService pcuDashInfoPersistenceService = componentResolver.Resolve<IPcuDashInfoPersistenceService>();
            clipboardService = componentResolver.Resolve<IClipboardService>();
            configurationService = componentResolver.Resolve<IConfigurationService>();
            pcuDashDataService = componentResolver.Resolve<IPcuDashDataService>();

            SetMaximumNumberOfParameters(MaximumNumberOfParameters);

            // The list is read once. PcuDashCollection exposes it, and its first entry supplies
            // the default SelectedPcuDashDisplayName.
            pcuDashInfos = pcuDashInfoPersistenceService.Get();

            Simulators = new DeferrableObservableCollection<SimulatorDashViewModel>();

            // The busy state is copied from the data service. OnInitialised clears it and loads
            // raw files only if the service is not busy by then.
            IsBusy = pcuDashDataService.IsBusy;

            // The controller receives this view model through the IPcuDashProperties parameter, so
            // it can write values such as CanAddParameters back.
            Controller = new PcuDashController(componentResolver, Logger, ParameterSetProvider, this, componentResolver.Resolve<ISignalBus>());

            var keyHandlingServiceFactory = componentResolver.Resolve<IKeyHandlingServiceFactory>();
            // The key handling service is created for this instance's identifier, and the hot keys
            // are registered on it straight away.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
            RegisterApplicationHotKeys();
        }

        public RawFileData ActiveRawFileData
        {
            // The property returns the first simulator's selected raw file, or null when there are
            // no simulators. It is worked out on every read, so NotifyActiveRawFileDataChanged is
            // how bindings learn to read it again.
            get { return Simulators.Select(s => s.SelectedRawFileData).FirstOrDefault(); }
        }

        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            // When nothing is stored, the default is the enum member whose underlying value is 2.
            get { return GetPropertyValue((AutoDataRefreshRatesHz)2, nameof(AutoDataRefreshRateHz)); }
            set
            {
                // Work is enqueued only when SetPropertyValue reports a change.
                // HandlePropertyChanged enqueues the same work id with the last argument set to
                // true instead of false.
                if (SetPropertyValue(AutoDataRefreshRateHz, value, nameof(AutoDataRefreshRateHz)))
                    WorkQueue.Enqueue(PcuDashController.UpdateFrequencyHertzWorkId, value, false);
            }
        }

        public override AtlasColor BackgroundColor
        {
            get
            {
                Color backgroundColor = DisplayBackgroundColor;
                // When a colour is stored under DisplayBackgroundColor, that key is removed and
                // the converted colour is written through the setter. Later reads then skip this
                // branch and return the stored BackgroundColor.
                if (backgroundColor != default(Color))
                {
                    Model.RemoveValue(nameof(DisplayBackgroundColor));
                    return BackgroundColor = backgroundColor.ToAtlasColor();
                }

                return GetPropertyValue(AtlasColors.Black, nameof(BackgroundColor));
            }

            set { SetPropertyValue(BackgroundColor, value, nameof(BackgroundColor)); }
        }

        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems
        {
            get { return GetContextMenuItemsForDisplay(); }
        }

        private Color DisplayBackgroundColor
        {
            // default(Color) has all channels at zero and means nothing is stored. A stored colour
            // equal to it cannot be told apart from having no value.
            get { return GetPropertyColorValue(default(Color), nameof(DisplayBackgroundColor)); }
        }

        public AtlasHorizontalAlignment HorizontalAlignment
        {
            get { return GetPropertyValue(AtlasHorizontalAlignment.Left, nameof(HorizontalAlignment)); }
            set
            {
                if (SetPropertyValue(HorizontalAlignment, value, nameof(HorizontalAlignment)))
                    WorkQueue.Enqueue(PcuDashController.HorizontalAlignmentChangedWorkId, value, false);
            }
        }

        public int MaximumParameters
        {
            // The property is set-only and forwards to the base class, which replaces the cap of
            // 250 set in the constructor.
            set { SetMaximumNumberOfParameters(value); }
        }

        bool IPcuDashProperties.CanAddParameters
        {
            // This is an explicit interface member, so it can be reached only through
            // IPcuDashProperties. It writes the base class's CanAddParameters.
            set { CanAddParameters = value; }
        }

        public RawFileData RawFileData
        {
            get { return rawFileData; }
            set
            {
                // Null and the same instance are ignored. What gets persisted is the MD5, not the
                // object, which lets OnInitialised find the matching entry again. The enqueue does
                // not depend on SetPropertyValue's result, so a new instance with the same MD5
                // still enqueues work.
                if (!ReferenceEquals(rawFileData, value) && value != null)
                {
                    SetPropertyValue(rawFileData.MD5, value.MD5, nameof(RawFileData));
                    rawFileData = value;
                    WorkQueue.Enqueue(PcuDashController.RawFileDataChangedWorkId, value, Title, false);
                }
            }
        }

        public DeferrableObservableCollection<SimulatorDashViewModel> Simulators { get; }

        public AtlasVerticalAlignment VerticalAlignment
        {
            get { return GetPropertyValue(AtlasVerticalAlignment.Top, nameof(VerticalAlignment)); }
            set
            {
                if (SetPropertyValue(VerticalAlignment, value, nameof(VerticalAlignment)))
                    WorkQueue.Enqueue(PcuDashController.VerticalAlignmentChangedWorkId, value, false);
            }
        }

        public string SelectedPcuDashDisplayName
        {
            get
            {
                // When nothing is stored, the default is the first entry's DisplayName, or null if
                // the list is empty.
                PcuDashInfo pcuDashInfo = PcuDashCollection.FirstOrDefault();
                return GetPropertyValue(pcuDashInfo?.DisplayName, nameof(SelectedPcuDashDisplayName));
            }

            set
            {
                if (SetPropertyValue(SelectedPcuDashDisplayName, value, nameof(SelectedPcuDashDisplayName)))
                    WorkQueue.Enqueue(PcuDashController.PcuDashProductTypeChangedWorkId, value, Title);
            }
        }

        public IList<RawFileData> RawFileDataCollection { get; set; }

        public IReadOnlyList<PcuDashInfo> PcuDashCollection
        {
            get { return pcuDashInfos; }
        }

        public void NotifyActiveRawFileDataChanged()
        {
            NotifyPropertyChanged(nameof(ActiveRawFileData));
        }

        /// <summary>
        /// This swaps in the given queue and creates the controller's processors on it.
        /// OnRegisterProcessors does the same for a queue supplied by the base class.
        /// </summary>
        internal void SetWorkQueue(IWorkQueue workQueue)
        {
            WorkQueue = workQueue;
            Controller.CreateProcessors(WorkQueue);
        }

        /// <summary>
        /// The menu is rebuilt on every read of ContextMenuItems, in this order: shortcuts,
        /// options, a separator, copy MD5, refresh raw files, then the base class's items.
        /// </summary>
        protected override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            var contextMenuItems = new List<IContextMenuItemViewModel>();
            contextMenuItems.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay(false));
            contextMenuItems.AddRange(GetContextMenuOptionsForDisplay(Resources.PluginDescription, true));
            contextMenuItems.Add(ContextMenuManager.CreateMenuSeparator());
            // The command parameter is the first simulator at the time the menu is built. The
            // command is enabled only when that simulator has a non-null MD5Hash that is active.
            contextMenuItems.Add(ContextMenuManager.CreateMenuItem(Resources.ContextMenuCopyMD5, false, new DelegateCommand<SimulatorDashViewModel>(s => { clipboardService.CopyToClipboard(s.MD5Hash.Hash); }, s => s?.MD5Hash != null && s.MD5Hash.IsActive), Simulators.FirstOrDefault()));
            contextMenuItems.Add(ContextMenuManager.CreateMenuItem(Resources.ContextMenuRefreshRawFiles, false, new DelegateCommand(() => { WorkQueue.Enqueue(PcuDashController.RefreshRawFilesWorkId); })));
            contextMenuItems.AddRange(base.GetContextMenuItemsForDisplay());

            return contextMenuItems;
        }

        /// <summary>
        /// Event subscriptions follow ShouldRetrieveData. Turning it on also enqueues a refresh,
        /// using ?. because WorkQueue may not be assigned yet. Every simulator's ShouldUpdate is
        /// set to the same flag.
        /// </summary>
        protected override void NotifyShouldRetrieveDataChanged()
        {
            base.NotifyShouldRetrieveDataChanged();
            if (ShouldRetrieveData)
            {
                SubscribeToEvents();
                WorkQueue?.Enqueue(PcuDashController.DataRefreshWorkId);
            }
            else
                UnsubscribeFromEvents();

            foreach (var simulator in Simulators)
                simulator.ShouldUpdate = ShouldRetrieveData;
        }

        protected override void OnCompositeSessionContainerChanged()
        {
            base.OnCompositeSessionContainerChanged();
            WorkQueue?.Enqueue(PcuDashController.CompositeSessionContainerChangedWorkId, CompositeSessionContainerController, Title);
        }

        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            base.OnDataPointChanged(session);
            WorkQueue?.Enqueue(PcuDashController.DataRefreshWorkId);
        }

        /// <summary>
        /// Range changes are ignored on purpose. Only data point changes and source changes trigger
        /// a refresh.
        /// </summary>
        protected override void OnDataRangeChanged(ICompositeSessionController session)
        {
        }

        /// <summary>
        /// Queues are cancelled first, so pending work is dropped before the handlers are detached
        /// and the controller is disposed.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            CancelWorkQueues(true);
            UnsubscribeFromEvents();
            Controller.Dispose();
            base.OnDisposeManagedResources();
        }

        protected override void OnInitialised()
        {
            base.OnInitialised();
            if (ShouldRetrieveData)
                SubscribeToEvents();

            // The raw file list is loaded only when the data service is not busy. Auto is inserted
            // at index 0, so Auto is always the first choice.
            if (!pcuDashDataService.IsBusy)
            {
                IsBusy = false;
                // The RawFileData property key stores the MD5 of the last chosen file, as written
                // by the RawFileData setter.
                string md5 = GetPropertyValue(string.Empty, nameof(RawFileData));

                var rawFiles = pcuDashDataService.GetRawFileCollectionByDisplayName(SelectedPcuDashDisplayName);
                rawFiles.Insert(0, RawFileData.Auto);
                RawFileDataCollection = rawFiles;
                // This sets the field directly, which bypasses the setter, so nothing is enqueued
                // or saved. If no entry's MD5 matches, the selection stays Auto.
                rawFileData = RawFileDataCollection.FirstOrDefault(d => d.MD5 == md5) ?? RawFileData.Auto;
            }
            
            // Simulators is passed as the same collection object, not a copy.
            // RawFileDataCollection is still null here if the data service was busy above.
            var commonPcuDashProperties = new CommonPcuDashProperties
            {
                AutoDataRefreshRateHz = AutoDataRefreshRateHz,
                HorizontalAlignment = HorizontalAlignment,
                RawFileData = RawFileData,
                Simulators = Simulators,
                VerticalAlignment = VerticalAlignment,
                SelectedPcuDashDisplayName = SelectedPcuDashDisplayName,
                RawFileDataCollection = RawFileDataCollection,
                PcuDashCollection = PcuDashCollection,
            };

            Controller.Initialise(commonPcuDashProperties, WorkQueue, Title);
        }

        /// <summary>
        /// Any change of the parameter set's data source leads to a data refresh.
        /// </summary>
        protected override void OnParameterSetControllerUnderlyingDataSourceChanged(IParameterSetController parameterSetController)
        {
            WorkQueue?.Enqueue(PcuDashController.DataRefreshWorkId);
        }

        protected override void OnRegisterProcessors()
        {
            Controller.CreateProcessors(WorkQueue);
        }

        private void HandleCompositeSessionLoaded(object sender, CompositeSessionControllerEventArgs e)
        {
            // The simulators are regenerated before the refresh is enqueued, so the refresh runs
            // against the new set.
            WorkQueue.Enqueue(PcuDashController.GenerateSimulatorsWorkId, Title, false);
            WorkQueue.Enqueue(PcuDashController.DataRefreshWorkId);
        }

        private void HandleCompositeSessionParametersChanged(object sender, CompositeSessionControllerEventArgs e)
        {
            // Only parameter changes for this display's own session container are acted on.
            // Changes for other containers are ignored.
            if (ReferenceEquals(CompositeSessionContainerController, e.CompositeSessionContainerController))
                WorkQueue.Enqueue(PcuDashController.UpdateParametersWorkId, Title);
        }

        private void HandleCompositeSessionUnloaded(object sender, CompositeSessionRemovedEventArgs compositeSessionRemovedEventArgs)
        {
            // Unloading mirrors loading: the simulators are regenerated first, then the data is
            // refreshed.
            WorkQueue.Enqueue(PcuDashController.GenerateSimulatorsWorkId, Title, false);
            WorkQueue.Enqueue(PcuDashController.DataRefreshWorkId);
        }

        private void HandleConfigurationSaved(object sender, EventArgs e)
        {
            WorkQueue.Enqueue(PcuDashController.ConfigurationSavedWorkId, Title);
        }

        /// <summary>
        /// This reacts to the view model's own PropertyChanged events and enqueues with the flag
        /// set to true. The direct setters use false, except SelectedPcuDashDisplayName, which
        /// passes no flag in either path.
        /// </summary>
        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(HorizontalAlignment):
                    WorkQueue?.Enqueue(PcuDashController.HorizontalAlignmentChangedWorkId, HorizontalAlignment, true);
                    break;
                case nameof(VerticalAlignment):
                    WorkQueue?.Enqueue(PcuDashController.VerticalAlignmentChangedWorkId, VerticalAlignment, true);
                    break;
                case nameof(AutoDataRefreshRateHz):
                    WorkQueue.Enqueue(PcuDashController.UpdateFrequencyHertzWorkId, AutoDataRefreshRateHz, true);
                    break;
                case nameof(RawFileData):
                    WorkQueue.Enqueue(PcuDashController.RawFileDataChangedWorkId, RawFileData, Title, true);
                    break;
                case nameof(SelectedPcuDashDisplayName):
                    WorkQueue.Enqueue(PcuDashController.PcuDashProductTypeChangedWorkId, SelectedPcuDashDisplayName, Title);
                    break;
            }

        }

        private void HandleShowDebug(object? sender, KeyInputInfo keyInputInfo)
        {
            // The hot key is registered for this instance, but only the active display reacts to
            // it.
            if (!IsActive)
                return;

            // Each simulator's flag is flipped on its own, so simulators whose states differ still
            // differ after the toggle.
            foreach (SimulatorDashViewModel simulator in Simulators)
                simulator.ShowDebug = !simulator.ShowDebug;
        }

        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDebug, HandleShowDebug, false);
        }

        /// <summary>
        /// This attaches three session events, the configuration-saved event and the view model's
        /// own PropertyChanged. It is called on initialisation and whenever retrieval is turned on.
        /// </summary>
        private void SubscribeToEvents()
        {
            SessionService.CompositeSessionParametersChanged += HandleCompositeSessionParametersChanged;
            SessionService.CompositeSessionLoaded += HandleCompositeSessionLoaded;
            SessionService.CompositeSessionUnloaded += HandleCompositeSessionUnloaded;

            configurationService.ConfigurationSaved += HandleConfigurationSaved;
            PropertyChanged += HandlePropertyChanged;
        }

        /// <summary>
        /// This detaches exactly the handlers that SubscribeToEvents attached. It is used when
        /// retrieval is turned off and on disposal.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            SessionService.CompositeSessionParametersChanged -= HandleCompositeSessionParametersChanged;
            SessionService.CompositeSessionLoaded -= HandleCompositeSessionLoaded;
            SessionService.CompositeSessionUnloaded -= HandleCompositeSessionUnloaded;
            configurationService.ConfigurationSaved -= HandleConfigurationSaved;
            PropertyChanged -= HandlePropertyChanged;
        }
    }
}
