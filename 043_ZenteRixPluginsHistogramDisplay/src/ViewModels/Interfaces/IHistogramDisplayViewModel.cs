/*
 * Contract for a whole histogram display: refresh rate, per-lap refresh, axis and label options,
 * and the chart view model that draws it. Many options, such as the bin count and the y-axis
 * maximum, are repeated on IHistogramChartViewModel; keep both sides in step.
 */
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Services;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;

namespace ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces
{
    internal interface IHistogramDisplayViewModel : IDisplayViewModel
    {
        AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }
        bool AutoSetYAxisMaximum { get; set; }
        int AxisFontSize { get; set; }
        int BinsCount { get; set; }
        int BinsToLabelsRatio { get; set; }
        IHistogramChartViewModel HistogramChartViewModel { get; }
        LabelFormat LabelFormat { get; set; }
        HistogramDisplayMode HistogramDisplayMode { get; set; }
        bool RefreshPerLap { get; set; }
        bool ShowFirstAndLastXAxisValues { get; set; }
        bool ShowPercentageOnBars { get; set; }
        bool ShowTimeOnBars { get; set; }
        bool ShowXAxisLabel { get; set; }
        bool ShowXAxisValues { get; set; }
        bool ShowYAxisAsPercentage { get; set; }
        bool ShowYAxisLabel { get; set; }
        int YAxisMaximum { get; set; }

        /// <summary>
        /// Called when the rendered size of the display changes.
        /// </summary>
        void HandleRenderSizeChanged();
    }
}
