using System.Collections.Generic;

using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

namespace ZenteRix.Plugins.DisplaySetHelper.ParameterBrowser
{
  /// <summary>
  /// Shows the parameters and the display sets of the display whose scope the parameter browser
  /// is given.
  /// </summary>
  public sealed class DisplaySetSelectedParameterPresenterViewModel : DisposableBindableBase, IDisplaySetSelectedParameterPresenterViewModel
  {
    private readonly IDisplaySetManager displaySetManager;
    private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;

    private IEnumerable<IDisplaySetViewModel> displaySets;
    private IEnumerable<IParameterSetController> parameters;

    public DisplaySetSelectedParameterPresenterViewModel(IParameterSetProviderCacheService parameterSetProviderCacheService, IDisplaySetManager displaySetManager)
    {
      this.parameterSetProviderCacheService = parameterSetProviderCacheService;
      this.displaySetManager = displaySetManager;
    }

    public IEnumerable<IDisplaySetViewModel> DisplaySets
    {
      get => displaySets;
      set => SetProperty(ref displaySets, value);
    }

    public IEnumerable<IParameterSetController> Parameters
    {
      get => parameters;
      set => SetProperty(ref parameters, value);
    }

    /// <summary>
    /// Parameters is set before DisplaySets, so bindings see the new parameters first. Both setters
    /// raise a change notification through SetProperty.
    /// </summary>
    public void SetParameters(IScopeIdentity scopeIdentity)
    {
      // Parameters becomes null when no provider is cached for the scope. Views bound to it must
      // handle null as well as an empty list.
      Parameters = parameterSetProviderCacheService.GetCachedParameterSetProvider(scopeIdentity)?.ParameterSetControllers;
      DisplaySets = displaySetManager.GetDisplaySetViewModelsForScope(scopeIdentity);
    }
  }
}
