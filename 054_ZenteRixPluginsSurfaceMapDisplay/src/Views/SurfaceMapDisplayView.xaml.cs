/*
 * Code-behind for the surface map display control: it loads its XAML content and exposes a
 * settable name and title.
 */
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Displays;


namespace ZenteRix.Plugins.SurfaceMapDisplay.Views;

/// <summary>
/// Interaction logic for SurfaceMapDisplayView.xaml
/// </summary>
internal partial class SurfaceMapDisplayView : UserControl, IDisplay
{
    public SurfaceMapDisplayView()
    {
        InitializeComponent();
    }

    public string? Name { get; set; }

    public string? Title { get; set; }
}
