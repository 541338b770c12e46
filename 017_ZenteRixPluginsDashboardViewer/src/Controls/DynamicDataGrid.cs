/*
 * A ThemedDataGrid whose columns come from a bindable collection of column definitions. When
 * BindableColumns is set, the grid subscribes to that collection's changes and builds one
 * DynamicDataGridBoundColumn for each definition. A static map from definition to created column,
 * shared by every instance, lets later removals find the matching column. A left mouse press on a
 * cell that is not being edited toggles the row's selection instead of using the grid's normal
 * selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ActiproSoftware.Windows.Controls.DataGrid;

namespace ZenteRix.Plugins.Dashboard.Viewer.Controls;

[ExcludeFromCodeCoverage]
internal sealed class DynamicDataGrid : ThemedDataGrid
{
	public static readonly DependencyProperty BindableColumnsProperty = DependencyProperty.Register(
		nameof(BindableColumns),
		typeof(DeferredNotificationObservableCollection<IColumnDefinition>), typeof(DynamicDataGrid),
		new FrameworkPropertyMetadata(OnBindableColumnsChanged));

	/// <summary>
	/// Static, so all grid instances share it, and it is cleared whenever any grid rebuilds from a
	/// new collection.
	/// </summary>
	private static readonly Dictionary<IColumnDefinition, DataGridColumn> ColumnDefinitions = new();

	public DynamicDataGrid()
	{
		PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
	} // DynamicDataGrid

	public DeferredNotificationObservableCollection<IColumnDefinition> BindableColumns
	{
		get => (DeferredNotificationObservableCollection<IColumnDefinition>)GetValue(BindableColumnsProperty);

		set => SetValue(BindableColumnsProperty, value);
	} // BindableColumns

	/// <summary>
	/// Walks up the visual tree and returns the nearest ancestor of type T, leaving out the
	/// starting element, or null when the root is reached.
	/// </summary>
	private static T FindVisualParent<T>(DependencyObject child)
		where T : DependencyObject
	{
		// get parent item
		var parentObject = VisualTreeHelper.GetParent(child);

		// we've reached the end of the tree
		if (parentObject == null)
        {
			return null;
        }

		// check if the parent matches the type we're looking for
		if (parentObject is not T parent)
        {
			parent = FindVisualParent<T>(parentObject);
        }

		return parent;
	} // FindVisualParent

	private static void OnBindableColumnsChanged(object sender, DependencyPropertyChangedEventArgs e)
	{
		if (sender is not DynamicDataGrid dataGrid || dataGrid.BindableColumns == null)
		{
			return;
		}

		dataGrid.BindableColumns.CollectionChanged += (_, args) => OnBindableColumnsCollectionChanged(dataGrid, args);

		// Passing null for oldItems requests a full rebuild: the existing columns and the map are
		// cleared first.
		UpdateDataGridColumns(dataGrid, dataGrid.BindableColumns, null);
	} // OnBindableColumnsChanged

	/// <summary>
	/// Invoked with the owning grid as sender, so the type check passes for the grid that
	/// subscribed to the collection.
	/// </summary>
	private static void OnBindableColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		if (sender is DynamicDataGrid dataGrid)
		{
			// Missing OldItems becomes an empty array so incremental changes never trigger the
			// full clear. A Reset event carries neither list, so it changes nothing.
			UpdateDataGridColumns(dataGrid, e.NewItems, e.OldItems ?? new object[0]);
		}
	} // OnBindableColumnsCollectionChanged

	private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		var cell = FindVisualParent<DataGridCell>((DependencyObject)e.OriginalSource);

		// Presses outside a cell, or on a cell being edited, keep the grid's default handling.
		if (cell is not { IsEditing: false })
		{
			return;
		}

		var row = FindVisualParent<DataGridRow>(cell);

		if (row == null)
		{
			return;
		}

		// The second press of a double-click is not handled here, so double-click handlers still
		// receive it.
		if (e.ClickCount > 1)
		{
			return;
		}

		// Marking the event handled stops the grid's own selection logic, so clicking a selected
		// row deselects it without Ctrl and selections build up click by click.
		row.IsSelected = !row.IsSelected;
		e.Handled = true;
	} // OnPreviewMouseLeftButtonDown

	private static void UpdateDataGridColumns(DataGrid dataGrid, IEnumerable newItems, IEnumerable oldItems)
	{
		if (newItems != null)
		{
			if (oldItems == null)
			{
				dataGrid.Columns.Clear();
				ColumnDefinitions.Clear();
			}

			foreach (IColumnDefinition columnDefinition in newItems)
			{
				// Definitions already in the map are skipped, so adding the same definition again
				// does not create a second column.
				if (!ColumnDefinitions.TryGetValue(columnDefinition, out DataGridColumn dataGridColumn))
				{
					dataGridColumn = new DynamicDataGridBoundColumn(columnDefinition);
					dataGrid.Columns.Add(dataGridColumn);
					ColumnDefinitions.Add(columnDefinition, dataGridColumn);
				}
			}
		}

		if (oldItems == null)
		{
			return;
		}

		foreach (IColumnDefinition removedColumnDefinition in oldItems)
		{
			if (ColumnDefinitions.TryGetValue(removedColumnDefinition, out DataGridColumn dataGridColumn))
			{
				dataGrid.Columns.Remove(dataGridColumn);
				ColumnDefinitions.Remove(removedColumnDefinition);
			}
		}
	} // UpdateDataGridColumns
} // DynamicDataGrid
