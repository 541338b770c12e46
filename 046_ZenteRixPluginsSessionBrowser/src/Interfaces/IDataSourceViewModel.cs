/*
 * Contract for a view model wrapping one IDataSource with its connection state and settable
 * HasView and IsEnabled flags.
 */
using ZenteRix.Api.Data.DataSource;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    public interface IDataSourceViewModel
    {
        IDataSource DataSource { get; }

        bool HasView { get; set; }

        bool IsSelected { get; }

        bool IsEnabled { get; set; }

        DataSourceConnectionState State { get; }
    }
}
