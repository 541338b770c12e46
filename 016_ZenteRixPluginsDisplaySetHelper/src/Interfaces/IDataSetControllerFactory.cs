/*
 * Factory contract creating a data set controller for one display model.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDataSetControllerFactory
  {
    IDataSetController Create(IDisplayModel displayModel);
  }
}
