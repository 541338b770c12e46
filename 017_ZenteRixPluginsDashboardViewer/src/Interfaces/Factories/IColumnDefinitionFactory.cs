/*
 * Builds a grid column definition from a key, a parameter view model, a name and a position index.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
	using System;
	using ViewModels;

	internal interface IColumnDefinitionFactory
	{
		IColumnDefinition Create(Guid key, IDashboardParameterViewModel parameter, string name, int index);
	}
}
