using System;
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using SELNEVO.Core;
using ZenteRix.Api.Data.Request;

namespace ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot
{
    /// <summary>
    /// An interface for a top-level Scatterplot parameter set. It contains a variably
    /// sized array of samplesets, and a main color value and various control parameters.
    /// </summary>
    public interface IScatterplotDisplaySet : IBatchSampleDataResultContainer, IDisposable
    {
        /// <summary>
        /// Raised when the color changed
        /// </summary>
        event EventHandler<ValueChangedEventArgs<AtlasColor>> ColorChanged;

        /// <summary>
        /// Raised when the CriticalMaximum for a sample set is changed
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> CriticalMaximumChanged;

        /// <summary>
        /// Raised when the CriticalMinimum for a sample set is changed
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> CriticalMinimumChanged;

        /// <summary>
        /// Raised when the data result changed
        /// </summary>
        event EventHandler DataResultChanged;

        /// <summary>
        /// The display index changed
        /// </summary>
        event EventHandler DisplayIndexChanged;

        /// <summary>
        /// Raised when the Display Maximum is changed on the associated sample set
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> DisplayMaximumChanged;

        /// <summary>
        /// Raised when the Display Minimum is changed on the associated sample set
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> DisplayMinimumChanged;

        /// <summary>
        /// Raised when the IsEmpty property changed
        /// </summary>
        event EventHandler IsEmptyChanged;

        /// <summary>
        /// Raised when the IsSelected property changed
        /// </summary>
        event EventHandler IsSelectedChanged;

        /// <summary>
        /// Raised when the parameter was added
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> ParameterAdded;

        /// <summary>
        /// Raised when the parameter array length has changed
        /// </summary>
        event EventHandler ParameterArrayLengthChanged;

        /// <summary>
        /// Raised when a parameter was selected
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> ParameterIsSelected;

        /// <summary>
        /// Raised when a parameter was removed from the model. The DisplaySet may remain active and populated until other work is done.
        /// </summary>
        event EventHandler<IdentifierEventArgs<Guid>> ParameterRemoved;

        /// <summary>
        /// Raised when the set changed parameters
        /// </summary>
        event EventHandler ParametersSwapped;

        /// <summary>
        /// Raised when parameter controllers in the display set have been synchronized to a new data set.
        /// </summary>
        event EventHandler ParametersSynchronised;

        /// <summary>
        /// Raised when the ShowCriticalLimits is changed on the associated sample set
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> ShowCriticalLimitsChanged;

        /// <summary>
        /// Raised when the ShowWarningLimits is changed on the associated sample set
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> ShowWarningLimitsChanged;

        /// <summary>
        /// Raised when the generated CompositeSessionKey has been applied to parameter controllers.
        /// </summary>
        event EventHandler SyncedToCompositeSessionKey;

        /// <summary>
        /// Raised when the WarningMaximum for a sample set is changed
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> WarningMaximumChanged;

        /// <summary>
        /// Raised when the WarningMinimum for a sample set is changed
        /// </summary>
        event EventHandler<ParameterControllerEventArgs> WarningMinimumChanged;

        /// <summary>
        /// Get whether the parameter controllers in the display set have been synchronized to a new data set.
        /// </summary>
        bool AreParametersSynchronised { get; }

        /// <summary>
        /// Gets the array of available colors
        /// </summary>
        AtlasColor[] AvailableColors { get; }

        /// <summary>
        /// Get the capacity of this item.
        /// </summary>
        int Capacity { get; }

        /// <summary>
        /// The effective color for this set
        /// </summary>
        AtlasColor Color { get; }

        /// <summary>
        /// The session key associated with this item. This controls how the data is extracted.
        /// </summary>
        CompositeSessionKey CompositeSessionKey { get;  }

        /// <summary>
        /// Gets the configured color.
        /// </summary>
        AtlasColor ConfiguredColor { get; set; }

        /// <summary>
        /// The rendering order
        /// </summary>
        int DisplayIndex { get; set; }

        /// <summary>
        /// Gets and sets whether this display is explicitly hidden by the user
        /// </summary>
        bool HideTrace { get; set; }

        /// <summary>
        /// An instance identifier for the display set
        /// </summary>
        Guid InstanceIdentifier { get; }

        /// <summary>
        /// True when the display set couldn't add any more items.
        /// </summary>
        bool IsComplete { get; }

        /// <summary>
        /// True when the display set is empty
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// True when the user has selected this display set
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// The user-friendly name for the set
        /// </summary>
        string Name { get; }

        /// <summary>
        /// If the parameters are in sync with the display set, gets the readonly list of parameter controllers.
        /// </summary>
        IReadOnlyList<IParameterController> ParameterControllers { get; }

        /// <summary>
        /// Gets the number of actual parameters, irrespective of the capacity.
        /// </summary>
        int ParameterCount { get; }

        /// <summary>
        /// Gets or sets the target value, if the parameter is being dragged over a display.
        /// </summary>
        int TargetIndex { get; set; }

        /// <summary>
        ///  Whether to use the parameter colors or the color from the first parameter controller.
        /// </summary>
        bool UseParameterColors { get; set; }

        /// <summary>
        /// True if the the ZAxis parameter is to be defined; false if otherwise. 
        /// </summary>
        bool UseZAxis { get; set; }

        /// <summary>
        /// Add a parameter to the display set.
        /// </summary>
        /// <param name="parameterController">The parameter controller</param>
        /// <param name="parameterIndex">The index of the parameter when inserting the parameter. Optional parameter, defaulted to -1 if not infomed</param>
        void AddParameter(IParameterController parameterController, int parameterIndex = -1);

        /// <summary>
        /// Clears the display. Empties its parameters and sets IsComplete to false.
        /// </summary>
        void Clear();

        /// <summary>
        /// Refreshes the composite session key based on the existing parameters
        /// </summary>
        void RefreshCompositeSessionKeyFromParameters();

        /// <summary>
        /// Remove the parameter from the display set.
        /// </summary>
        void RemoveParameter(Guid instanceIdentifier);

        /// <summary>
        /// Resets the target index to -1
        /// </summary>
        void ResetTargetIndex();

        /// <summary>
        /// Replaces the parameter being dragged with a best fit line parameter.
        /// </summary>
        void SubstituteParameter(IParameterController parameterToRemove, IParameterController parameterToAdd);

        /// <summary>
        /// Swaps the parameters.
        /// </summary>
        void SwapParameters(int parameterControllerIndex1, int parameterControllerIndex2);

        /// <summary>
        /// Sets or resets the composite session key on the parameter controllers to this object's CompositeSessionKey.
        /// </summary>
        void SyncCompositeSessionKey();
    }
}
