/*
 * Factory contract building a display set provider over a parameter set provider.
 */
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDisplaySetProviderFactory
  {
    IDisplaySetProvider Create(IParameterSetProvider parameterSetProvider);
  }
}
