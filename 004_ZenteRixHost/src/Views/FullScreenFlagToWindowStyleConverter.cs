/*
 * Maps a full-screen flag to a window style and back: true gives a borderless window, anything
 * else gives a single-border window.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace ZenteRix.Host.Views;

public sealed class FullScreenFlagToWindowStyleConverter : MarkupExtension, IValueConverter
{
    public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        // A null flag counts as not full screen.
        return (value != null && (bool) value) ? WindowStyle.None : WindowStyle.SingleBorderWindow;
    }

    public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
    {
        // Only WindowStyle.None maps back to true; every other style, and null, gives false.
        return value != null && ((WindowStyle) value) == WindowStyle.None;
    }

    public override object ProvideValue(System.IServiceProvider serviceProvider)
    {
        return this;
    }
}
