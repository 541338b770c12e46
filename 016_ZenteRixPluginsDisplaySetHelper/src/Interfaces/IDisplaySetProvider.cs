/*
 * Disposable contract owning display sets and their view models, and routing parameter controllers
 * and parameter set controllers into them. Events report changes to display sets and their
 * parameters. Parameter additions carry the controller itself, while additions, removals and
 * synchronisation of display sets use Guid identifiers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDisplaySetProvider : IDisposable
  {
    event EventHandler<IdentifierEventArgs<Guid>> DisplaySetAdded;
    event EventHandler DisplaySetIndexesRefreshed;
    event EventHandler<ParameterControllerEventArgs> DisplaySetParameterAdded;
    event EventHandler<IdentifierEventArgs<Guid>> DisplaySetParameterRemoved;
    event EventHandler<IdentifierEventArgs<Guid>> DisplaySetRemoved;
    event EventHandler<IdentifierEventArgs<Guid>> DisplaySetSynchronised;
    event EventHandler<ValueChangedEventArgs<AtlasColor[]>> DisplaySetsColorsChanged;
    
    /// <summary>
    /// Callers see the display sets read-only, while the view models sit in an ObservableCollection
    /// so bindings can follow additions and removals.
    /// </summary>
    IReadOnlyList<IDisplaySet> DisplaySets { get; }
    ObservableCollection<IDisplaySetViewModel> DisplaySetViewModels { get; }
    bool IsDisposed { get; }

    /// <summary>
    /// Settable flag, also reachable per scope through
    /// IDisplaySetManager.SetIsUserDeletingParameter.
    /// </summary>
    bool IsUserDeletingParameter { get; set; }

    void AddParameterController(IParameterController parameterController);

    void AddParameterSetController(IParameterSetController parameterSetController);
    
    /// <summary>
    /// Clearing is scoped by a composite session key rather than applying to every display set.
    /// </summary>
    void Clear(CompositeSessionKey compositeSessionKey);

    IDisplaySet GetDisplaySet(Guid instanceIdentifier);

    /// <summary>
    /// The identifier here belongs to a parameter controller, and the result is the display set
    /// containing it.
    /// </summary>
    IDisplaySet FindDisplaySetByParameterControllerIdentifier(Guid instanceIdentifier);

    /// <summary>
    /// Picks a parameter of the identified display set according to the given data point mode.
    /// </summary>
    IParameterController GetDisplaySetParameterForDataPointMode(Guid instanceIdentifier,
                                                                DataPointMode dataPointMode);

    void RemoveAndUnlinkParameterController(IParameterController parameterController);

    void RemoveDisplaySet(IDisplaySet targetDisplaySet);

    void RemoveParameterController(IParameterController parameterController);

    void RemoveParameterControllers(IEnumerable<IParameterController> parameterControllers);

    void SelectAvailableDisplaySet();

    /// <summary>
    /// Paired with DisplaySetsColorsChanged, which carries the colour array as a value-changed
    /// argument.
    /// </summary>
    void SetDisplaySetColors(AtlasColor[] displaySetColors);
  }
}
