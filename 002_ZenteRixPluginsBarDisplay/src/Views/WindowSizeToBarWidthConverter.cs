using System;
using System.Globalization;
using System.Linq;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.BarDisplay.ViewModels;
using ZenteRix.Platform.Presentation.Wpf;

namespace ZenteRix.Plugins.BarDisplay.Views
{
    internal class WindowSizeToBarWidthConverter : OneWayMultiValueConverterBase
    {
        public const double MaximumWidth = 150;
        public const double MinimumWidth = 10;

        private static object DefaultValue => MinimumWidth;

        /// <summary>
        /// values[0] is the row count (int) and values[1] is the window height (double); if either
        /// has a different type, the minimum width is returned.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var rowCount = values[0] as int?;
            if (!rowCount.HasValue)
            {
                return DefaultValue;
            }

            var windowHeight = values[1] as double?;
            if (!windowHeight.HasValue)
            {
                return DefaultValue;
            }

            // The height per row is floored at 30, then 20 is taken off and the result capped at
            // 150. Example: 600 / 4 = 150, minus 20 gives 130. A tiny window gives 30 - 20 = 10.
            return Math.Min(MaximumWidth, Math.Max(30, windowHeight.Value / rowCount.Value) - 20);
        }
    }
}
