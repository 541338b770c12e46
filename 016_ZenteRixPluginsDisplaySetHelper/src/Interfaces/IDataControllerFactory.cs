/*
 * Factory contract building a data controller from a display set provider and a parameter set
 * provider.
 */
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDataControllerFactory
  {
    IDataController Create(IDisplaySetProvider displaySetProvider,
                           IParameterSetProvider parameterSetProvider);
  }
}
