/*
 * Models a named root node with an optional image resource, owning a list of data source groups
 * that callers fill after construction.
 */
using System.Collections.Generic;

namespace ZenteRix.Plugins.SessionBrowser.Model
{
    internal sealed class DataSourceRoot
    {
        public DataSourceRoot(string name, string imageResource = "")
        {
            ImageResource = imageResource;
            Name = name;
        }

        public IList<DataSourceGroup> DataSourceGroups { get; } = new List<DataSourceGroup>();

        public string ImageResource { get; private set; }
        public string Name { get; private set; }
    }
}
