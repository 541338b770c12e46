/*
 * Maps a print-mode flag to DataGrid grid lines: true hides all lines, and anything else shows
 * them all. Only Convert is used, since ConvertBack throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Globalization;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Converters
{
    public class PrintModeToDataGridLinesVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as-cast yields null for non-bool values, so they fall through to All.
            if ((value as bool?) == true)
            {
                return DataGridGridLinesVisibility.None;
            }
            else
            {
                return DataGridGridLinesVisibility.All;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
