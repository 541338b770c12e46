using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    /// <summary>
    /// The view of a data source's session summaries, which the data source presenter shows for data connections.
    /// </summary>
    public interface IDataSourceSessionSummariesView : IView
    {
    }
}
