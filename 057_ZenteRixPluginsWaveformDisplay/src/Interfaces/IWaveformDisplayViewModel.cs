using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.WaveformDisplay.Graphics;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Models.Cursors;
using ZenteRix.Plugins.WaveformDisplay.Models.Legend;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using ZenteRix.Plugins.Automation.Interfaces;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;
using ZenteRix.Plugins.WaveformDisplay.Models.TimeDelta;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    /// <summary>
    /// Display view model holding the waveform display's user settings. It is also a printable
    /// display view model, a session validator and an automation range value control. Its settable
    /// properties cover grid, cursor, highlight, reference cursor, legend, event masking,
    /// background image, circuit stripe, lap and date markers, statistics, time format and time
    /// delta. Legend and Statistics are read-only view models. Statistic state is read and set per
    /// level and option through the closing methods.
    /// </summary>
    internal interface IWaveformDisplayViewModel : IPrintableDisplayViewModel, ISessionValidator, IAutomationRangeValueControl
    {
        bool AlignGridYScale { get; set; }
        bool AllowHistoricReplay { get; set; }
        int BackgroundImageOffsetLeft { get; set; }
        int BackgroundImageOffsetTop { get; set; }
        string BackgroundImagePath { get; set; }
        string CircuitDefinition { get; set; }
        CircuitStripeSource CircuitStripeSource { get; set; }
        /// <summary>
        /// A short, matching the cursorMinimumPrecision parameter of
        /// IWaveformScene.UpdateDisplayProperties.
        /// </summary>
        short CursorMinimumPrecision { get; set; }
        CursorMode CursorMode { get; set; }
        bool DrawLeftToRight { get; set; }
        PluginDisplayPropertyOptions.GridDisplayMode GridDisplayMode { get; set; }
        bool HeaderVisible { get; set; }
        /// <summary>
        /// An int here, whereas ITraceHighlighter.Update takes the highlight alpha as a byte, so
        /// only 0 to 255 fits that parameter.
        /// </summary>
        int HighlightAlpha { get; set; }
        HighlightMode HighlightMode { get; set; }
        bool IsReferenceCursorActive { get; set; }
        /// <summary>
        /// An int, the same type as the leftToRightGapPercentage passed to IWaveformScene.Update.
        /// </summary>
        int LeftToRightGapPercentage { get; set; }
        LeftToRightOverlay LeftToRightOverlay { get; set; }
        LegendViewModel Legend { get; }
        int LegendFontSize { get; set; }
        /// <summary>
        /// A WPF Dock value: left, top, right or bottom.
        /// </summary>
        Dock LegendPosition { get; set; }
        bool LegendShowGrid { get; set; }
        bool LegendShowTitleBar { get; set; }
        bool LegendShowUnits { get; set; }
        bool LegendShowWarningIndicators { get; set; }
        AtlasHorizontalAlignment LegendValueAlignment { get; set; }
        bool LegendVisible { get; set; }
        /// <summary>
        /// The four masking flags (all, high, medium, low) are independent settable bools.
        /// </summary>
        bool MaskEventsAll { get; set; }
        bool MaskEventsHigh { get; set; }
        bool MaskEventsLow { get; set; }
        bool MaskEventsMedium { get; set; }
        PluginDisplayPropertyOptions.ParameterZOrder ParameterZOrder { get; set; }
        /// <summary>
        /// A long, matching ReferenceCursorStartPoint on IWaveformSceneController.
        /// </summary>
        long ReferenceCursorStartPoint { get; set; }
        /// <summary>
        /// Typed as ReferenceCursorStatisticLevel, while CreateLegendViewModel takes
        /// referenceCursorUses as a StatisticLevel.
        /// </summary>
        ReferenceCursorStatisticLevel ReferenceCursorUses { get; set; }
        bool ShowBackgroundImage { get; set; }
        bool ShowCircuitStripeLabels { get; set; }
        bool ShowDateMarkers { get; set; }
        bool ShowEventIndicators { get; set; }
        bool ShowLapMarkers { get; set; }
        bool ShowStatistics { get; set; }
        TimeOption ShowTimeAs { get; set; }
        StatisticsViewModel Statistics { get; }
        TimeDiffStart TimeDiffStart { get; set; }
        bool TimeDiffVisible { get; set; }
        bool UseGlobalCircuitDefinition { get; set; }

        /// <summary>
        /// Same two queries as IStatisticsSettings. SetStatisticStateForLevel adds the write side.
        /// </summary>
        IDictionary<StatisticLevel, StatisticOption> GetCurrentStatisticLevelOptionSelections();
        IReadOnlyList<LegendItem> GetLegendParameters();
        bool GetStatisticStateForLevel(StatisticLevel statisticLevel, StatisticOption statistic);
        void SetStatisticStateForLevel(StatisticLevel statisticLevel, StatisticOption statistic, bool updatedState);
    }
}
