/*
 * Partial value converter whose shown part only handles the reverse direction: ConvertBack ignores
 * its arguments and always returns false.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    public sealed partial class AtlasColorToBrushConverter : IValueConverter
    {
        #region Public Methods

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }

        #endregion
    }		
}
