/*
 * Contract for the chart behind a histogram display. It holds a HistogramSet model, the stacked
 * column series and the bar labels the chart binds to, and axis and label settings. Histograms are
 * added per parameter controller with CreateHistogram, filled with RefreshHistogram, and drawn
 * with RenderHistograms. Through ISciChartConsumer it also carries the SciChart controller it
 * works with.
 */
using System;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.HistogramDisplay.Enums;
using ZenteRix.Plugins.HistogramDisplay.Model;
using ZenteRix.Plugins.HistogramDisplay.Views;
using SciChart.Charting.Model.ChartSeries;
using SciChart.Data.Model;

namespace ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces
{
    internal interface IHistogramChartViewModel : ISciChartConsumer
    {
        bool AutoSetYAxisMaximum { get; set; }
        int AxisFontSize { get; set; }
        int BinsCount { get; set; }
        /// <summary>
        /// Several settings, such as this one, InGenericXAxisMode, ShowFirstAndLastXAxisValues and
        /// ShowYAxisLabel, can only be set, so the owning display view model must keep its own copy
        /// to read them back.
        /// </summary>
        int BinsToLabelsRatio { set; }
        INotifyingCollection<IHistogramLabelViewModel> ChartLabels { get; set; }
        Color DisplayBackgroundColor { get; set; }
        bool InGenericXAxisMode { set; }
        LabelFormat LabelFormat { get; set; }
        HistogramDisplayMode Mode { get; set; }
        HistogramSet Model { get; }
        INotifyingCollection<StackedColumnRenderableSeriesViewModel> RenderableSeriesViewModels { get; set; }
        Color TextColor { get; set; }
        bool ShowFirstAndLastXAxisValues { set; }
        bool ShowXAxisValues { get; set; }
        bool ShowYAxisAsPercentage { get; set; }
        bool ShowYAxisLabel { set; }
        int YAxisMaximum { get; set; }
        DoubleRange YAxisRange { get; set; }
        DoubleRange XAxisRange { get; }

        void ClearDisplay();
        /// <summary>
        /// Adds one histogram for a parameter, using that parameter's x-axis mapping and series
        /// color.
        /// </summary>
        void CreateHistogram(IParameterController parameterController, IXAxisMappingInstance xAxisMappingInstance, Color color);
        void EnableHistogram(Guid identifier, bool enabled);
        Guid InstanceIdentifier { get; }
        /// <summary>
        /// Fills the histogram that belongs to parameterController from newly arrived sample data.
        /// </summary>
        void RefreshHistogram(IParameterController parameterController, ISampleDataResult data, ICompositeSessionController compositeSession);
        void RefreshLabels();
        /// <summary>
        /// Histograms are found by the parameter controller's instance identifier, the same Guid
        /// that EnableHistogram takes.
        /// </summary>
        void RemoveHistogram(Guid parameterControllerInstanceIdentifier);
        /// <summary>
        /// binWidthChanged tells the chart whether the bin layout has changed since the last render
        /// or only the values.
        /// </summary>
        void RenderHistograms(bool binWidthChanged);
        void SetDisplayRange(IParameterController parameterController);
        void SetPrimaryParameterController(IParameterController parameterController);
        void SetXAxisMappingInstance(IXAxisMappingInstance xAxisMappingInstance);
        void RenderSeriesColor(Guid identifier, Brush brush);
    }
}
