/*
 * Contract for a collection of display sets with one selected set. The selection is exposed both
 * as an object and as a Guid, and changes to it raise SelectedDisplaySetChanged.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDisplayModel
  {
    event EventHandler<SelectedChangedEventArgs> SelectedDisplaySetChanged;

    ICollection<IDisplaySet> DisplaySets { get; }
    IDisplaySet SelectedDisplaySet { get; }
    Guid SelectedDisplaySetIdentifier { get; }

    void AddDisplaySet(IDisplaySet displaySet);

    /// <summary>
    /// Resolves the display set containing a given parameter controller, not one found by its own
    /// identifier.
    /// </summary>
    IDisplaySet GetDisplaySetFromParameter(IParameterController parameter);

    /// <summary>
    /// Follows the Try pattern: the return value reports whether a set with that identifier was
    /// found.
    /// </summary>
    bool TryGetDisplaySet(Guid identifier,
                          out IDisplaySet displaySet);

    IDisplaySet RemoveDisplaySet(Guid identifier);
  }
}
