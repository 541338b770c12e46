using System.Collections.Generic;
using System.Collections.Specialized;

namespace ZenteRix.Plugins.ExportData.Interfaces
{
    /// <summary>
    /// The saved export setups, raising CollectionChanged as they are added and removed.
    /// </summary>
    internal interface IExportConfigurationCollection : IList<IExportConfiguration>, INotifyCollectionChanged
    {
    }
}
