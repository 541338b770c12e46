/*
 * Data service exposing model descriptors, a busy flag, and adding or removing monitored paths.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public interface IModelDiscoveryService : IDataService
{
    bool IsBusy { get; }

    IEnumerable<IModelDescriptor> Models { get; }

    void AddMonitoredPath(string path);
    void RemoveMonitoredPath(string path);
}
