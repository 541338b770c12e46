// Stand-in for Microsoft.Xaml.Behaviors.Wpf: the XAML namespace that maps to the behaviour types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/xaml/behaviors", "b")]
