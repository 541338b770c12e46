/*
 * Keeps one label annotation per item of LabelsSource on the parent chart surface, each bound to
 * its item through DataContext and given the surface's Y axis. A rebuild runs on attach and
 * whenever a new collection is assigned, and it replaces the surface's whole annotation
 * collection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using ZenteRix.Plugins.HistogramDisplay.ViewModels;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;

namespace ZenteRix.Plugins.HistogramDisplay.Views
{
  public class CustomAnnotationModifier : ChartModifierBase
  {
    public static readonly DependencyProperty LabelsSourceProperty = DependencyProperty.Register(
      "LabelsSource", typeof(IEnumerable), typeof(CustomAnnotationModifier),
      new PropertyMetadata(null, OnLabelsSourceChanged));

    public IEnumerable LabelsSource
    {
      get { return (IEnumerable)GetValue(LabelsSourceProperty); }
      set { SetValue(LabelsSourceProperty, value); }
    }

    public override void OnAttached()
    {
      base.OnAttached();
      // Covers a source bound before the modifier was attached; a surface that already has
      // annotations is left as it is.
      if (LabelsSource != null && ParentSurface.Annotations.Count == 0)
      {
        RebuildAnnotations();
      }
    }

    private static void OnLabelsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var customAnnotation = (CustomAnnotationModifier)d;
      // Setting the source to null keeps the existing labels, and items added to the same
      // collection do not fire this callback; only assigning a different enumerable rebuilds.
      if (e.NewValue is IEnumerable)
      {
        customAnnotation.RebuildAnnotations();
      }
    }

    private void RebuildAnnotations()
    {
      if (ParentSurface == null || LabelsSource == null)
      {
        return;
      }

      // Needs a concrete SciChartSurface for its YAxis and its Annotations setter; other surface
      // types get no labels.
      var sciChartSurface = ParentSurface as SciChartSurface;
      if (sciChartSurface == null)
      {
        return;
      }

      var newCollection = new AnnotationCollection();
      foreach (object item in LabelsSource)
      {
        newCollection.Add(new HistogramLabelAnnotation(sciChartSurface.YAxis)
        {
          DataContext = item
        });
      }

      sciChartSurface.Annotations = newCollection;
    }
  }
}
