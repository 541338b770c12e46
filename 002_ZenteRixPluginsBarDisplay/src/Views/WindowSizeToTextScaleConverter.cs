using System;
using System.Globalization;
using System.Linq;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.BarDisplay.ViewModels;
using ZenteRix.Platform.Presentation.Wpf;

namespace ZenteRix.Plugins.BarDisplay.Views
{
    internal class WindowSizeToTextScaleConverter : OneWayMultiValueConverterBase
    {
        private const double DefaultTextHeight = 20;
        private const double ExtraLargeTextHeight = 19;
        private const double LargeTextHeight = 18;
        private const double MediumTextHeight = 16;
        private const double SmallTextHeight = 14;
        private const double ExtraSmallTextHeight = 12;

        /// <summary>
        /// values[0] is the width, values[1] the height and values[2] the BarDisplayViewModel; if
        /// the width or height is not a double, 20 is returned.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is double) || !(values[1] is double))
            {
                return DefaultTextHeight;
            }
            var windowWidth = (double)values[0];
            var windowHeight = (double)values[1];

            var barDisplayViewModel = values[2] as BarDisplayViewModel;

            // base the script size on the width since this impacts how many chars are displayed
            var result = 0.00;
            // Works out the bar width again, the same way WindowSizeToBarWidthConverter does,
            // since its result is not an input here; the 20 subtracted is DefaultTextHeight. If
            // ParameterSetControllers is empty, the division gives infinity, and a null view model
            // throws.
            var barWidth = Math.Max(30, windowHeight / barDisplayViewModel.ParameterSetProvider.ParameterSetControllers.Count) - DefaultTextHeight;
            // above 150 the width is capped and the text/gauge feels too large
            if (barWidth < WindowSizeToBarWidthConverter.MaximumWidth)
            {
                if (barWidth < WindowSizeToBarWidthConverter.MaximumWidth && barWidth >= 130)
                {
                    result = DefaultTextHeight;
                }
                else if (barWidth < 130 && barWidth >= 100)
                {
                    result = ExtraLargeTextHeight;
                }
                else if (barWidth < 100 && barWidth >= 80)
                {
                    result = LargeTextHeight;
                }
                else if (barWidth < 80 && barWidth >= 60)
                {
                    result = MediumTextHeight;
                }
                else if (barWidth < 60 && barWidth >= 30)
                {
                    result = SmallTextHeight;
                }
                else if (barWidth < 30)
                {
                    result = ExtraSmallTextHeight;
                }
            }
            else
            {
                result = DefaultTextHeight;
            }

            // however this does not guarentee everything will
            // fit on the screen so to ensure this we progressively reduce the size of the scripts as the window is resized
            // we need to keep it slightly conservative on the reduced lengths given that the font is proportional
            // we calculate the max possible length based only on parameter name and statistics value
            if (barDisplayViewModel.ShowIntervalMarkers && barDisplayViewModel.ShowStatisticIndicators && barDisplayViewModel.ParametersView.Any())
            {
                // Longest combined character count of the name-and-value text and the statistics
                // text across all parameters.
                var max = barDisplayViewModel.ParametersView.Max(p => p.ParameterNameAndValue.Length + p.StatisticsValue.Length);
                // The checks run from the tightest ratio to the loosest, and each one only ever
                // lowers the result. Example: a width of 200 with max 75 fails 70 but passes 60,
                // so it drops to 14.
                if (((windowWidth * 0.35) < max) && result > ExtraSmallTextHeight)
                {
                    result = ExtraSmallTextHeight;
                }
                else if (((windowWidth * 0.3) < max) && result > SmallTextHeight)
                {
                    result = SmallTextHeight;
                }
                else if (((windowWidth * 0.25) < max) && result > MediumTextHeight)
                {
                    result = MediumTextHeight;
                }
                else if (((windowWidth * 0.2) < max) && result > LargeTextHeight)
                {
                    result = LargeTextHeight;
                }
                else if (((windowWidth * 0.15) < max) && result > ExtraLargeTextHeight)
                {
                    result = ExtraLargeTextHeight;
                }
                else if (((windowWidth * 0.1) < max) && result > DefaultTextHeight)
                {
                    result = DefaultTextHeight;
                }
            }

            return result;
        }
    }
}
