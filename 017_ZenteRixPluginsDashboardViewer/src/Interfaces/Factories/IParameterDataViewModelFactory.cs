/*
 * Creates a parameter data view model identified by a Guid key and a name.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
	using System;
	using ViewModels;

	internal interface IParameterDataViewModelFactory
	{
		IParameterDataViewModel Create(Guid key, string name);
	}
}
