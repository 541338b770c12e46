// Stand-in for ActiproSoftware.Windows.Controls.Grids.TreeListViewColumn (Actipro WPF grids): a column of a tree list view: header, cell template, width (which its header and cells follow), visibility, sort arrow and place.
using System;
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListViewColumn : DependencyObject
    {
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register(nameof(Width), typeof(GridLength), typeof(TreeListViewColumn), new PropertyMetadata(GridLength.Auto));

        private bool isVisible = true;
        private ColumnSortDirection? sortDirection;

        public object Header { get; set; }

        public DataTemplate CellTemplate { get; set; }

        public GridLength Width
        {
            get => (GridLength)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public bool CanToggleVisibility { get; set; } = true;

        public ColumnSortDirection? SortDirection
        {
            get => sortDirection;
            set
            {
                if (sortDirection != value)
                {
                    sortDirection = value;
                    SortDirectionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The column's place among its tree list view's columns.
        /// </summary>
        public int Index { get; internal set; }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    IsVisibleChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        internal event EventHandler IsVisibleChanged;

        internal event EventHandler SortDirectionChanged;
    }
}
