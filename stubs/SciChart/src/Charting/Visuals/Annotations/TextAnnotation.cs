// Stand-in for SciChart.Charting.Visuals.Annotations.TextAnnotation (SciChart WPF charts): a text placed over a chart surface; its content and data context come from the XAML and code that create it.
using System.Windows.Controls;

namespace SciChart.Charting.Visuals.Annotations
{
    public class TextAnnotation : ContentControl
    {
    }
}
