/*
 * View model for one scatterplot display set. It mirrors the set's parameter controllers in a
 * bindable collection, handles drag-and-drop onto the set, and exposes commands to remove
 * parameters or show their properties. The collection is rebuilt on the dispatcher whenever the
 * display set raises a parameter added, parameter removed or array-length event; the handlers are
 * wired in the constructor and unwired on dispose. Any operation that needs session data looks up
 * the parameter set provider for the active display scope on each call. When none is found, it
 * logs a warning and falls back to doing nothing or returning a default.
 */
#nullable enable

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Platform.Presentation.Wpf;
using SELNEVO.Core;
using System.Collections;
using System.Reactive.Concurrency;
using System.Windows.Data;
using System.Windows.Input;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot;

internal sealed class ScatterplotDisplaySetViewModel : DisposableBase, IScatterplotDisplaySetViewModel, IDroppable
{
    /// <summary>
    /// Payload types Drop handles: an IParameterController is treated as a reorder within this set,
    /// and DraggedParameters adds its parameter sets through the provider.
    /// </summary>
    private static readonly Type[] SupportedDragDropTypes =
    [
        typeof(IParameterController),
        typeof(DraggedParameters)
    ];

    private readonly IActiveDisplayManager activeDisplayManager;
    private readonly ILogger logger;
    private readonly IParameterPropertiesController parameterPropertiesController;
    private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;
    private readonly IScatterplotDisplaySetProvider scatterplotDisplaySetProvider;
    private readonly IDispatcherSchedulerProvider schedulerProvider;

    /// <summary>
    /// Lock registered with WPF for Parameters, so binding access to the collection is synchronised
    /// on this object.
    /// </summary>
    private readonly object parametersLock = new();

    public ScatterplotDisplaySetViewModel(IScatterplotDisplaySet scatterplotDisplaySet,
                                          IScatterplotDisplaySetProvider scatterplotDisplaySetProvider,
                                          IActiveDisplayManager activeDisplayManager,
                                          IParameterSetProviderCacheService parameterSetProviderCacheService,
                                          IParameterPropertiesController parameterPropertiesController,
                                          ILogger logger,
                                          IDispatcherSchedulerProvider schedulerProvider)
    {
        this.logger = logger;
        this.activeDisplayManager = activeDisplayManager;
        this.scatterplotDisplaySetProvider = scatterplotDisplaySetProvider;
        this.parameterSetProviderCacheService = parameterSetProviderCacheService;
        this.parameterPropertiesController = parameterPropertiesController;
        this.schedulerProvider = schedulerProvider;

        DisplaySet = scatterplotDisplaySet;

        // Starts from the display set's current controllers; later changes arrive only through
        // RefreshParameters.
        Parameters = new DeferredNotificationObservableCollection<IParameterController>(scatterplotDisplaySet.ParameterControllers);

        BindingOperations.EnableCollectionSynchronization(Parameters, parametersLock);

        RemoveParametersCommand = new DelegateCommand<object>(ExecuteRemoveParametersCommand);
        ShowParameterPropertiesCommand = new DelegateCommand<object>(ExecuteShowParameterPropertiesCommand);

        // The display set holds these handlers until OnDisposeManagedResources removes them, so
        // the view model must be disposed to drop that reference.
        SubscribeToEvents();
    }

    /// <summary>
    /// Colours can be changed unless the provider's sessions are in compare mode, and also when no
    /// provider is found.
    /// </summary>
    public bool AllowChangeColor => !(GetParameterSetProvider()?.CompositeSessionContainerController.InCompareMode ?? false);

    public Type[] DataTypes => SupportedDragDropTypes;

    public IScatterplotDisplaySet DisplaySet { get; private set; }

    public DeferredNotificationObservableCollection<IParameterController> Parameters { get; private set; }

    public ICommand RemoveParametersCommand { get; private set; }

    public ICommand ShowParameterPropertiesCommand { get; private set; }

