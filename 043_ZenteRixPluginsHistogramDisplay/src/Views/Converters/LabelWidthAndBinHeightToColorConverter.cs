/*
 * Chooses a histogram label's colour: the front colour when the label is wider than its bar's
 * height in pixels on the Y axis, and the background colour otherwise.
 */
using System;
using System.Windows.Media;
using ZenteRix.Platform.Presentation.Wpf;
using SciChart.Charting.Numerics.CoordinateCalculators;
using SciChart.Charting.Visuals.Axes;

namespace ZenteRix.Plugins.HistogramDisplay.Views.Converters
{
  public sealed class LabelWidthAndBinHeightToColorConverter : OneWayMultiValueConverterBase
  {
    public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Fewer than five values, or any value of the wrong type such as an unset binding, yields
      // null.
      if (values.Length < 5)
      {
        return null;
      }

      if (values[0] is double && values[1] is double && values[2] is IAxis && values[3] is Color && values[4] is Color)
      {
        double labelWidth = (double)values[0];
        double binHeight = (double)values[1];
        IAxis yAxis = (IAxis)values[2];
        Color backgroundColor = (Color)values[3];
        Color frontColor = (Color)values[4];

        var axisHeight = 0.0d;
        if (yAxis != null)
        {
          ICoordinateCalculator<double> calc = yAxis.GetCurrentCoordinateCalculator();
          // Pixel distance between zero and the bin value; for example, zero at 300 px and the bin
          // at 180 px gives 120, so a 140 px label gets frontColor.
          axisHeight = calc.GetCoordinate(0) - calc.GetCoordinate(binHeight);
        }

        return labelWidth > axisHeight ? frontColor : backgroundColor;
      }
      else
      {
        return null;
      }
    }
  }
}
