using System.Linq;
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Converters
{
    using ZenteRix.Api;
    using ZenteRix.Plugins.WaveformDisplay.Models.Legend;
    using ZenteRix.Platform.Presentation.Wpf;
    using SELNEVO.Core;
    using System.Globalization;

    /// <summary>
    /// Create a SetCursorPositionCommandParameter given a collection of integers (representing a cursor position on the
    /// waveform display), CompositeSessionKeys and StatisticLevels. For now, we select the first object we find
    /// with each type, since we only have singular representations of these 3 things in a single cursor stop on
    /// the display.
    /// </summary>
    public class SetCursorPositionCommandParameterConverter : OneWayMultiValueConverterBase
    {
        public override object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each value is taken as the first of its type, and a missing value falls back to its
            // default, so a position of zero and a default key and level are passed on rather than
            // failing.
            var cursorPosition = value.OfType<long>().FirstOrDefault();
            var sessionKey = value.OfType<CompositeSessionKey>().FirstOrDefault();
            var statisticLevel = value.OfType<StatisticLevel>().FirstOrDefault();
            return new SetCursorPositionCommandParameter(cursorPosition, statisticLevel, sessionKey);
        }
    }
}
