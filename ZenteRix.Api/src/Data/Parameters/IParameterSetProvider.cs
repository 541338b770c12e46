using System;
using System.Collections.Generic;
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
        /// The primary parameter controllers of the sets whose parameters are available.
        /// </summary>
        IReadOnlyList<IParameterController> AvailablePrimaryParameterControllers { get; }

        event EventHandler<ParameterSetControllersEventArgs> AllParameterSetControllersSyncedToSession;

        event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllerSyncedToSession;

        event EventHandler<ParameterSetControllersIndexChangeEventArgs> DisplayIndexesRefreshed;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerAdded;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoved;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerCleared;

        event EventHandler Disposed;

        event EventHandler<ParameterSetControllersEventArgs> ParameterSetControllersReordered;

        /// <summary>
        /// The set whose sessions the provider's parameters read.
        /// </summary>
        ICompositeSessionContainerController CompositeSessionContainerController { get; }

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

        bool CanAddParameters { get; }

        /// <summary>
        /// Adds a parameter to the display, with its saved settings when a model is given.
        /// </summary>
        void RemoveParameterSetController(IParameterSetController parameterSetController);

        IParameterSetController AddParameterSet(IParameterSet parameterSet, ParameterSetModel parameterSetModel, bool isRestoring);
    }
}
