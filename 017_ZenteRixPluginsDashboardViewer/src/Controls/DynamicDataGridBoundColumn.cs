/*
 * A grid column for one column definition. Its header is the parameter's display name, and each
 * cell binds to the row's ParameterDataViewModels entry at the definition's Index, shown through
 * the "CustomDetailsColumnName" template. Column width is bound two-way to the definition's Width
 * through a converter, so a resize is written back to the parameter.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;

namespace ZenteRix.Plugins.Dashboard.Viewer.Controls;

[ExcludeFromCodeCoverage]
internal sealed class DynamicDataGridBoundColumn : DataGridBoundColumn
{
	public DynamicDataGridBoundColumn(IColumnDefinition columnDefinition)
	{
		Column = columnDefinition;
		Header = Column.Parameter.DisplayName;

		// The index is built into the path once, so changing the definition's Index later does not
		// move this column's binding.
		var binding = new Binding($"ParameterDataViewModels[{columnDefinition.Index}]")
		{
			NotifyOnSourceUpdated = true,
			NotifyOnTargetUpdated = true,
			Mode = BindingMode.Default,
			UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
			BindsDirectlyToSource = true
		};

		Binding = binding;

		var widthBinding = new Binding("Width")
		{
			Mode = BindingMode.TwoWay,
			Source = columnDefinition,
			Converter = new DataGridLengthToWidthConverter(),
			UpdateSourceTrigger = UpdateSourceTrigger.Default
		};

		BindingOperations.SetBinding(this, WidthProperty, widthBinding);
	} // DynamicDataGridBoundColumn

	public IColumnDefinition Column { get; private set; }

	protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
	{
		// Editing uses the same element as display, so a cell has no separate editor.
		return GenerateElement(cell, dataItem);
	} // GenerateEditingElement

	protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
	{
		// Sorting is turned on again each time a cell element is generated.
		cell.Column.CanUserSort = true;

		var element = new ContentControl()
		{
			ContentTemplate = (DataTemplate)cell.FindResource("CustomDetailsColumnName")
		};

		element.SetBinding(ContentControl.ContentProperty, Binding);

		return element;
	} // GenerateElement
} // DynamicDataGridBoundColumn
