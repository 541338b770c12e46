/*
 * Event data carrying a legend column's name and its new DataGridLength width, both fixed at
 * construction.
 */
using System;
using System.Windows.Controls;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal class LegendColumnWidthEventArgs : EventArgs
    {
        public LegendColumnWidthEventArgs(string columnName, DataGridLength width)
        {
            ColumnName = columnName;
            Width = width;
        }

        public string ColumnName { get; }
        public DataGridLength Width { get; }
    }
}
