/*
 * Holds a named group of data sources, exposing a list that starts empty and is filled by callers.
 */
using System.Collections.Generic;

using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Plugins.SessionBrowser.Model
{
    internal sealed class DataSourceGroup
    {
        public DataSourceGroup(string name)
        {
            Name = name;
        }

        public IList<IDataSource> DataSources { get; } = new List<IDataSource>();

        public string Name { get; }
    }
}
