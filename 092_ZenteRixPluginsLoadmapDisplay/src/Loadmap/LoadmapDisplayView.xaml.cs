/*
 * Code-behind that loads the loadmap view's XAML in its constructor and exposes a settable title.
 */
namespace ZenteRix.Plugins.LoadmapDisplay.Loadmap
{
  internal partial class LoadmapDisplayView : ZenteRix.Plugins.LoadmapDisplay.Interfaces.ILoadmapDisplayView, ZenteRix.Api.Presentation.Displays.IDisplay
  {
    public LoadmapDisplayView()
    {
      this.InitializeComponent();
    }

    public string Title { get; set; }
  }

}
