// Stand-in for the SciChart WPF charts' XAML namespace mapping: the charts' XAML namespace names the chart surface's namespace.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]
