using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.WaveformDisplay.Views.LegendLayout
{
    /// <summary>
    /// The ItemsControl for a ColumnedWrapPanel. 
    /// </summary>
    public class ParameterItemsControl : ItemsControl
    {
        /// <summary>
        /// The counter is reset when the items are reset, so regenerated containers start again at 1.
        /// </summary>
        private int columnNumber = 1;

        public ParameterItemsControl()
        {
            // The generator regenerates the containers before OnItemsChanged runs, so the reset is
            // made in its own event, which this handler receives before the items panel.
            ItemContainerGenerator.ItemsChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    columnNumber = 1;
                }
            };
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            DependencyObject dependencyObject = base.GetContainerForItemOverride();

            // Columns are 1-based so that 0 can indicate that the headers do not need a column number.
            ParameterItemsPanel.SetColumnNumber(dependencyObject, (columnNumber++));
            return dependencyObject;
        }
    }
}
