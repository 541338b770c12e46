/*
 * Type converter that parses strings shaped like "A:X,Y;B:Z" into a StatisticsViewModel and turns
 * one back into a string through its ToString. Parsing is lenient: enum names are matched
 * case-insensitively and trimmed. Segments that are malformed, and level or option names that are
 * unknown, are skipped rather than rejected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.Models
{
    public class StatisticsViewModelTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var val = value as string;

            // Non-string input goes to the base converter, which raises NotSupportedException.
            if (val == null)
                return base.ConvertFrom(context, culture, value);

            var statisticOptions = new Dictionary<StatisticLevel, StatisticOption>();

            var s = val.Split(';');
            for (int i = 0, n = s.Length; i < n; i++)
            {
                var s2 = s[i].Split(':');
                // A segment without exactly one colon is ignored, for example "A" or "A:X:Y".
                if (s2.Length != 2)
                    continue;

                if (!Enum.TryParse(s2[0].Trim(), true, out StatisticLevel statisticLevel))
                    continue;

                foreach (var s3 in s2[1].Split(',').Select(o => o.Trim()))
                {
                    if (!Enum.TryParse(s3, true, out StatisticOption statisticOption))
                        continue;

                    // Options given for the same level, whether in one segment or across repeated
                    // segments, accumulate as a bitwise OR.
                    if (statisticOptions.TryGetValue(statisticLevel, out var soOriginal))
                        statisticOption = statisticOption | soOriginal;

                    statisticOptions[statisticLevel] = statisticOption;
                }
            }

            // Input with no valid entries still yields a view model, built from an empty
            // dictionary.
            return new StatisticsViewModel(statisticOptions);
        }

        // Convert the statistics view model back into a string.
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is StatisticsViewModel statsViewModel)
                {
                    return statsViewModel.ToString();
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

    }
}
