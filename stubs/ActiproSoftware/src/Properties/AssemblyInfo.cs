// Stand-in for the Actipro WPF controls' assembly attributes: the controls' default styles are in Themes/Generic.xaml.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// The gauge XAML namespace of Actipro's gauge controls, mapped to the stand-in's gauge types.
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/gauge", "ActiproSoftware.Windows.Controls.Gauge")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/grids", "ActiproSoftware.Windows.Controls.Grids")]
