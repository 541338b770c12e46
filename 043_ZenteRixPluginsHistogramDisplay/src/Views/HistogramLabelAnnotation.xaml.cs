/*
 * A text annotation for one histogram label that carries the chart's Y axis. The axis is set
 * before InitializeComponent, so it is already available while the markup loads.
 */
using System.CodeDom.Compiler;
using ZenteRix.Plugins.HistogramDisplay.ViewModels;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Core;

namespace ZenteRix.Plugins.HistogramDisplay.Views
{
  public partial class HistogramLabelAnnotation : TextAnnotation
  {
    public HistogramLabelAnnotation(IAxis yAxis)
    {
      YAxis = yAxis;
      InitializeComponent();
    }

    public IAxis YAxis { get; set; }
  }
}
