using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Views.LegendLayout
{
    // This class provides information between a LegendItemsControl's ItemsPanel, 
    // which is a ParameterItemsControl, and its ItemTemplate, which is a ParameterItemsPanel.
    // Both of those components should reference THE SAME XAML INSTANCE of this class in their 
    // XAML Resources.
    public class ColumnWidthProvider
    {
        private readonly Dictionary<int, double> columnWidths = new Dictionary<int, double>();

        /// <summary>
        /// A column with no width request gives 0.
        /// </summary>
        public double GetWidth(int columnNumber)
        {
            if (columnWidths.TryGetValue(columnNumber, out double retval))
            {
                return retval;
            }
            return 0;
        }

        public void Reset()
        {
            columnWidths.Clear();
        }

        /// <summary>
        /// Keeps the largest width asked for, so each column is as wide as its widest cell across
        /// all rows.
        /// </summary>
        public void SetRequestedWidth(int columnNumber, double width)
        {
            if (columnWidths.TryGetValue(columnNumber, out var currentValue)
                && currentValue > width)
            {
                return;
            }

            columnWidths[columnNumber] = width;
        }
    }
}
