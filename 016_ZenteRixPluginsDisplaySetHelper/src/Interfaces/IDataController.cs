/*
 * Contract for an updateable controller holding a data point mode, its fixed frequency and fixed
 * sample count settings, and a composite session container.
 */
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
using ZenteRix.Plugins.DisplaySetHelper.Properties;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDataController : IUpdateable
  {
    DataPointMode DataPointMode { get; set; }
    ICompositeSessionContainerController CompositeSessionContainer { get; set; }
    double FixedFrequencyHertz { get; set; }
    int FixedSampleCount { get; set; }
    /// <summary>
    /// Asks for data to be fetched again for the supplied timebase range.
    /// </summary>
    void RequestDataRefresh(IDataRange timebase);
  }
}
