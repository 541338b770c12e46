using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// The views that present the sessions of a kind of data source, by the data source type's id.
    /// </summary>
    public interface IDataSourcePresenterService
    {
        /// <summary>
        /// Presents data sources of the type with the view and its view model.
        /// </summary>
        void Register<TView, TViewModel>(string dataSourceTypeId);

        /// <summary>
        /// A new presenter view (with its view model) for data sources of the type; null when none is registered.
        /// </summary>
        IView Create(string dataSourceTypeId);
    }
}
