/*
 * Keeps auto-sized GridView columns of a ListView fitting their content. Whenever the ListView's
 * Items collection changes, every column whose Width is NaN is re-measured. The handler is added
 * on attach and removed on detach.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours;

internal class GridViewColumnResizeBehaviour : Behavior<ListView>
{
    protected override void OnAttached()
    {
        base.OnAttached();
        // Without an associated ListView, no handler is added.
        if (AssociatedObject is not { } listView)
        {
            return;
        }

        AddHandler(listView.Items);
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject is { } listView)
        {
            RemoveHandler(listView.Items);
        }

        base.OnDetaching();
    }

    private void AddHandler(INotifyCollectionChanged sourceCollection)
    {
        sourceCollection.CollectionChanged += OnListViewItemsCollectionChanged;
    }

    private void OnListViewItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
    {
        if (AssociatedObject is { } listView &&
            listView.View is GridView gridView)
        {
            // force refresh
            foreach (var column in gridView.Columns.Where(column => double.IsNaN(column.Width)))
            {
                // Assigning NaN to a column that is already NaN is no change. Setting the measured
                // width first and then NaN again makes the column recompute its auto width for the
                // new rows.
                column.Width = column.ActualWidth;
                column.Width = double.NaN;
            }
        }
    }

    private void RemoveHandler(INotifyCollectionChanged sourceCollection)
    {
        sourceCollection.CollectionChanged -= OnListViewItemsCollectionChanged;
    }
}
