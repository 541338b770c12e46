/*
 * View model for one grid column; its key, parameter, name and index are set only in the
 * constructor and each setter raises a change notification.
 */
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Controls;

using System;

internal sealed class ColumnDefinition : ViewModelBase, IColumnDefinition
{
	private int index;
	private Guid key;
	private string name;
	private IDashboardParameterViewModel parameter;

	public ColumnDefinition(Guid key, IDashboardParameterViewModel parameter, string name, int index)
	{
		Key = key;
		this.parameter = parameter;
		Name = name;
		Index = index;
	}

	public int Index
	{
		get => index;

		private set
		{
			index = value;

			NotifyPropertyChanged(nameof(Index));
		}
	} // Index

	public Guid Key
	{
		get => key;

		private set
		{
			key = value;

			NotifyPropertyChanged(nameof(Key));
		}
	} // Key

	public string Name
	{
		get => name;

		private set
		{
			name = value;

			NotifyPropertyChanged(nameof(Name));
		}
	} // Name

	public IDashboardParameterViewModel Parameter
	{
		get => parameter;

		private set
		{
			parameter = value;
			NotifyPropertyChanged(nameof(Parameter));
		}
	} // Parameter

	/// <summary>
	/// Has no storage of its own: it reads and writes the parameter's Width, so a column resize is
	/// kept on the parameter view model.
	/// </summary>
	public double Width
	{
		get => Parameter.Width;

		set
		{
			Parameter.Width = value;
			NotifyPropertyChanged(nameof(Width));
		}
	} // Width
} // ColumnDefinition
