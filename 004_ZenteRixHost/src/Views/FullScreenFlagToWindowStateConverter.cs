using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace ZenteRix.Host.Views;

/// <summary>
/// This Multivalue Converter accepts two values: full screen flag and window state.
/// Intent for this converter is to accept two values and return either maximized (if
/// the user is in full screen mode) or the window state that the application currently
/// holds. The converter is invoked when deactivating the full screen mode, so the user
/// is able to return to a state the application had before entering full screen one.
/// </summary>
public sealed class FullScreenFlagToWindowStateConverter : MarkupExtension, IMultiValueConverter
{
    /// <summary>
    /// Expects at least two values: the full-screen flag at index 0 and the current window state at
    /// index 1.
    /// </summary>
    public object Convert(object[] value, System.Type targetType, object parameter, CultureInfo culture)
    {
        if (value[0] is true)
        {
            return WindowState.Maximized;
        }

        // A null or unset state falls back to WindowState.Normal, the default of the enum.
        return (value[1] as WindowState?).GetValueOrDefault();
    }

    /// <summary>
    /// Only the window state is written back; the full-screen flag slot gets null.
    /// </summary>
    public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
    {
        var retVal = new object[2]
        {
            null,
            value,
        };
        return retVal;
    }

    public override object ProvideValue(System.IServiceProvider serviceProvider)
    {
        return this;
    }
}