    /// <summary>
    /// Returns true only when dragged parameter sets were passed to the provider; a reorder, an
    /// unrecognised payload or a missing provider all return false.
    /// </summary>
    public bool Drop(object data, IDropTarget dropTarget, bool removeDragSource)
    {
        if (data is IParameterController targetParameter)
        {
            ReorderParameters(targetParameter, dropTarget);
            return false;
        }

        if (data is not DraggedParameters draggedData)
            return false;

        var parameterSetProvider = GetParameterSetProvider();

        if (parameterSetProvider == null)
            return false;

        // TargetIndex is written before AddParameterSets runs, so the drop position is already
        // current during the add.
        DisplaySet.TargetIndex = dropTarget.TargetIndex;

        parameterSetProvider.AddParameterSets(draggedData.ParameterSetModels);

        return true;
    }

    /// <summary>
    /// Clears and refills the collection on the dispatcher instead of patching it, so Parameters
    /// matches DisplaySet.ParameterControllers as they are when the scheduled action runs.
    /// </summary>
    public void RefreshParameters()
    {
        schedulerProvider.Dispatcher.Schedule(() => { Parameters.ClearAndAddRange(DisplaySet.ParameterControllers); });
    }

    public void AddParameter(IParameterController parameterController)
    {
        // The -1 position is passed through unchanged; what it selects is decided by the display
        // set's AddParameter.
        DisplaySet.AddParameter(parameterController, -1);
    }

    /// <summary>
    /// Finds the parameter set by Identifier in the provider's session container, then returns the
    /// index of the first non-null entry in Parameters whose InstanceIdentifier belongs to that
    /// set; returns -1 when no provider or no matching set is found.
    /// </summary>
    public int ParameterPosition(ParameterSetModel parameterSetModel)
    {
        var parameterSetProvider = GetParameterSetProvider();

        if (parameterSetProvider == null)
            return -1;

        var sessionContainer = parameterSetProvider.CompositeSessionContainerController;

        var parameterSet = sessionContainer?.Parameters.FirstOrDefault(p => p.Identifier == parameterSetModel.Identifier);

        if (parameterSet == null)
            return -1;

        return Parameters?.FindIndex(p => p != null && parameterSet.Parameters.Any(x => x.InstanceIdentifier == p.InstanceIdentifier)) ?? -1;
    }

    /// <summary>
    /// Order matters: substitute first, then remove the display set if it is now empty, then
    /// refresh link parameters using only the non-null controllers that remain.
    /// </summary>
    public void SubstituteParameter(IParameterController parameterToRemove, IParameterController parameterToAdd)
    {
        DisplaySet.SubstituteParameter(parameterToRemove, parameterToAdd);

        RemoveEmptyDisplaySet();

        var parameterSetProvider = GetParameterSetProvider();
        var parameterControllers = DisplaySet.ParameterControllers.Where(pc => pc != null);

        // As with the other lookups here, the refresh is skipped when no provider is found.
        parameterSetProvider?.RefreshLinkParameters(DisplaySet.InstanceIdentifier, parameterControllers);
    }

    protected override void OnDisposeManagedResources()
    {
        UnsubscribeFromEvents();
    }

    /// <summary>
    /// Does nothing unless the payload is a non-empty IList.
    /// </summary>
    private void ExecuteRemoveParametersCommand(object payLoad)
    {
        var parameterControllers = GetSelectedParameterControllers(payLoad);

        if (parameterControllers is not null)
            scatterplotDisplaySetProvider.RemoveParameterControllers(parameterControllers);
    }

    private void ExecuteShowParameterPropertiesCommand(object payLoad)
    {
        var parameterControllers = GetSelectedParameterControllers(payLoad);

        if (parameterControllers is not null)
            parameterPropertiesController.ShowParameterProperties(parameterControllers, PropertyLevel.Session, "DefaultParameterPropertiesView");
    }

