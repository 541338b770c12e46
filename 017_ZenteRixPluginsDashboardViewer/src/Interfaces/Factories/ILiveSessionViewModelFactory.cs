/*
 * Builds a live session view model from a key and its parameter data view models.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
    using System.Collections.Generic;
    using ViewModels;

	internal interface ILiveSessionViewModelFactory
	{
		ILiveSessionViewModel Create(string key, IEnumerable<IParameterDataViewModel> parameterDataViewModels);
	}
}
