/*
 * Factory contract creating a new display set without any arguments.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDisplaySetFactory
  {
    IDisplaySet Create();
  }
}