    /// <summary>
    /// Resolved on every call, so the result follows whichever display is active at that moment.
    /// </summary>
    private IParameterSetProvider? GetParameterSetProvider()
    {
        var scopeIdentity = activeDisplayManager.GetActiveDisplayScopeIdentity();

        if (scopeIdentity is null)
        {
            logger.Warning("Scatterplot was unable to find an active ScopeIdentity.");
            return null;
        }

        var parameterSetProvider = parameterSetProviderCacheService.GetCachedParameterSetProvider(scopeIdentity);

        if (parameterSetProvider is null)
        {
            logger.Warning("Scatterplot was unable to find Parameter Set Provider associated with the active scope identity.");
            return null;
        }

        return parameterSetProvider;
    }

    /// <summary>
    /// Returns null for a null, non-IList or empty payload; otherwise copies the items, and Cast
    /// throws InvalidCastException if any non-null item is not an IParameterController.
    /// </summary>
    private static IList<IParameterController>? GetSelectedParameterControllers(object parameters)
    {
        if (parameters is null)
            return null;

        if (parameters is not IList parameterList || parameterList.Count <= 0)
            return null;

        return parameterList.Cast<IParameterController>().ToList();
    }

    private void HandleParameterAdded(object? sender, ParameterControllerEventArgs e)
    {
        RefreshParameters();
    }

    private void HandleParameterArrayLengthChanged(object? sender, EventArgs e)
    {
        RefreshParameters();
    }

    private void HandleParameterRemoved(object? sender, IdentifierEventArgs<Guid> e)
    {
        RefreshParameters();
    }

    /// <summary>
    /// A set left with zero parameters after a substitution is removed through the provider.
    /// </summary>
    private void RemoveEmptyDisplaySet()
    {
        if (DisplaySet.ParameterCount > 0)
            return;

        scatterplotDisplaySetProvider.RemoveDisplaySet(DisplaySet);
    }

    /// <summary>
    /// Moves a parameter already in this set to the drop index through SwapParameters, then pushes
    /// the new order to the parameter set provider and asks the display-set provider to reconcile
    /// set order.
    /// </summary>
    private void ReorderParameters(IParameterController targetParameter, IDropTarget dropTarget)
    {
        if (targetParameter is null)
            return;

        var targetIndex = dropTarget.TargetIndex;

        // The target must be an existing slot; for example, with 3 controllers only indexes 0 to 2
        // continue.
        if (targetIndex < 0 || targetIndex > DisplaySet.ParameterControllers.Count - 1)
            return;

        // The source is found by InstanceIdentifier, skipping null slots; it stays -1 when the
        // dragged parameter is not in this set, and nothing happens. Example: [A, B, C] with A
        // dropped at 2 gives sourceIndex 0 and targetIndex 2.
        var sourceIndex = -1;
        for (var i = 0; i < DisplaySet.ParameterControllers.Count; i++)
        {
            var parameterController = DisplaySet.ParameterControllers[i];
            if (parameterController is not null && parameterController.InstanceIdentifier == targetParameter.InstanceIdentifier)
            {
                sourceIndex = i;
                break;
            }
        }

        if (targetIndex == sourceIndex || sourceIndex == -1)
            return;

        var parameterSetProvider = GetParameterSetProvider();

        if (parameterSetProvider == null)
            return;

        // The swap runs before both provider calls, so each of them sees the new ordering.
        DisplaySet.SwapParameters(sourceIndex, targetIndex);

        parameterSetProvider.ReorderParameters(DisplaySet.InstanceIdentifier, DisplaySet.ParameterControllers);

        scatterplotDisplaySetProvider.ReconcileParameterSetOrder();
    }

    private void SubscribeToEvents()
    {
        DisplaySet.ParameterAdded += HandleParameterAdded;
        DisplaySet.ParameterRemoved += HandleParameterRemoved;
        DisplaySet.ParameterArrayLengthChanged += HandleParameterArrayLengthChanged;
    }

    private void UnsubscribeFromEvents()
    {
        DisplaySet.ParameterAdded -= HandleParameterAdded;
        DisplaySet.ParameterRemoved -= HandleParameterRemoved;
        DisplaySet.ParameterArrayLengthChanged -= HandleParameterArrayLengthChanged;
    }
}
