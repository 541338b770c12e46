/*
 * Contract for a service that lists data sources and reports their changes through five events,
 * all carrying DataSourceEventArgs. InitialiseDataSources and UpdateCheckedDataSourcesAsync return
 * a Task to await, while Refresh returns void.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Plugins.SessionBrowser.CustomEventArgs;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface IDataSourceService
    {
        event EventHandler<DataSourceEventArgs> DataSourceAdded;

        event EventHandler<DataSourceEventArgs> DataSourceChanged;

        event EventHandler<DataSourceEventArgs> DataSourceRemoved;

        event EventHandler<DataSourceEventArgs> DataSourceSelectionChanged;

        event EventHandler<DataSourceEventArgs> DataSourceStatusChanged;

        IReadOnlyList<IDataSource> GetDataSources();

        Task InitialiseDataSources();

        void Refresh(IDataSource dataSource);

        Task UpdateCheckedDataSourcesAsync(IDataSource dataSource);
    }
}
