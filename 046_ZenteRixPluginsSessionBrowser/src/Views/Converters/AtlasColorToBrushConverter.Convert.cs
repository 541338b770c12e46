using System;
using System.Globalization;
using System.Windows;
using ZenteRix.Api.Core;

namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    public sealed partial class AtlasColorToBrushConverter
    {
        /// <summary>
        /// An <see cref="AtlasColor"/> becomes a solid brush of that colour; any other value is left unset.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is AtlasColor color ? color.ToSolidColorBrush() : DependencyProperty.UnsetValue;
        }
    }
}
