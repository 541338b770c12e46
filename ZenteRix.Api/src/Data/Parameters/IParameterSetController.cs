using System;
using System.Collections.Generic;
using System.ComponentModel;
using SELNEVO.Core;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter of a display across the sets it shows: one parameter controller a set, the primary one first.
    /// </summary>
    public interface IParameterSetController : IDisposable
    {
        string Identifier { get; }

        Guid InstanceIdentifier { get; }

        IParameterController Primary { get; }

        IReadOnlyList<IParameterController> ParameterControllers { get; }

        /// <summary>
        /// Whether the parameter is in the set's session.
        /// </summary>
        bool IsAvailable { get; }

        bool IsSelected { get; set; }

        string Name { get; }

        string DisplayName { get; }

        /// <summary>
        /// The set's stored settings on the display.
        /// </summary>
        ParameterSetModel Model { get; }

        /// <summary>
        /// The parameter controllers whose parameters are in their sessions.
        /// </summary>
        IReadOnlyList<IParameterController> AvailableParameterControllers { get; }

        IParameterController FirstAvailableParameterController { get; }

        /// <summary>
        /// The colour the set is drawn in.
        /// </summary>
        AtlasColor Color { get; }

        /// <summary>
        /// Whether the set is a background parameter (read by the display, not shown as one of its parameters).
        /// </summary>
        bool IsBackgroundParameter { get; set; }

        /// <summary>
        /// Whether at least one of the set's parameter controllers has its parameter in its session.
        /// </summary>
        bool IsAtLeastOneParameterAvailable { get; }

        /// <summary>
        /// The time range (ns) the next sample data request reads.
        /// </summary>
        long Start { get; set; }

        long End { get; set; }

        event EventHandler<ParameterControllerEventArgs> ParameterControllerAdded;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerRemoved;

        event EventHandler<ParameterControllerEventArgs> ParameterControllerCleared;

        /// <summary>
        /// Raised when a sample data request ended; UserState is the request's key.
        /// </summary>
        event AsyncCompletedEventHandler RefreshSampleDataCompleted;

        /// <summary>
        /// Reads the samples of the set's parameters between Start and End from the set's sessions.
        /// </summary>
        void RefreshSampleDataAsync(CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, DataRequestFlags flags, object userState);
    }
}
