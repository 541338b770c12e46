/*
 * Builds a view model for one dashboard parameter model.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
	using Models;
	using ViewModels;

	internal interface IDashboardParameterViewModelFactory
	{
		IDashboardParameterViewModel Create(IDashboardParameter parameter);
	}
}
