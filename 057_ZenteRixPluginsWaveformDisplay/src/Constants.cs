/*
 * Builds the fixed names and settings the waveform display shares: the legend window identifier,
 * the nanosecond scale for x-axis values, the statistic level and option used for warning
 * indicator periods, and the legend column cell template keys. All members are static, so every
 * part of the plugin reads the same values with no instance to pass around. The column keys are
 * built from resource strings, so they follow the resource text rather than being fixed literals.
 */
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;
using ZenteRix.Plugins.WaveformDisplay.Properties;

namespace ZenteRix.Plugins.WaveformDisplay
{
    /// <summary>
    /// Static members only; the nested LegendColumns class holds the derived template keys apart
    /// from the plain settings above.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Waveform Legend Window identifier
        /// </summary>
        public static readonly string LegendWindowIdentifier = "WaveformLegend";

        /// <summary>
        /// Timestamps are in nanoseconds; generic x-axis values are scaled by this to share their arithmetic.
        /// </summary>
        public const long NanosecondsPerSecond = 1000000000L;

        /// <summary>
        /// Statistic level period for warning indicators
        /// </summary>
        public static readonly StatisticLevel WarningIndicatorPeriodStatisticLevel = StatisticLevel.Zoom;

        /// <summary>
        /// Statistic option period for warning indicators
        /// </summary>
        public static readonly StatisticOption WarningIndicatorPeriodStatisticOption = StatisticOption.BestFitPeriodStatistics;

        /// <summary>
        /// Column names for the legend
        /// </summary>
        public static class LegendColumns
        {
            /// <summary>
            /// Each key is the matching legend header resource string with
            /// DataGridBehaviour.CellTemplatePostFix appended. Together these fields form one key
            /// per legend column, from name through unit. Because they are static readonly, the
            /// keys are computed once, when LegendColumns is first used. After that, a change to a
            /// header resource's value will not change the key. Anything that looks up a cell
            /// template by one of these keys must produce the same concatenated string. If a header
            /// resource is renamed or retranslated, the key changes along with it.
            /// </summary>
            public static readonly string NameColumnCellTemplate = Resources.LegendNameColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string ValueColumnCellTemplate = Resources.LegendValueColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string LapMinColumnCellTemplate = Resources.LegendLapMinColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string LapMaxColumnCellTemplate = Resources.LegendLapMaxColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string LapMeanColumnCellTemplate = Resources.LegendLapMeanColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string LapDeltaColumnCellTemplate = Resources.LegendLapDeltaColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string LapStdDevColumnCellTemplate = Resources.LegendLapStdDevColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string DisplayMinColumnCellTemplate = Resources.LegendDisplayMinColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string DisplayMaxColumnCellTemplate = Resources.LegendDisplayMaxColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string DisplayMeanColumnCellTemplate = Resources.LegendDisplayMeanColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string DisplayDeltaColumnCellTemplate = Resources.LegendDisplayDeltaColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string DisplayStdDevColumnCellTemplate = Resources.LegendDisplayStdDevColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string SessionMinColumnCellTemplate = Resources.LegendSessionMinColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string SessionMaxColumnCellTemplate = Resources.LegendSessionMaxColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string SessionMeanColumnCellTemplate = Resources.LegendSessionMeanColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string SessionDeltaColumnCellTemplate = Resources.LegendSessionDeltaColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string SessionStdDevColumnCellTemplate = Resources.LegendSessionStdDevColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string ReferenceMinColumnCellTemplate = Resources.LegendReferenceMinColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string ReferenceMaxColumnCellTemplate = Resources.LegendReferenceMaxColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string ReferenceMeanColumnCellTemplate = Resources.LegendReferenceMeanColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string ReferenceDeltaColumnCellTemplate = Resources.LegendReferenceDeltaColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string ReferenceStdDevColumnCellTemplate = Resources.LegendReferenceStdDevColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            /// <summary>
            /// Unlike its neighbours, this name has no Column segment, so code searching by that
            /// pattern will not find it.
            /// </summary>
            public static readonly string WarningIndicatorCellTemplate = Resources.LegendWarningIndicatorColumnHeader + DataGridBehaviour.CellTemplatePostFix;
            public static readonly string UnitColumnCellTemplate = Resources.LegendUnitColumnHeader + DataGridBehaviour.CellTemplatePostFix;
        }
    }
}
