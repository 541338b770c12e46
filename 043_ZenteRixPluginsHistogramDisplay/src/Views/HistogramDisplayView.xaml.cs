/*
 * Hosts the histogram chart as a display and tells its view model whenever the rendered height
 * changes.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.HistogramDisplay.ViewModels.Interfaces;
using SciChart.Charting.Visuals;
using SciChart.Core;

namespace ZenteRix.Plugins.HistogramDisplay.Views
{
  internal partial class HistogramDisplayView : UserControl, IDisplay
  {
    public HistogramDisplayView()
    {
      InitializeComponent();
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
      base.OnRenderSizeChanged(sizeInfo);
      // Width-only changes are ignored. DataContext must be non-null and implement
      // IHistogramDisplayViewModel, or this call throws.
      if (sizeInfo.HeightChanged)
      {
        ((IHistogramDisplayViewModel)DataContext).HandleRenderSizeChanged();
      }
    }

    #region IDisplay interface

    public string Title { get; set; }

    #endregion
  }
}
