/*
 * Turns a state number into the name of the matching SessionState member. ConvertBack always
 * throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using ZenteRix.Api;
using ZenteRix.Api.Properties;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    sealed class SessionStateToStringConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int state;
            // Null or non-numeric text gives the unspecified-filter resource text. A boxed
            // SessionState gives its member name as text, which fails to parse, so it lands here
            // too.
            if (!int.TryParse(value?.ToString(), out state))
            {
                return Resources.FilterUnspecifiedItemValue;
            }

            // A number that matches no member gives null.
            return Enum.GetName(typeof(SessionState), state);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
