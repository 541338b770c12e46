using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using ZenteRix.Api.Core;

namespace ZenteRix.Platform.Presentation.Wpf.Converters
{
    /// <summary>
    /// Shows an <see cref="AtlasColor"/> as a brush of that colour; converting back takes the brush's colour.
    /// </summary>
    public sealed class AtlasColorToSolidColorBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is AtlasColor color ? color.ToSolidColorBrush() : Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is SolidColorBrush brush ? brush.Color.ToAtlasColor() : Binding.DoNothing;
        }
    }
}
