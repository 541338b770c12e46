/*
 * Cache contract supplying a managed data set for a requested size.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IManagedDataSetCache
  {
    IManagedDataSet GetManagedDataSet(int size);
  }
}
