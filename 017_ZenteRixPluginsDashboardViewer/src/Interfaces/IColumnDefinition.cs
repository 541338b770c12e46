/*
 * Describes one grid column: its position, Guid key, name, parameter view model and an adjustable
 * width.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces
{
	using System;
	using ViewModels;

	internal interface IColumnDefinition
	{
		int Index { get; }

		Guid Key { get; }

		string Name { get; }

		IDashboardParameterViewModel Parameter { get; }

		double Width { get; set; }
	}
}
