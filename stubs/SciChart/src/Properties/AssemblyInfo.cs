// Stand-in for the SciChart WPF charts' XAML namespace mapping: the 2D and 3D charts' XAML namespaces name the chart types' namespaces.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart3D", "SciChart.Charting3D")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart3D", "SciChart.Charting3D.Axis")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart3D", "SciChart.Charting3D.RenderableSeries")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Axes")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.RenderableSeries")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.ChartModifiers")]
[assembly: XmlnsDefinition("http://schemas.abtsoftware.co.uk/scichart", "SciChart.Charting.Visuals.Annotations")]
