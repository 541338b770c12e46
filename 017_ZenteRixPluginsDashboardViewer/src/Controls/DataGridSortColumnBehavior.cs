/*
 * Attached to a DynamicDataGrid, it copies the column the user sorts by, and the sort direction,
 * into two bindable dependency properties. Columns that are not DynamicDataGridBoundColumn are
 * ignored. SortColumn starts as null and SortDirection starts as Ascending.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;

namespace ZenteRix.Plugins.Dashboard.Viewer.Controls;

[ExcludeFromCodeCoverage]
internal sealed class DataGridSortColumnBehavior : Behavior<DynamicDataGrid>
{
	public static readonly DependencyProperty SortColumnProperty = DependencyProperty.Register(nameof(SortColumn),
		typeof(IColumnDefinition), typeof(DataGridSortColumnBehavior), new PropertyMetadata(default(IColumnDefinition)));

	public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register(nameof(SortDirection),
		typeof(SortDirection), typeof(DataGridSortColumnBehavior), new PropertyMetadata(SortDirection.Ascending));

	public IColumnDefinition SortColumn
	{
		get => (IColumnDefinition)GetValue(SortColumnProperty);

		set => SetValue(SortColumnProperty, value);
	} // SortColumn

	public SortDirection SortDirection
	{
		get => (SortDirection)GetValue(SortDirectionProperty);

		set => SetValue(SortDirectionProperty, value);
	} // SortDirection

	protected override void OnAttached()
	{
		base.OnAttached();

		AssociatedObject.Sorting += OnSorting;
	} // OnAttached

	protected override void OnDetaching()
	{
		base.OnDetaching();

		// AssociatedObject may already be null during detaching, so the handler is only removed
		// when it is present.
		if (AssociatedObject != null)
		{
			AssociatedObject.Sorting -= OnSorting;
		}
	} // OnDetaching

	private void OnSorting(object sender, DataGridSortingEventArgs e)
	{
		if (e.Column is not DynamicDataGridBoundColumn dynamicColumn)
		{
			return;
		}

		SortColumn = dynamicColumn.Column;

		// Sorting fires before the grid applies its sort, so the direction is read in a later
		// dispatcher call, once the column's SortDirection has been updated.
		Dispatcher.BeginInvoke(new Action(() =>
		{
			if (dynamicColumn.SortDirection.HasValue)
			{
				// The cast works by numeric value, so SortDirection must use the same underlying
				// values as ListSortDirection (Ascending 0, Descending 1).
				SortDirection = (SortDirection)dynamicColumn.SortDirection.Value;
			}
		}));
	} // OnSorting
} // DataGridSortColumnBehavior
