/*
 * Shows a SessionKey as its string. Any other value, or SessionKey.Empty, gives null.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    class SessionKeyToStringConverter : OneWayValueConverterBase
    {
        #region Public Methods
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The nullable cast yields null for values of any other type instead of throwing.
            var sessionKey = value as SessionKey?;
            return sessionKey.HasValue && sessionKey != SessionKey.Empty ? sessionKey.Value.ToString() : null;
        }
        #endregion //Public Methods
    }
}
