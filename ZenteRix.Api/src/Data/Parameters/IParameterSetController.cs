using System;
using System.Collections.Generic;
using System.ComponentModel;
using SELNEVO.Core;
using ZenteRix.Api.AxisMapping;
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

        event EventHandler<ValueChangedEventArgs<bool>> IsSelectedChanged;

        /// <summary>
        /// Raised when one of the set's parameter controllers changed whether its statistics are weighted.
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> WeightedStatisticsChanged;

        /// <summary>
        /// Raised when one of the set's parameter controllers changed whether it shows its difference.
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> IsDifferenceChanged;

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

        /// <summary>
        /// The number of values the next data request reads between Start and End.
        /// </summary>
        int SampleCount { get; set; }

        /// <summary>
        /// The x-axis interval between the values of the data request.
        /// </summary>
        double AxisInterval { get; set; }

        /// <summary>
        /// The x-axis mapping the data request's values are read against.
        /// </summary>
        IXAxisMappingInstance AxisMappingInstance { get; set; }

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

        /// <summary>
        /// <see cref="RefreshSampleDataAsync"/>, ending in <see cref="RefreshCompleted"/>.
        /// </summary>
        void RefreshAsync(CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, DataRequestFlags flags, object userState);

        /// <summary>
        /// Reads only the part of the range new since the last request: the samples between start and end (the last
        /// currentSampleCount of the sampleCount values); ends in <see cref="RefreshCompleted"/>.
        /// </summary>
        void RefreshPartialAsync(long start, long end, int sampleCount, int currentSampleCount,
            CompositeSessionContainerKey compositeSessionContainerKey, bool isLive, DataRequestFlags flags, object userState);

        /// <summary>
        /// The same event as <see cref="RefreshSampleDataCompleted"/>.
        /// </summary>
        event AsyncCompletedEventHandler RefreshCompleted;
    }
}
