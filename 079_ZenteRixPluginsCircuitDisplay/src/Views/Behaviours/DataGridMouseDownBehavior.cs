/*
 * Commits any pending edit on a DataGrid whenever the grid raises a MouseDown event, so a click in
 * the grid ends editing of the current cell or row.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.CircuitDisplay.Views.Behaviours
{
    /// <summary>
    /// Tracks down MouseDown events on a <see cref="DataGrid"/>
    /// </summary>
    internal class DataGridMouseDownBehavior : Behavior<DataGrid>
    {
        /// <inheritdoc/>
        protected override void OnAttached()
        {
            base.OnAttached();
            // The handler is added here and removed in OnDetaching, so it only runs while the
            // behavior is attached.
            AssociatedObject.MouseDown += OnDataGridMouseDown;
        }

        /// <inheritdoc/>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                AssociatedObject.MouseDown -= OnDataGridMouseDown;
            }
        }

        private void OnDataGridMouseDown(object sender, MouseButtonEventArgs e)
        {
            (sender as DataGrid)?.CommitEdit();
        }
    }
}
