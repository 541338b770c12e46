/*
 * Scales the third value by bin count over height: height 200, bin count 10 and value 50 give 2.5.
 * Each value must box the exact type cast, or the cast throws.
 */
using System;
using ZenteRix.Platform.Presentation.Wpf;

namespace ZenteRix.Plugins.HistogramDisplay.Views.Converters
{
  public class PercentagesAndHeightToHeightConverter : OneWayMultiValueConverterBase
  {
    public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      decimal height = (decimal)values[0];
      decimal binCount = (decimal)values[1];
      double value = (double)values[2];

      return value * (double)binCount / (double)height;
    }
  }
}
