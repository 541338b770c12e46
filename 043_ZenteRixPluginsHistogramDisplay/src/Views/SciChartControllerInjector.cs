/*
 * Lets markup hand a chart surface to its view model. Setting the attached PassSurfaceToViewModel
 * property to true on a SciChartSurface assigns the surface to the DataContext's
 * SciChartController right away and again after each DataContext change.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using SciChart.Charting.Visuals;
using SciChart.Core.Framework;

namespace ZenteRix.Plugins.HistogramDisplay.Views
{
  [ExcludeFromCodeCoverage]
  public static class SciChartControllerInjector
  {
    public static readonly DependencyProperty PassSurfaceToViewModelProperty =
        DependencyProperty.RegisterAttached("PassSurfaceToViewModel", typeof (bool), typeof (SciChartControllerInjector),
                                            new PropertyMetadata(false, OnPassSurfaceToViewModelPropertyChanged));

    public static void SetPassSurfaceToViewModel(DependencyObject element, bool value)
    {
      element.SetValue(PassSurfaceToViewModelProperty, value);
    }

    public static bool GetPassSurfaceToViewModel(DependencyObject element)
    {
      return (bool) element.GetValue(PassSurfaceToViewModelProperty);
    }

    private static void OnPassSurfaceToViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var surface = d as SciChartSurface;
      // Other element types and a false value do nothing, so no handler is attached.
      if (surface == null || !(bool) e.NewValue)
      {
        return;
      }

      // Runs again on each DataContext change, so a replaced view model also receives the surface.
      surface.DataContextChanged += (s, arg) =>
        UpdateProperty(surface, surface.DataContext as ISciChartConsumer);

      UpdateProperty(surface, surface.DataContext as ISciChartConsumer);
    }

    private static void UpdateProperty(ISciChartController sciChartController, ISciChartConsumer viewModel)
    {
      // A DataContext that is not an ISciChartConsumer, including null, is skipped.
      if (viewModel == null)
      {
        return;
      }

      viewModel.SciChartController = sciChartController;
    }
  }
}
