/*
 * Maps an axis index to its localized name for WPF bindings: 0, 1 and 2 give the X, Y and Z prefix
 * resources. The conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using ZenteRix.Plugins.Scatterplot.Properties;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Axis
{
    internal sealed class IndexToAxisNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int)
            {
                switch ((int)value)
                {
                    case 0:
                        return Resources.ScatterplotAxisXPrefix;
                    case 1:
                        return Resources.ScatterplotAxisYPrefix;
                    case 2:
                        return Resources.ScatterplotAxisZPrefix;
                }
            }

            // Non-int values and ints outside 0 to 2 fall through to this placeholder instead of
            // throwing.
            return "?";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text cannot be turned back into an index, so any two-way binding fails here.
            throw new NotSupportedException();
        }
    }
}
