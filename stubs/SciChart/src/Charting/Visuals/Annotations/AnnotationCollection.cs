// Stand-in for SciChart.Charting.Visuals.Annotations.AnnotationCollection (SciChart WPF charts): the annotations shown over a chart surface.
using System.Collections.ObjectModel;

namespace SciChart.Charting.Visuals.Annotations
{
    public class AnnotationCollection : ObservableCollection<TextAnnotation>
    {
    }
}
