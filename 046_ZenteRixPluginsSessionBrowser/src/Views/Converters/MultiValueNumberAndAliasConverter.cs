/*
 * Joins the first two bound values as "first: second", so 7 and "A1" give "7: A1". Fewer than two
 * values give an empty string.
 */
using System.Globalization;
using ZenteRix.Platform.Presentation.Wpf;

namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    sealed class MultiValueNumberAndAliasConverter : OneWayMultiValueConverterBase
    {
        #region Public Methods

        public override object Convert(object[] value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value.Length > 1)
            {
                // ToString is called on both values, so neither may be null.
                return value[0].ToString() + ": " + value[1].ToString();
            }

            return string.Empty;
        }

        #endregion
    }
}
