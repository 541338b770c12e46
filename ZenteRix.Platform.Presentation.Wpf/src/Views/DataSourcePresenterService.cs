using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Platform.Presentation.Wpf.Views
{
    /// <summary>
    /// <see cref="IDataSourcePresenterService"/>: the presenters are views registered under the data source type's id.
    /// </summary>
    public sealed class DataSourcePresenterService : IDataSourcePresenterService
    {
        /// <summary>
        /// The prefix keeps presenter names apart from the other views in the same registry.
        /// Register and Create must build the name the same way, for example "csv" becomes
        /// "DataSourcePresenter:csv".
        /// </summary>
        private const string NamePrefix = "DataSourcePresenter:";
        private readonly IViewRegistry viewRegistry;
        private readonly IViewFactory viewFactory;

        public DataSourcePresenterService(IViewRegistry viewRegistry, IViewFactory viewFactory)
        {
            this.viewRegistry = viewRegistry;
            this.viewFactory = viewFactory;
        }

        public void Register<TView, TViewModel>(string dataSourceTypeId)
        {
            viewRegistry.RegisterView(NamePrefix + dataSourceTypeId, typeof(TView), typeof(TViewModel));
        }

        public IView Create(string dataSourceTypeId)
        {
            return viewFactory.CreateView(NamePrefix + dataSourceTypeId);
        }
    }
}
