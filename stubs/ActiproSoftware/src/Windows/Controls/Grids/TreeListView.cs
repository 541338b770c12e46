// Stand-in for ActiproSoftware.Windows.Controls.Grids.TreeListView (Actipro WPF grids): a tree list box with columns; it draws a header a column (a tap on it tells ColumnHeaderTapped, dragging its right edge resizes the column and tells ColumnsResized) and each item's cells under it, and tells when a column is moved, shown or hidden.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListView : TreeListBox
    {
        private const string HeaderPartName = "PART_ColumnHeaders";
        private const string ItemsPartName = "PART_Items";
        private const double MinimumColumnWidth = 8;

        private readonly HashSet<TreeListViewItem> containers = new HashSet<TreeListViewItem>();
        private ScrollViewer headerHost;

        public TreeListView()
        {
            Columns.CollectionChanged += HandleColumnsChanged;
            Grid.SetIsSharedSizeScope(this, true);
            // The template is set locally, so a Style's Template setter has no effect, unlike
            // Actipro's control, which takes its template from its theme.
            Template = CreateTemplate();
        }

        public event EventHandler<TreeListViewColumnEventArgs> ColumnHeaderTapped;

        public event EventHandler<TreeListViewColumnEventArgs> ColumnIsVisibleChanged;

        public event EventHandler<TreeListViewColumnEventArgs> ColumnReordered;

        public event RoutedEventHandler ColumnsResized;

        public ObservableCollection<TreeListViewColumn> Columns { get; } = new ObservableCollection<TreeListViewColumn>();

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            headerHost = GetTemplateChild(HeaderPartName) as ScrollViewer;
            if (GetTemplateChild(ItemsPartName) is ScrollViewer itemsHost)
            {
                itemsHost.ScrollChanged += HandleItemsScrollChanged;
            }

            ShowColumns();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is TreeListViewItem container && container != item)
            {
                containers.Add(container);
                ShowCells(container, item);
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            containers.Remove(element as TreeListViewItem);
        }

        /// <summary>
        /// The header above the items and the items scroll sideways together.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var header = new FrameworkElementFactory(typeof(ScrollViewer), HeaderPartName);
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            header.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Hidden);
            header.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            header.SetValue(FocusableProperty, false);
            var items = new FrameworkElementFactory(typeof(ScrollViewer), ItemsPartName);
            items.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            items.SetValue(ScrollViewer.CanContentScrollProperty, true);
            items.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(header);
            panel.AppendChild(items);
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.AppendChild(panel);
            return new ControlTemplate(typeof(TreeListView)) { VisualTree = border };
        }

        /// <summary>
        /// A grid of the visible columns in order, each as wide as its column (auto columns as wide as the widest of
        /// their header and cells shown).
        /// </summary>
        private Grid CreateRow(Func<TreeListViewColumn, UIElement> createCell)
        {
            var row = new Grid();
            foreach (var column in Columns.Where(c => c.IsVisible))
            {
                var definition = new ColumnDefinition { SharedSizeGroup = "Column" + column.Index };
                BindingOperations.SetBinding(definition, ColumnDefinition.WidthProperty, new Binding(nameof(TreeListViewColumn.Width)) { Source = column });
                row.ColumnDefinitions.Add(definition);
                var cell = createCell(column);
                Grid.SetColumn(cell, row.ColumnDefinitions.Count - 1);
                row.Children.Add(cell);
            }

            return row;
        }

        private UIElement CreateHeader(TreeListViewColumn column)
        {
            var arrow = column.SortDirection == ColumnSortDirection.Ascending ? " \u25B2" : column.SortDirection == ColumnSortDirection.Descending ? " \u25BC" : string.Empty;
            var button = new Button { Content = $"{column.Header}{arrow}", HorizontalContentAlignment = HorizontalAlignment.Left, Focusable = false };
            button.Click += (sender, e) => ColumnHeaderTapped?.Invoke(this, new TreeListViewColumnEventArgs(column));
            var thumb = new Thumb { Width = 4, Cursor = Cursors.SizeWE };
            DockPanel.SetDock(thumb, Dock.Right);
            var cell = new DockPanel { Children = { thumb, button } };
            thumb.DragDelta += (sender, e) => column.Width = new GridLength(Math.Max(MinimumColumnWidth, cell.ActualWidth + e.HorizontalChange));
            thumb.DragCompleted += (sender, e) => ColumnsResized?.Invoke(this, new RoutedEventArgs());
            return cell;
        }

        /// <summary>
        /// With columns, an item shows a cell a visible column (the column's cell template on the item); without, its
        /// item template.
        /// </summary>
        private void ShowCells(TreeListViewItem container, object item)
        {
            if (Columns.Count == 0)
            {
                return;
            }

            container.ContentTemplate = null;
            container.ContentTemplateSelector = null;
            container.Content = CreateRow(column => new ContentPresenter { Content = item, ContentTemplate = column.CellTemplate, Margin = new Thickness(2, 0, 2, 0) });
        }

        private void ShowColumns()
        {
            if (headerHost != null)
            {
                headerHost.Content = CreateRow(CreateHeader);
            }

            foreach (var container in containers)
            {
                ShowCells(container, ItemContainerGenerator.ItemFromContainer(container));
            }
        }

        private void HandleItemsScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.OriginalSource == sender)
            {
                headerHost?.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        private void HandleColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            for (var i = 0; i < Columns.Count; i++)
            {
                Columns[i].Index = i;
            }

            if (e.NewItems != null && e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (TreeListViewColumn column in e.NewItems)
                {
                    column.IsVisibleChanged += HandleColumnIsVisibleChanged;
                    column.SortDirectionChanged += HandleColumnSortDirectionChanged;
                }
            }

            if (e.OldItems != null && e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (TreeListViewColumn column in e.OldItems)
                {
                    column.IsVisibleChanged -= HandleColumnIsVisibleChanged;
                    column.SortDirectionChanged -= HandleColumnSortDirectionChanged;
                }
            }

            ShowColumns();

            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                ColumnReordered?.Invoke(this, new TreeListViewColumnEventArgs((TreeListViewColumn)e.NewItems[0]));
            }
        }

        private void HandleColumnIsVisibleChanged(object sender, EventArgs e)
        {
            ShowColumns();
            ColumnIsVisibleChanged?.Invoke(this, new TreeListViewColumnEventArgs((TreeListViewColumn)sender));
        }

        private void HandleColumnSortDirectionChanged(object sender, EventArgs e)
        {
            if (headerHost != null)
            {
                headerHost.Content = CreateRow(CreateHeader);
            }
        }
    }
}
