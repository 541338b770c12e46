/*
 * Adds an image resource string to the old/new data source pair; it is fixed at construction, and
 * the class is sealed so nothing derives further.
 */
using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Plugins.SessionBrowser.CustomEventArgs
{
    public sealed class FavouriteDataSourceEventArgs : DataSourceEventArgs
    {
        public FavouriteDataSourceEventArgs(IDataSource oldDataSource, IDataSource newDataSource, string imageResource):base(oldDataSource, newDataSource)
        {
            ImageResource = imageResource;
        }

        public string ImageResource { get; private set; }
    }
}
