/*
 * Measures how wide a string renders as WPF FormattedText in Segoe UI at size 32 with en-US
 * culture and display formatting, so widths from separate calls share one scale; null or empty
 * strings measure 0.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace ZenteRix.Plugins.NumericDisplay.Helpers
{
    internal static class StringSizeHelper
    {
        private static readonly CultureInfo enUsCultureInfo = CultureInfo.GetCultureInfo("en-us");

        private static readonly Typeface SegoeUiTypeFace = new Typeface("Segoe UI");

        internal static double CalculateStringWidth(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return 0;
            }

            FormattedText formattedDisplayText = new FormattedText(stringValue, enUsCultureInfo, FlowDirection.LeftToRight, SegoeUiTypeFace, 32, Brushes.Black, null, TextFormattingMode.Display);
            
            return formattedDisplayText.Width;
        }
    }
}
