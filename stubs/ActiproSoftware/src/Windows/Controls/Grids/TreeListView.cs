// Stand-in for ActiproSoftware.Windows.Controls.Grids.TreeListView (Actipro WPF grids): a tree list box with columns; it tells when a column is moved, shown or hidden, resized or its header tapped (a renderer: headers are not drawn here).
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public class TreeListView : TreeListBox
    {
        public TreeListView()
        {
            Columns.CollectionChanged += HandleColumnsChanged;
        }

        public event EventHandler<TreeListViewColumnEventArgs> ColumnHeaderTapped;

        public event EventHandler<TreeListViewColumnEventArgs> ColumnIsVisibleChanged;

        public event EventHandler<TreeListViewColumnEventArgs> ColumnReordered;

        public event RoutedEventHandler ColumnsResized;

        public ObservableCollection<TreeListViewColumn> Columns { get; } = new ObservableCollection<TreeListViewColumn>();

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
                }
            }

            if (e.OldItems != null && e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (TreeListViewColumn column in e.OldItems)
                {
                    column.IsVisibleChanged -= HandleColumnIsVisibleChanged;
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                ColumnReordered?.Invoke(this, new TreeListViewColumnEventArgs((TreeListViewColumn)e.NewItems[0]));
            }
        }

        private void HandleColumnIsVisibleChanged(object sender, EventArgs e)
        {
            ColumnIsVisibleChanged?.Invoke(this, new TreeListViewColumnEventArgs((TreeListViewColumn)sender));
        }
    }
}
