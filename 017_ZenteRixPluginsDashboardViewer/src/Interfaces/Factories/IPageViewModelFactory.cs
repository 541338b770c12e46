/*
 * Builds a view model for one dashboard page.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
	using Models;
	using ViewModels;

	internal interface IPageViewModelFactory
	{
		IPageViewModel Create(IDashboardPage page);
	}
}
