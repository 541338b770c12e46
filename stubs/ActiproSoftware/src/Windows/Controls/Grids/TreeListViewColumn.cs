// Stand-in for ActiproSoftware.Windows.Controls.Grids.TreeListViewColumn (Actipro WPF grids): a column of a tree list view: header, cell template, width, visibility, sort arrow and place.
using System;
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListViewColumn : DependencyObject
    {
        private bool isVisible = true;

        public object Header { get; set; }

        public DataTemplate CellTemplate { get; set; }

        public GridLength Width { get; set; } = GridLength.Auto;

        public bool CanToggleVisibility { get; set; } = true;

        public ColumnSortDirection? SortDirection { get; set; }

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
    }
}
