/*
 * Gives a histogram label's offset: the label width when the label fits within its bar's pixel
 * height on the Y axis, and zero when it is wider.
 */
using System;
using ZenteRix.Platform.Presentation.Wpf;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals.Axes;

namespace ZenteRix.Plugins.HistogramDisplay.Views.Converters
{
  public sealed class LabelWidthAndBinHeightToOffsetConverter : OneWayMultiValueConverterBase
  {
    public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Width and height fall back to 0 when missing or not double, but the array needs at least
      // three entries.
      var labelWidth = values[0] as double? ?? 0.0d;
      var binHeight = values[1] as double? ?? 0.0d;
      IAxis yAxis = values[2] as IAxis;

      if (yAxis == null)
      {
        return 0;
      }

      ICoordinateCalculator<double> calc = yAxis.GetCurrentCoordinateCalculator();
      var axisHeight = calc.GetCoordinate(0) - calc.GetCoordinate(binHeight);
      return labelWidth > axisHeight ? 0.0d : labelWidth;
    }
  }
}
