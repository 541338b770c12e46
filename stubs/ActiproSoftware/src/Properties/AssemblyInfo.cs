// Stand-in for the Actipro WPF controls' assembly attributes: the controls' default styles are in Themes/Generic.xaml.
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
