/*
 * Drives one PCU simulator dashboard. It owns the renderer, the graphics interaction and a
 * simulator updateable that draws frames and takes data points. It picks the raw file data to
 * simulate: an explicit choice, or in Auto mode the first collection entry that matches the MD5
 * hash read from session parameters. It then builds a simulator from that entry's first file and
 * starts it if it is valid. Set-up has two halves, the Initialise command and SetParameters, and
 * parameter view models are built only once both have run and the simulator is valid. Raw file
 * collection signals can re-run the selection later.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using System.Windows.Media;
using Autofac;
using CDSimClient.Interop;
using CDSimClient.Interop.Interfaces;
using CDSimClient.Interop.Pcu;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.PCUDash.Extensions;
using ZenteRix.Plugins.PCUDash.Interfaces;
using ZenteRix.Plugins.PCUDash.Models;
using ZenteRix.Plugins.PCUDash.Properties;
using ZenteRix.Plugins.PCUDash.Services;
using ZenteRix.Plugins.PCUDash.Signals;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.PCUDash.ViewModels
{
    /// <summary>
    /// The composite session controller given to the base is reached through Model, which supplies
    /// the display colour.
    /// </summary>
    public sealed class SimulatorDashViewModel : DisposableWrapperViewModel<ICompositeSessionController>
    {
        /// <summary>
        /// Holds the signal bus subscription; it is disposed when events are unsubscribed.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private readonly IPcuDashDataService pcuDashDataService;
        private readonly IPcuSimulatorFactory pcuSimFactory;
        private readonly ILogger logger;
        private readonly PcuDashSimulatorUpdateable pcuDashSimulatorUpdateable;
        private readonly ISignalBus signalBus;
        private readonly IReadOnlyList<PcuDashInfo> pcuDashInfos;
        private readonly PcuDashInfo selectedPcuDash;

        /// <summary>
        /// Set by the Initialise command and by SetParameters; Initialised needs both flags.
        /// </summary>
        private bool rawDataInitialised = false;
        private bool parametersInitialised = false;

        private string debugInfo;
        private bool isActive = true;
        private bool isContextMenuOpen;
        private bool invalidSettingFile;
        private bool showDebug;
        private MD5HashViewModel md5Hash;
        /// <summary>
        /// The last mapping, kept so UpdateSettings can rebuild the parameter view models once a
        /// valid simulator exists.
        /// </summary>
        private Dictionary<IParameterController, IList<string>> parameters;
        /// <summary>
        /// The raw file choice last passed to UpdateSettings; it is reused when collection changes
        /// re-run the selection, and Auto means search by hash.
        /// </summary>
        private RawFileData externalRawFileData = RawFileData.Auto;
        /// <summary>
        /// The raw file data in use; Auto here means no match was found.
        /// </summary>
        private RawFileData selectedRawFileData = RawFileData.Auto;

        internal List<ParameterViewModel> ParameterViewModels { get; } = new List<ParameterViewModel>();

        public SimulatorDashViewModel(
            IComponentResolver componentResolver,
            ILogger logger,
            string title,
            AutoDataRefreshRatesHz autoDataRefreshRatesHz,
            AtlasHorizontalAlignment horizontalAlignment,
            AtlasVerticalAlignment verticalAlignment,
            ICompositeSessionController compositeSessionController,
            RawFileData rawFileData,
            ushort canBusIdentifier,
            PcuDashInfo pcuDash)
            : base(compositeSessionController)
        {
            var pcuDashInfoPersistenceService = componentResolver.Resolve<IPcuDashInfoPersistenceService>();

            this.logger = logger;
            signalBus = componentResolver.Resolve<ISignalBus>();
            pcuDashDataService = componentResolver.Resolve<IPcuDashDataService>();
            pcuSimFactory = componentResolver.Resolve<IPcuSimulatorFactory>();
            var pcuDashGfxInteractionFactory = componentResolver.Resolve<IPcuDashGraphicsInteractionFactory>();

            CANBusIdentifier = canBusIdentifier;
            pcuDashInfos = pcuDashInfoPersistenceService.Get();
            // A null dashboard falls back to the first persisted entry; First throws if none are
            // persisted.
            selectedPcuDash = pcuDash ?? pcuDashInfos.First();

            pcuDashSimulatorUpdateable = new PcuDashSimulatorUpdateable(componentResolver, this, title,
                autoDataRefreshRatesHz, horizontalAlignment, verticalAlignment, pcuDash, logger);

            // The command can run only while not yet initialised, and always uses the rawFileData
            // passed to this constructor.
            Initialise = new DelegateCommand(() => InitialiseSimulator(rawFileData, selectedPcuDash), () => !Initialised);

            var dispatcherSchedulerProvider = componentResolver.Resolve<IDispatcherSchedulerProvider>();

            var graphicsFactory = componentResolver.Resolve<IGraphicsFactory>();
            var graphicsPresenter = componentResolver.Resolve<IGraphicsPresenter>();

            var options = new GraphicsOptions(SwapChainSubSystem.Wpf, false);
            // Each frame is drawn by the updateable's DrawGraphics.
            GraphicsRenderer = graphicsFactory.CreateTaskPoolRenderer(logger, dispatcherSchedulerProvider, graphicsPresenter, options,
                null, graphicsInterface => pcuDashSimulatorUpdateable.DrawGraphics(graphicsInterface), null);
            GraphicsInteraction = pcuDashGfxInteractionFactory.Create();

            SubscribeToEvents();
        }

        public Color Colour => Model.Color.ToMediaColor();

        public string DebugInfo
        {
            get => debugInfo;
            set
            {
                // Skips the change notification when the text is unchanged.
                if (debugInfo == value)
                {
                    return;
                }
                debugInfo = value;
                OnPropertyChanged(nameof(DebugInfo));
            }
        }
        
        public IGraphicsRenderer GraphicsRenderer { get; }

        public ICommand Initialise { get; }

        /// <summary>
        /// Computed, so callers that change either flag must raise the notification for Initialised
        /// themselves.
        /// </summary>
        public bool Initialised => rawDataInitialised && parametersInitialised;

        public bool InvalidSettingFile
        {
            get => invalidSettingFile;
            private set => SetProperty(ref invalidSettingFile, value, nameof(InvalidSettingFile));
        }

        public bool IsActive
        {
            get => isActive;
            set => SetProperty(ref isActive, value, nameof(IsActive));
        }

        public bool IsContextMenuOpen
        {
            get => isContextMenuOpen;
            set => SetProperty(ref isContextMenuOpen, value, nameof(IsContextMenuOpen));
        }

        public IPcuDashGraphicsInteraction GraphicsInteraction { get; }

        public MD5HashViewModel MD5Hash
        {
            get => md5Hash;
            private set => SetProperty(ref md5Hash, value, nameof(MD5Hash));
        }

        public RawFileData SelectedRawFileData
        {
            get => selectedRawFileData;
            private set => SetProperty(ref selectedRawFileData, value, nameof(SelectedRawFileData));
        }

        public bool ShouldUpdate
        {
            get { return pcuDashSimulatorUpdateable.ShouldUpdate; }
            set { pcuDashSimulatorUpdateable.ShouldUpdate = value; }
        }

        internal ushort CANBusIdentifier { get; }

        internal string LedStatusParameterName { get; private set; }

        public bool ShowDebug
        {
            get => showDebug;
            set
            {
                if (showDebug == value)
                {
                    return;
                }

                showDebug = value;
                OnPropertyChanged(nameof(ShowDebug));

                // Statistics are subscribed only while debug is shown, so they are not formatted
                // otherwise; disposal removes the handler under the same condition.
                if (showDebug)
                {
                    GraphicsRenderer.RenderingStatisticsChanged += OnRenderingStatisticsChanged;
                }
                else
                {
                    GraphicsRenderer.RenderingStatisticsChanged -= OnRenderingStatisticsChanged;
                }
            }
        }

        public void SetAutoDataRefreshRatesHz(AutoDataRefreshRatesHz value)
        {
            pcuDashSimulatorUpdateable.SetAutoDataRefreshRatesHz(value);
        }

        public void SetHorizontalAlignment(AtlasHorizontalAlignment horizontalAlignment)
        {
            pcuDashSimulatorUpdateable.SetHorizontalAlignment(horizontalAlignment);
        }

        public void SetParameters(string ledStatusParameter,
            Dictionary<IParameterController, IList<string>> parameterMapping,
            IList<IParameterController> md5Parameters)
        {
            // Set before SetAllParameters, because that method builds view models only when
            // Initialised is already true.
            parametersInitialised = true;

            // All mapping entries are copied into a new dictionary.
            var dictionary = parameterMapping.ToDictionary(k => k.Key, v => v.Value);
            
            SetAllParameters(ledStatusParameter, dictionary, md5Parameters);
           
            OnPropertyChanged(nameof(Initialised));
        }

        public void SetVerticalAlignment(AtlasVerticalAlignment verticalAlignment)
        {
            pcuDashSimulatorUpdateable.SetVerticalAlignment(verticalAlignment);
        }

        public void UpdateSettings(RawFileData data, PcuDashInfo pcuDash)
        {
            // Stays null unless a valid file is found, so the assignment at the end clears the
            // simulator in every other case.
            IPcuSimulator pcuSimulator = null;

            // Used for the Auto search when no dashboard is given; First throws on an empty list.
            var defaultSimulator = pcuDashInfos.First();

            // Until the Initialise command has run, nothing is selected and the simulator is only
            // cleared.
            if(rawDataInitialised)
            {
                externalRawFileData = data;
                
                if (externalRawFileData == RawFileData.Auto)
                {
                    SelectedRawFileData = FindRawFileDataByHash(pcuDash != null
                        ? pcuDashDataService.GetRawFileCollectionByDisplayName(pcuDash.DisplayName)
                        : pcuDashDataService.GetRawFileCollectionByDisplayName(defaultSimulator.DisplayName));
                }
                else
                {
                    // An explicit choice turns the hash view model off; an Auto search turns it
                    // back on in FindRawFileDataByHash.
                    if (MD5Hash != null)
                    {
                        MD5Hash.IsActive = false;
                    }

                    SelectedRawFileData = data;
                }

                // Auto after the search means no entry matched the hash, so the settings are
                // flagged invalid.
                if (SelectedRawFileData == RawFileData.Auto)
                {
                    InvalidSettingFile = true;
                }
                else
                {
                    // Only the first file name of the selected entry is used to build the
                    // simulator.
                    var fileName = SelectedRawFileData.FileNames.FirstOrDefault();

                    if (fileName != null)
                    {
                        var pcuDashInfo = pcuDash ?? pcuDashInfos.First();
                        pcuSimulator = pcuSimFactory.CreateSimulator(fileName, pcuDashInfo);

                        if (pcuSimulator.IsValid)
                        {
                            pcuSimulator.Start();
                        }
                    }

                    // With no file name the simulator is null, so null?.IsValid gives null, ??
                    // gives false and the settings become invalid.
                    InvalidSettingFile = !(pcuSimulator?.IsValid ?? false);

                    if (!InvalidSettingFile)
                    {
                        // Rebuilds the view models with the stored mapping; no MD5 parameters are
                        // passed, so the current MD5Hash stays.
                        SetAllParameters(LedStatusParameterName, parameters);
                    }
                }
            }

            pcuDashSimulatorUpdateable.PcuSimulator = pcuSimulator;
        }

        public void UpdateValues(long currentPoint, bool isLive)
        {
            pcuDashSimulatorUpdateable.UpdateValues(currentPoint, isLive);
        }

        protected override void OnDisposeManagedResources()
        {
            UnsubscribeFromEvents();

            pcuDashSimulatorUpdateable.Dispose();

            // Mirrors the ShowDebug setter, which keeps the handler attached only while debug is
            // shown.
            if (showDebug)
            {
                GraphicsRenderer.RenderingStatisticsChanged -= OnRenderingStatisticsChanged;
            }

            GraphicsRenderer.Dispose();
        }

        private RawFileData FindRawFileDataByHash(IEnumerable<RawFileData> rawFileDataCollection)
        {
            var foundData = RawFileData.Auto;
            // Without an MD5 hash view model the search is skipped and the result is Auto.
            if (MD5Hash != null)
            {
                MD5Hash.IsActive = true;

                // Refreshes the hash from the latest point before matching, but only when both the
                // point and the live flag are known.
                if (pcuDashSimulatorUpdateable.CurrentPoint.HasValue)
                {
                    if (pcuDashSimulatorUpdateable.IsLive.HasValue)
                    {
                        MD5Hash.UpdateValue(pcuDashSimulatorUpdateable.CurrentPoint.Value, pcuDashSimulatorUpdateable.IsLive.Value);
                    }
                }

                // Takes the first entry whose ContainedFileNames for the hash is non-empty, or
                // Auto when none matches or the collection is empty.
                foundData = rawFileDataCollection
                    .Select(d => new
                    {
                        Data = d,
                        FileNames = d.ContainedFileNames(MD5Hash.Hash)
                    })
                    .Where(d => d.FileNames.Any())
                    .Select(d => d.Data)
                    .FirstOrDefault() ?? RawFileData.Auto;
            }

            return foundData;
        }
        
        /// <summary>
        /// Counts the names in canParameters that cannot be removed from supportedCANParameter,
        /// logging an error for each one. Removal uses up the supported name, so callers sharing
        /// one collection accept each name once. For example, supported {"A"} with ["A","B"]
        /// accepts A, logs B, returns 1 and leaves the supported set empty.
        /// </summary>
        private int GetValidCanParameters(IList<string> canParameters, ICollection<string> supportedCANParameter,
            out IDictionary<string, Action<string, double>> parameterUpdateActionPairs)
        {
            var validCanParameters = new List<string>(canParameters);
            int invalidCanParameter = 0;

            foreach (var canParameter in canParameters)
            {
                if (!supportedCANParameter.Remove(canParameter))
                {
                    validCanParameters.Remove(canParameter);

                    var msg = string.Format(Resources.PCUDashInvalidParameter, canParameter);
                    logger.Error(msg);

                    invalidCanParameter++;
                }
            }

            parameterUpdateActionPairs = new Dictionary<string, Action<string, double>>();

            return invalidCanParameter;
        }

        private void HandleCompositeSessionControllerColorChanged(object sender, ColorChangedEventArgs colorChangedEventArgs)
        {
            OnPropertyChanged(nameof(Colour));
        }

        private void HandleRawFileCollectionChanged(RawFileCollectionChanged payload)
        {
            // Only Add, Remove and Replace are handled; other actions such as Reset leave the
            // selection unchanged.
            switch (payload.Data.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        var newItems = payload.Data.NewItems.OfType<RawFileData>();
                        // An addition matters only when nothing is selected and the new items
                        // contain the current hash. The search also turns the hash view model on.
                        if (SelectedRawFileData == RawFileData.Auto &&
                            FindRawFileDataByHash(newItems) != RawFileData.Auto)
                        {
                            UpdateSettings(externalRawFileData, selectedPcuDash);
                        }

                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        var oldItems = payload.Data.OldItems.OfType<RawFileData>();
                        // A removal re-runs the selection only when the selected entry was
                        // removed.
                        if (oldItems.Any(d => d == SelectedRawFileData))
                        {
                            UpdateSettings(externalRawFileData, selectedPcuDash);
                        }

                        break;
                    }
                case NotifyCollectionChangedAction.Replace:
                    {
                        var newItems = payload.Data.NewItems.OfType<RawFileData>();
                        // A replacement re-runs the selection when the selected entry is among the
                        // new items, or when nothing is selected yet.
                        if (newItems.Any(d => d == SelectedRawFileData) ||
                            SelectedRawFileData == RawFileData.Auto)
                        {
                            UpdateSettings(externalRawFileData, selectedPcuDash);
                        }

                        break;
                    }
            }
        }

        private void InitialiseSimulator(RawFileData rawFileData, PcuDashInfo pcuDash)
        {
            // Set first, because UpdateSettings makes no selection while this flag is false.
            rawDataInitialised = true;

            UpdateSettings(rawFileData, pcuDash);
            // Replays the last known point so the new simulator shows data at once rather than
            // waiting for the next update.
            if (pcuDashSimulatorUpdateable.CurrentPoint.HasValue)
            {
                if (pcuDashSimulatorUpdateable.IsLive.HasValue)
                {
                    UpdateValues(pcuDashSimulatorUpdateable.CurrentPoint.Value, pcuDashSimulatorUpdateable.IsLive.Value);
                }
            }
            
            // Both values are computed or set inside other calls, so their notifications are
            // raised once the full set-up is done.
            OnPropertyChanged(nameof(Initialised));
            OnPropertyChanged(nameof(InvalidSettingFile));
        }

        private void OnRenderingStatisticsChanged(object sender, IRenderingStatistics statistics)
        {
            // Statistics that arrive while debug is off are ignored.
            if (!ShowDebug)
            {
                return;
            }

            DebugInfo = statistics.ToString();
        }

        private void SetAllParameters(string ledStatusParameter, Dictionary<IParameterController, IList<string>> parameterMapping,
            IList<IParameterController> md5Parameters = null)
        {
            LedStatusParameterName = ledStatusParameter;
            parameters = parameterMapping;

            // A new hash view model is made only for a non-empty MD5 list. If the previous
            // settings were invalid, the selection is re-run so an Auto search can use the new
            // hash. That inner UpdateSettings call passes no MD5 list, so it cannot recurse
            // further.
            if (md5Parameters != null && md5Parameters.Any())
            {
                MD5Hash = new MD5HashViewModel(md5Parameters);

                if (InvalidSettingFile)
                {
                    UpdateSettings(externalRawFileData, selectedPcuDash);
                }
            }

            // View models are built only after both set-up halves have run and the simulator is
            // valid.
            if(!InvalidSettingFile && Initialised)
            {
                // Starts with only the LED status name; GetValidCanParameters uses names up from
                // this list as it accepts them.
                var canParametersToValidate = new List<string>
                {
                    LedStatusParameterName
                };

                // Cleared so a rebuild does not duplicate earlier view models.
                ParameterViewModels.Clear();

                if (parameters != null && parameters.Any())
                {
                    int invalidCanParameter = 0;
                    foreach (var kvParameter in parameters)
                    {
                        var parameter = kvParameter.Key;
                        var validCanParams = kvParameter.Value;

                        invalidCanParameter += GetValidCanParameters(validCanParams, canParametersToValidate,
                            out var parameterUpdateActionPairs);

                        ParameterViewModels.Add(new ParameterViewModel(logger, parameterUpdateActionPairs, parameter));
                    }

                    // A single error message reports the total count of rejected names across all
                    // mapped parameters.
                    if (invalidCanParameter > 0)
                    {
                        var msg = string.Format(Resources.PCUDashInvalidParametersDetected, invalidCanParameter);
                        signalBus.SendErrorMessage(msg);
                    }
                }
            }
        }

        private void SubscribeToEvents()
        {
            Model.ColorPropertyChanged += HandleCompositeSessionControllerColorChanged;
            // The signal handler runs on the UI thread and is released with the disposables.
            disposables.AddSubscriptionOnUiThread<RawFileCollectionChanged>(signalBus, HandleRawFileCollectionChanged);
            GraphicsInteraction.ContextMenuRequested += HandleContextMenuRequested;
        }

        private void UnsubscribeFromEvents()
        {
            Model.ColorPropertyChanged -= HandleCompositeSessionControllerColorChanged;
            // Disposing the composite ends the signal bus subscription; it cannot be reused
            // afterwards.
            disposables.Dispose();
            GraphicsInteraction.ContextMenuRequested -= HandleContextMenuRequested;
        }

        private void HandleContextMenuRequested(object sender, bool show)
        {
            IsContextMenuOpen = show;
        }
    }
}
