/*
 * Contract for a factory that wraps one session summary from a given data source in a row view
 * model.
 */
using ZenteRix.Api.Data.DataSource;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal interface IDataSourceSessionSummaryViewModelFactory
    {
        IDataSourceSessionSummaryViewModel Create(ISessionSummary sessionInfoGroup, IDataSource dataSource);
    }
}
