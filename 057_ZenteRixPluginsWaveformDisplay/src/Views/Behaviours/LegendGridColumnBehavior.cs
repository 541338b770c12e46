using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;
using ZenteRix.Plugins.WaveformDisplay.Views.Converters;
using ZenteRix.Plugins.WaveformDisplay.Models;

namespace ZenteRix.Plugins.WaveformDisplay.Views.Behaviours
{
    /// <summary>
    /// <para>
    /// Behavior for adjusting the visibility/width of area-of-interest columns in the legend.
    /// </para>
    /// <para>
    /// Normally, we just do all this width munging in XML via converters, but for these statistics
    /// we need to automatically reevaluate them whenever we see the reference cursor,
    /// becoming displayed or not displayed.
    /// </para>
    /// </summary>
    internal class LegendGridColumnBehavior : Behavior<Grid>
    {
        public static readonly DependencyProperty WaveformDisplayViewModelProperty =
            DependencyProperty.Register(nameof(WaveformDisplayViewModel), typeof(WaveformDisplayViewModel), typeof(LegendGridColumnBehavior), new PropertyMetadata(default(WaveformDisplayViewModel)));

        // The first few grid columns are fixed for Data Description and Rate; come after them.
        private const int IndexOfFirstStatisticsColumn = 2;

        // When the columns should not be visible, use this width.
        private static readonly GridLength ZeroColumnWidth = new GridLength(0);
        public static readonly GridLength DefaultColumnWidth = new GridLength(60);

        // Order of the column names must match the columns
        private readonly List<string> statisticNames = new()
        {
            "RMin", "RMax", "RMean", "RDelta", "RStdDev",
            "LMin", "LMax", "LMean", "LDelta", "LStdDev",
            "DMin", "DMax", "DMean", "DDelta", "DStdDev",
            "SMin", "SMax", "SMean", "SDelta", "SStdDev"
        };

        public WaveformDisplayViewModel WaveformDisplayViewModel
        {
            get => (WaveformDisplayViewModel)GetValue(WaveformDisplayViewModelProperty);
            set => SetValue(WaveformDisplayViewModelProperty, value);
        }
        
        protected override void OnAttached()
        {
            base.OnAttached();
            // Runs after every layout pass so columns follow changes to the reference cursor and
            // statistic options without change notifications.
            AssociatedObject.LayoutUpdated += HandleAssociatedObjectLayoutUpdated;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.LayoutUpdated -= HandleAssociatedObjectLayoutUpdated;
        }
        
        private void HandleAssociatedObjectLayoutUpdated(object sender, System.EventArgs e)
        {
            if (AssociatedObject == null || WaveformDisplayViewModel == null)
                return;

            // For each statistic, update the grid columns with 0 width when user defined the statistic to be hidden.
            // For now, we set the statistic column to 0 width everytime, even when the legend is thinner. In that case, the data description
            // column and the rate column will be hidden from user's view. However, that will resolve the problem that the value got cut.

            for (int index = IndexOfFirstStatisticsColumn; index < AssociatedObject.ColumnDefinitions.Count; index++)
            {
                var statisticName = statisticNames[index - IndexOfFirstStatisticsColumn];
                var columnDefinition = AssociatedObject.ColumnDefinitions[index];
                var visibility = StatisticToVisibilityConverter.GetVisibility(statisticName, WaveformDisplayViewModel);

                // A hidden statistic column gets zero width and a shown one 60 pixels; for example
                // with the reference cursor off, the five R columns are zero.
                columnDefinition.Width = visibility == Visibility.Visible ? DefaultColumnWidth : ZeroColumnWidth;
            }
        }
    }
}
