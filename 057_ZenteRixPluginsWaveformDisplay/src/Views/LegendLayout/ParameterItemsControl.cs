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
        /// The counter is never reset, so numbers keep rising over the control's lifetime.
        /// </summary>
        private int columnNumber = 1;

        protected override DependencyObject GetContainerForItemOverride()
        {
            DependencyObject dependencyObject = base.GetContainerForItemOverride();

            // Columns are 1-based so that 0 can indicate that the headers do not need a column number.
            ParameterItemsPanel.SetColumnNumber(dependencyObject, (columnNumber++));
            return dependencyObject;
        }
    }
}
