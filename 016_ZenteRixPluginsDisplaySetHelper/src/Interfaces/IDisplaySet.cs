/*
 * Contract for a disposable display set: an indexed list of parameter controllers with colour,
 * visibility, selection, target index and display index state, tied to a composite session key. It
 * also serves as a batch sample data result container. Many state changes have their own events,
 * including colour, display index, emptiness, selection, parameter added and removed, and
 * parameter array length. Listeners can therefore react to these changes instead of polling.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using SELNEVO.Core;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDisplaySet : IBatchSampleDataResultContainer, IDisposable
  {
    /// <summary>
    /// Colour changes carry the colour value in a value-changed argument rather than a bare
    /// notification.
    /// </summary>
    event EventHandler<ValueChangedEventArgs<AtlasColor>> ColorChanged;
    event EventHandler DataResultChanged;
    event EventHandler DisplayIndexChanged;
    event EventHandler<ParameterControllerEventArgs> DisplayMaximumChanged;
    event EventHandler<ParameterControllerEventArgs> DisplayMinimumChanged;
    event EventHandler IsEmptyChanged;
    event EventHandler IsSelectedChanged;
    event EventHandler<ParameterControllerEventArgs> ParameterAdded;
    event EventHandler ParameterArrayLengthChanged;
    event EventHandler<ParameterControllerEventArgs> ParameterIsSelected;
    event EventHandler<IdentifierEventArgs<Guid>> ParameterRemoved;
    event EventHandler ParametersSynchronised;
    event EventHandler SyncedToCompositeSessionKey;
    
    bool AreParametersSynchronised { get; }
    AtlasColor[] AvailableColors { get; }
    int Capacity { get; }
    
    AtlasColor Color { get; set; }
    CompositeSessionKey CompositeSessionKey { get; }
    int DisplayIndex { get; set; }
    bool HideTrace { get; set; }
    Guid InstanceIdentifier { get; }
    bool IsComplete { get; }
    bool IsEmpty { get; }
    bool IsSelected { get; set; }
    /// <summary>
    /// MColor is a WPF media Color, separate from the AtlasColor exposed through Color.
    /// </summary>
    Color MColor { get; }
    string Name { get; }
    IParameterController[] ParameterControllers { get; }
    int ParameterCount { get; }
    int TargetIndex { get; set; }
    bool Visible { get; set; }

    /// <summary>
    /// parameterIndex is optional and is -1 whenever the caller omits it.
    /// </summary>
    void AddParameter(IParameterController parameterController,
                      int parameterIndex = -1);

    void Clear();
    /// <summary>
    /// The composite session key can either be recomputed from the parameters here or synchronised
    /// through SyncCompositeSessionKey; the latter is paired with the SyncedToCompositeSessionKey
    /// event.
    /// </summary>
    void RefreshCompositeSessionKeyFromParameters();

    void RemoveParameter(Guid instanceIdentifier);

    void ResetTargetIndex();

    /// <summary>
    /// Replaces one parameter controller with another in a single call instead of a separate remove
    /// and add.
    /// </summary>
    void SubstituteParameter(IParameterController parameterToRemove,
                             IParameterController parameterToAdd);

    /// <summary>
    /// Both arguments are positions in ParameterControllers, not instance identifiers.
    /// </summary>
    void SwapParameters(int parameterControllerIndex1,
                        int parameterControllerIndex2);

    void SyncCompositeSessionKey();
  }
}
