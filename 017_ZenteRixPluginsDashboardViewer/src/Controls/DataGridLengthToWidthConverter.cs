using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZenteRix.Plugins.Dashboard.Viewer.Controls;

/// <summary>
/// Binds a column's DataGridLength width to a view model's width in pixels, both ways: a width
/// becomes a pixel length, and a length gives back its displayed width.
/// </summary>
internal sealed class DataGridLengthToWidthConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value is double width ? new DataGridLength(width) : DataGridLength.Auto;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		return value is DataGridLength length ? length.DisplayValue : 0.0;
	}
}
