/*
 * String keys for parameter properties; the LineStyle, TraceStyle and TraceWidth values match the
 * keys read by ParameterTraceProperties.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Models.ParameterProperties
{
    internal sealed class WellKnownParameterPropertyNames
    {
        public const string StatisticToDisplay = "StatisticsToDisplay";
        public const string LineStyle = "LineStyle";
        public const string TraceStyle = "TraceStyle";
        public const string TraceWidth = "TraceWidth";
    }
}
