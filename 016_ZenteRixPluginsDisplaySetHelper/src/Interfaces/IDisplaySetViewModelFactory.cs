/*
 * Factory contract creating a view model from a display set and a display set provider.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDisplaySetViewModelFactory
  {
    IDisplaySetViewModel Create(IDisplaySet displaySet,
                                IDisplaySetProvider displaySetProvider);
  }
}
