/*
 * Contract keeping one display set provider per scope identity. A provider is registered through
 * InitialiseDisplaySetProvider, then looked up or removed by scope, and the scope's display sets
 * and view models can be enumerated directly.
 */
using System.Collections.Generic;

using ZenteRix.Api.Core;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDisplaySetManager
  {
    IDisplaySetProvider GetDisplaySetProvider(IScopeIdentity scopeIdentity);
    IEnumerable<IDisplaySet> GetDisplaySetsForScope(IScopeIdentity scopeIdentity);
    IEnumerable<IDisplaySetViewModel> GetDisplaySetViewModelsForScope(IScopeIdentity scopeIdentity);
    IDisplaySetProvider InitialiseDisplaySetProvider(IScopeIdentity scopeIdentity,
                                                     IDisplaySetProvider displaySetProvider);

    void RemoveDisplaySetProvider(IScopeIdentity scopeIdentity);

    /// <summary>
    /// Sets the IsUserDeletingParameter flag on the provider for the given scope.
    /// </summary>
    void SetIsUserDeletingParameter(IScopeIdentity scopeIdentity,
                                    bool value);
  }
}
