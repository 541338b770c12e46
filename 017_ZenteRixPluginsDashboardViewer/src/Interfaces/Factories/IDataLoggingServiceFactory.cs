/*
 * Creates a data logging service bound to one page view model.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
    using Services;
    using ViewModels;

	internal interface IDataLoggingServiceFactory
	{
		IDataLoggingService Create(IPageViewModel pageViewModel);
	}
}
