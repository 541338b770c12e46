using System.Windows;

// Generic.xaml of this assembly holds the DisplayPresenter style.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
