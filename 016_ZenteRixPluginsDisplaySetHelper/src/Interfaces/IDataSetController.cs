/*
 * Disposable contract tracking display sets by instance identifier and handing out their managed
 * data sets. It can trigger an update for one set or all sets, and raises DataSetUpdated.
 */
using System;

using ZenteRix.Plugins.DisplaySetHelper.Data;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDataSetController : IDisposable
  {
    event EventHandler<DataSetUpdatedEventArgs> DataSetUpdated;

    void AddDisplaySet(IDisplaySet instanceIdentifier);

    IManagedDataSet GetDataSet(Guid instanceIdentifier);

    void RemoveDisplaySet(Guid instanceIdentifier);

    void UpdateForDisplaySet(Guid instanceIdentifier);

    void UpdateForAllDisplaySets();
  }
}
