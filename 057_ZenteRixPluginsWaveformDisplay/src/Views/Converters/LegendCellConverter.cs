using System;
using System.Globalization;
using ZenteRix.Plugins.WaveformDisplay.Legend;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using ZenteRix.Plugins.WaveformDisplay.Views.LegendLayout;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Converters
{
    /// <summary>
    /// The legend cell of a parameter set (values[0]) under a column (values[1]): the name, unit and warning
    /// columns read the set, the value and statistic columns the parameter of the column's session index.
    /// </summary>
    internal sealed class LegendCellConverter : ZenteRix.OneWayMultiValueConverterBase
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is not ParameterSetViewModel parameterSet || values[1] is not LegendColumnDefinition column)
            {
                return null;
            }

            if (column.Index < 0)
            {
                var name = column.Header == Resources.LegendNameColumnHeader ? nameof(ParameterSetViewModel.Name)
                    : column.Header == Resources.LegendUnitColumnHeader ? nameof(ParameterSetViewModel.Unit)
                    : nameof(ParameterSetViewModel.StatusSign);
                return new LegendCell(parameterSet, name);
            }

            // The parameter's property is named by the header (StdDev spelt in full), as the legend's copy reads it.
            var property = column.Header == Resources.LegendValueColumnHeader ? nameof(ParameterViewModel.StringValue)
                : column.Header.Replace("StdDev", "StandardDeviation");
            return column.Index < parameterSet.Parameters.Count
                ? new LegendCell(parameterSet.Parameters[column.Index], property)
                : null;
        }
    }
}
