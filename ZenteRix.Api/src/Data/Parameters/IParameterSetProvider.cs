using System;
using System.Collections.Generic;
using System.ComponentModel;
using SELNEVO.Core;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// The parameters a display shows.
    /// </summary>
    public interface IParameterSetProvider
    {
        IReadOnlyList<IParameterSetController> ParameterSetControllers { get; }

        /// <summary>
        /// The provider holds no parameter set.
        /// </summary>
        bool IsEmpty => ParameterSetControllers.Count == 0;

        /// <summary>
        /// The primary parameter controllers of the sets whose parameters are available.
        /// </summary>
        IReadOnlyList<IParameterController> AvailablePrimaryParameterControllers { get; }

        event EventHandler<ParameterSetControllersEventArgs> AllParameterSetControllersSyncedToSession;

        event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllerSyncedToSession;

        /// <summary>
        /// The parameter sets kept in the display's model were loaded (with those set controllers).
        /// </summary>
        event EventHandler<ParameterSetControllersEventArgs> LoadParametersFromModelCompleted;

        /// <summary>
        /// The parameter sets of a compare-set session were loaded (with those set controllers).
        /// </summary>
        event EventHandler<ParameterSetControllersEventArgs> LoadCompareSetSessionCompleted;

        event EventHandler<ParameterSetControllersIndexChangeEventArgs> DisplayIndexesRefreshed;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerAdded;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoved;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerCleared;

        event EventHandler Disposed;

        event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllersReordered;

        /// <summary>
        /// The set whose sessions the provider's parameters read.
        /// </summary>
        ICompositeSessionContainerController CompositeSessionContainerController { get; set; }

        /// <summary>
        /// The identifier of the set whose sessions the provider's parameters read.
        /// </summary>
        CompositeSessionContainerIdentifier CompositeSessionControllerContainerInstanceIdentifier { get; set; }

        /// <summary>
        /// The most parameters the provider holds.
        /// </summary>
        int MaximumNumberOfParameters { get; set; }

        /// <summary>
        /// Raised after the provider's parameter sets changed (added, removed, cleared or synchronised).
        /// </summary>
        event EventHandler Updated;

        /// <summary>
        /// Removes all the provider's parameter sets.
        /// </summary>
        void ClearParameterSets();

        /// <summary>
        /// How the provider's data requests sample.
        /// </summary>
        SampleMode SampleMode { get; set; }

        /// <summary>
        /// Selects the parameter controllers with the instance identifiers, in the way given.
        /// </summary>
        void SelectParameters(IEnumerable<Guid> parameterControllerIdentifiers, ParameterSelectionMode selectionMode);

        void DeselectSelectedParameters();

        /// <summary>
        /// Removes the selected parameters' sets from the provider.
        /// </summary>
        void RemoveSelectedParameters();

        /// <summary>
        /// Moves the selected parameter sets, in their order, to the position (counted before the move); a negative
        /// position moves them to the end.
        /// </summary>
        void MoveSelectedParameters(int index);

        /// <summary>
        /// The x-axis mapping the provider's data requests read against.
        /// </summary>
        void SetXAxisMappingInstance(IXAxisMappingInstance xAxisMappingInstance);

        /// <summary>
        /// Readies the provider for the display of the workbook, under the scope identity, with the display's
        /// parameter sets.
        /// </summary>
        void Initialise(IScopeIdentity scopeIdentity, Workbook workbook, Display display);

        /// <summary>
        /// Adds a parameter set for the parameter; <paramref name="isHidden"/> keeps it out of the display's parameters
        /// (a reference the display reads but does not show).
        /// </summary>
        IParameterSetController AddParameter(IParameter parameter, bool isHidden);

        event EventHandler UnderlyingDataSourceChanged;

        /// <summary>
        /// The parameter controllers of all sets whose parameters are available.
        /// </summary>
        IReadOnlyList<IParameterController> AvailableParameterControllers { get; }

        event EventHandler<ParameterSetControllerEventArgs> ParameterSetControllerAdded;

        event EventHandler<ParameterSetControllerEventArgs> ParameterSetControllerRemoved;

        /// <summary>
        /// Adds the parameter set for the display's own set.
        /// </summary>
        IParameterSetController AddParameterSet(IParameterSet parameterSet);

        /// <summary>
        /// Adds the parameter set; a background set is read for the display's own use and not shown.
        /// </summary>
        IParameterSetController AddParameterSet(IParameterSet parameterSet, bool isBackgroundParameter);

        IReadOnlyList<IParameterController> GetSelectedParameters();

        /// <summary>
        /// Brings the provider's parameter sets in line with the parameters of its set's sessions.
        /// </summary>
        void SynchroniseCompositeSessionContainerParameters();

        /// <summary>
        /// Gives each session's parameter controllers the properties of the primary session's.
        /// </summary>
        void SetParameterPropertiesToPrimaryForEachSession();

        /// <summary>
        /// The parameter set controller that holds the parameter controller; null when none does.
        /// </summary>
        IParameterSetController GetParentParameterSetController(IParameterController parameterController);

        bool CanAddParameters { get; set; }

        /// <summary>
        /// Adds a parameter to the display, with its saved settings when a model is given.
        /// </summary>
        void RemoveParameterSetController(IParameterSetController parameterSetController);

        IParameterSetController AddParameterSet(IParameterSet parameterSet, ParameterSetModel parameterSetModel, bool isRestoring);
    
        /// <summary>
        /// Adds the parameter sets (dropped on the display) with their saved settings.
        /// </summary>
        void AddParameterSets(IReadOnlyList<ParameterSetModel> parameterSetModels);

        /// <summary>
        /// Adds the parameter set of the model's parameter, as <see cref="AddParameterSets"/>.
        /// </summary>
        void AddParameterSet(ParameterSetModel parameterSetModel);

        /// <summary>
        /// Removes the parameter set controllers of the parameter with the identifier.
        /// </summary>
        void RemoveParameterSetController(string identifier);

        /// <summary>
        /// Removes the parameter controller from its parameter set; with notify, ParameterControllerRemoved is raised.
        /// </summary>
        void RemoveParameterController(IParameterController parameterController, bool notify);

        /// <summary>
        /// Links the parameter controller to the display set at the index, so that its data are read with the set's.
        /// </summary>
        void LinkParameter(Guid displaySetId, IParameterController parameterController, int index);

        void UnlinkParameter(Guid displaySetId, Guid parameterControllerId);

        /// <summary>
        /// Puts the display set's linked parameters in the order given.
        /// </summary>
        void ReorderParameters(Guid displaySetId, IReadOnlyList<IParameterController> parameterControllers);

        /// <summary>
        /// Moves the parameter set to the index among the provider's sets.
        /// </summary>
        void ReorderParameters(IParameterSetController parameterSetController, int index);

        /// <summary>
        /// Links the display set to the parameter controllers (in place of those it was linked to).
        /// </summary>
        void RefreshLinkParameters(Guid displaySetId, IEnumerable<IParameterController> parameterControllers);

        /// <summary>
        /// Reads, over the time base, the samples of each link collection's source set and of the sets linked to it
        /// at the source's times, and hands each display set (container, by id) its batch result; then raises
        /// <see cref="RefreshLinkedParameterSampleDataCompleted"/> with the task id as user state.
        /// </summary>
        void RefreshLinkedParameterSampleDataAsync(IDataRange timebase,
            IDictionary<Guid, IParameterSetControllerLinkCollection> parameterSetLinkCollections,
            IDictionary<Guid, IBatchSampleDataResultContainer> dataResultContainers, CompositeSessionContainerKey key, bool isLive,
            Guid taskId);

        /// <summary>
        /// Reads, over the time base, the given number of samples of each display set's linked parameters and hands
        /// each display set (container, by id) its batch result; then raises
        /// <see cref="RefreshLinkedParameterDataCompleted"/> with the task id as user state.
        /// </summary>
        void RefreshLinkedParameterDataAsync(IDataRange timebase, IDictionary<Guid, int> sampleCounts,
            IDictionary<Guid, IBatchSampleDataResultContainer> dataResultContainers, CompositeSessionContainerKey key, bool isLive,
            Guid taskId);

        event EventHandler<AsyncCompletedEventArgs> RefreshLinkedParameterSampleDataCompleted;

        event EventHandler<AsyncCompletedEventArgs> RefreshLinkedParameterDataCompleted;
    }
}
