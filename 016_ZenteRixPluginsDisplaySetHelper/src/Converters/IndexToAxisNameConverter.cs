/*
 * WPF value converter that maps an integer axis index to an axis prefix string resource. 0 gives
 * the X prefix, 1 gives the Y prefix, and any other integer, a non-integer value or null gives
 * "?".
 */
using System;
using System.Globalization;

using ZenteRix.Plugins.DisplaySetHelper.Properties;

namespace ZenteRix.Plugins.DisplaySetHelper.Converters
{
  internal sealed class IndexToAxisNameConverter : System.Windows.Data.IValueConverter
  {
    public Object Convert(Object value,
                          Type targetType,
                          Object parameter,
                          CultureInfo culture)
    {
      if (value is int)
      {
        switch ((int)value)
        {
          case 0:
            return Resources.AxisXPrefix;
          case 1:
            return Resources.AxisYPrefix;
        }
      }
      return "?";
    }

    public Object ConvertBack(Object value,
                              Type targetType,
                              Object parameter,
                              CultureInfo culture)
    {
      // Only one-way bindings are supported, so a two-way binding that writes back through this
      // converter throws.
      throw new NotSupportedException();
    }
  }
}
