/*
 * Presents the scatterplot's parameter sets, display sets and Z-axis flag for one scope at a time,
 * and accepts dropped parameter sets. SetParameters stores the scope and pulls parameters, display
 * sets and the Z-axis setting from the cache service and the display set manager, then renumbers
 * the display sets. Drop, the remove command and the delete hotkey all act on that stored scope,
 * so SetParameters is expected to run before them; Drop returns false while no scope is set. Key
 * handlers are registered with a key service created for this instance's identifier and ignore
 * input carrying any other identifier. A signal subscription keeps the Z-axis flag in step for the
 * current scope and is released on dispose.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Platform.Presentation.Wpf;
using ZenteRix.Plugins.Scatterplot.Input;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Scatterplot.Signals;
using System.Windows.Input;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.ParameterBrowser
{
    internal sealed class ScatterplotSelectedParameterPresenterViewModel : DisposableBase, IScatterplotSelectedParameterPresenterViewModel
    {
        #region Private Values

        private readonly IScatterplotDisplaySetManager displaySetManager;
        private readonly IKeyHandlingService keyHandlingService;
        private readonly ILogger logger;
        private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;
        private readonly ISignalBus signalBus;
        private readonly IWindowLoader windowLoader;

        /// <summary>
        /// This is the scope last passed to SetParameters and is null until then. The setter, the
        /// commands, the key handlers and the signal filter all resolve providers through it.
        /// </summary>
        private IScopeIdentity? currentScopeIdentity;
        private IEnumerable<IScatterplotDisplaySetViewModel>? displaySets;
        private IEnumerable<IParameterSetController>? parameters;
        private bool useZAxis;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public ScatterplotSelectedParameterPresenterViewModel(IParameterSetProviderCacheService parameterSetProviderCacheService,
                                                              IScatterplotDisplaySetManager displaySetManager,
                                                              IKeyHandlingServiceFactory keyHandlingServiceFactory,
                                                              IWindowLoader windowLoader,
                                                              ISignalBus signalBus,
                                                              ILogger logger)
        {
            // A fresh identifier per instance. It must be set before the key service is created,
            // because the service is keyed by it and the handlers filter input against it.
            InstanceIdentifier = Guid.NewGuid();

            this.parameterSetProviderCacheService = parameterSetProviderCacheService;
            this.displaySetManager = displaySetManager;
            this.windowLoader = windowLoader;
            this.signalBus = signalBus;
            this.logger = logger;

            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);

            RemoveDisplaySetCommand = new DelegateCommand<IScatterplotDisplaySetViewModel>(ExecuteRemoveDisplaySetCommand);

            // Subscribing and registering here keeps them active for the instance's lifetime. The
            // signal subscription is kept in disposables so that it ends on dispose.
            SubscribeToSignals();
            RegisterApplicationHotKeys();
        }

        #endregion

        #region IScatterplotSelectedParameterPresenterViewModel Interface Implementation

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        public System.Guid InstanceIdentifier { get; private set; }

        public IEnumerable<IScatterplotDisplaySetViewModel>? DisplaySets
        {
            get
            {
                return displaySets;
            }
            set
            {
                displaySets = value;
                NotifyPropertyChanged();
            }
        }

        public IEnumerable<IParameterSetController>? Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                parameters = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand RemoveDisplaySetCommand { get; private set; }

        public bool UseZAxis
        {
            get
            {
                return useZAxis;
            }
            set
            {
                // Both SetParameters and HandleUseZAxisChanged assign through this setter. When
                // the value is unchanged, nothing is written to the manager and no notification is
                // raised.
                if (useZAxis == value)
                {
                    return;
                }

                useZAxis = value;
                // Stores the flag with the display set manager under the current scope.
                // SetParameters reads it back from there with GetUseZAxis.
                displaySetManager.SetUseZAxis(currentScopeIdentity, value);
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// These are the formats this drop target advertises. An IParameterController payload is
        /// listed here, but Drop returns false for anything other than DraggedParameters.
        /// </summary>
        public System.Type[]? DataTypes
        {
            get
            {
                return SupportedDragDropTypes;
            }
        }

        /// <summary>
        /// Returns true only when the payload is DraggedParameters, a scope is set and the cache
        /// holds a provider for that scope. The dropTarget and removeSource arguments are not used,
        /// so the provider receives the whole set list without any drop position.
        /// </summary>
        public bool Drop(object? data, IDropTarget? dropTarget = null, bool removeSource = false)
        {
            if (data is not DraggedParameters dragData)
            {
                return false;
            }

            if (currentScopeIdentity == null)
            {
                logger.Warning("Scatterplot was unable to find an active display.");
                return false;
            }

            IParameterSetProvider? parameterProvider = parameterSetProviderCacheService.GetCachedParameterSetProvider(currentScopeIdentity);
            if (parameterProvider == null)
            {
                logger.Warning("Scatterplot was unable to find Parameter Set Provider associated with the active scope identity.");
                return false;
            }

            parameterProvider.AddParameterSets(dragData.ParameterSetModels);

            return true;
        }

        public void SetParameters(IScopeIdentity scopeIdentity)
        {
            // The scope is stored first because the UseZAxis setter below writes to the manager
            // under it.
            currentScopeIdentity = scopeIdentity;
            Parameters = parameterSetProviderCacheService.GetCachedParameterSetsForScope(scopeIdentity);
            DisplaySets = displaySetManager.GetDisplaySetViewModelsForScope(scopeIdentity);
            // Going through the property writes back to the manager only if the new scope's flag
            // differs from the one previously shown.
            UseZAxis = displaySetManager.GetUseZAxis(currentScopeIdentity);
            // Each display set's DisplayIndex is set to its position in the list.
            // ExecuteRemoveDisplaySetCommand checks that index against the count.
            UpdateDisplaySetIndexes();
        }

        #endregion

        #region protected methods

        protected override void OnDisposeManagedResources()
        {
            disposables.Dispose();
        }

        #endregion

        #region Private Methods

        private static readonly Type[] SupportedDragDropTypes = { typeof(IParameterController), typeof(DraggedParameters) };

        private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();

        private void ExecuteRemoveDisplaySetCommand(IScatterplotDisplaySetViewModel? scatterplotDisplaySetViewModel)
        {
            // Rejects null and any index past the end of the current list. For example, with two
            // display sets, index 2 is ignored.
            if (scatterplotDisplaySetViewModel == null || scatterplotDisplaySetViewModel.DisplaySet.DisplayIndex > DisplaySets!.Count() - 1)
            {
                return;
            }

            // Use the index of the display set that was right clicked and remove its parameter controllers
            displaySetManager.GetDisplaySetProvider(currentScopeIdentity!)
                             .RemoveParameterControllers(scatterplotDisplaySetViewModel.DisplaySet.ParameterControllers);

            // Reloading the same scope refreshes both lists and renumbers the remaining display
            // sets from zero.
            SetParameters(currentScopeIdentity!);
        }

        /// <summary>
        /// Deletes all the selected SPV parameters in the given scope identity
        /// </summary>
        private void HandleDeleteParameter(object? sender, KeyInputInfo keyInputInfo)
        {
            // The handler returns early unless the key input carries this instance's identifier,
            // so hotkeys meant for another presenter do nothing here.
            if (keyInputInfo.ViewModelId != InstanceIdentifier)
            {
                return;
            }

            // This order of events is necessary.  This flag can be true, and any empty display sets will NOT be removed, 
            // which is important because Scatterplot (unlike VTrace) can have selected displaysets that don't 
            // have parameters

            this.displaySetManager.SetIsUserDeletingParameter(currentScopeIdentity!, true);
            IParameterSetProvider? provider = parameterSetProviderCacheService.GetCachedParameterSetProvider(currentScopeIdentity!);

            // Selected parameters are removed only when a selection exists. RemoveEmptySets runs
            // either way while the flag is still set.
            if (provider != null && provider.GetSelectedParameters().Count > 0)
            {
                provider.RemoveSelectedParameters();
            }
            this.displaySetManager.GetDisplaySetProvider(currentScopeIdentity!).RemoveEmptySets();

            // The flag is cleared only after cleanup, so it covers both the removal and
            // RemoveEmptySets.
            this.displaySetManager.SetIsUserDeletingParameter(currentScopeIdentity!, false);
        }

        /// <summary>
        /// Shows parameter properties window for the given scope identity
        /// </summary>
        private void HandleShowParameterProperties(object? sender, KeyInputInfo keyInputInfo)
        {
            // As with the delete hotkey, input aimed at other presenters is ignored.
            if (keyInputInfo.ViewModelId != InstanceIdentifier)
            {
                return;
            }

            windowLoader.ShowParameterProperties();
        }

        // Called whenever a new parameter sets the Z axis after the first It can't be Initialization, because at this point, displaysetmanager has no idea about the new scope identity
        private void HandleUseZAxisChanged(Scatterplot.Signals.UseZAxisChanged payload)
        {
            // The signal bus is shared across scopes, so changes for any other scope are ignored.
            if (payload.Data.ScopeIdentity != currentScopeIdentity)
            {
                return;
            }

            // Assigning through the setter updates the manager and the binding only when the value
            // actually changes.
            UseZAxis = payload.Data.UseZAxis;
        }

        // Using NotifyPropertyChanged instead of RaisePropertyChange because it's better to explicitly state which properties are changing, instead of all properties
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            // CallerMemberName supplies the calling property's name; for example, a call from the
            // UseZAxis setter raises the event for "UseZAxis".
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        // This is here because we want to override the default removal behavior
        private void RegisterApplicationHotKeys()
        {
            // ShowParameterProperties
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowParameterProperties, HandleShowParameterProperties, false);

            // DeleteParameter
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.DeleteParameter, HandleDeleteParameter, false);
        }

        private void SubscribeToSignals()
        {
            // The subscription is added to disposables so that OnDisposeManagedResources disposes
            // it along with the others.
            disposables.Add(signalBus.Subscribe<UseZAxisChanged>(HandleUseZAxisChanged));
        }

        private void UpdateDisplaySetIndexes()
        {
            var index = 0;
            // This relies on DisplaySets having just been assigned by SetParameters. Each call
            // numbers the sets 0, 1, 2 and so on in enumeration order.
            foreach (IScatterplotDisplaySetViewModel display in displaySets!)
            {
                display.DisplaySet.DisplayIndex = index++;
            }
        }

        #endregion
    }
}
