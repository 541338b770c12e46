using System.Windows.Controls;

using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

namespace ZenteRix.Plugins.DisplaySetHelper.Views
{
  /// <summary>
  /// Lists the display sets of the active display in the parameter browser.
  /// </summary>
  public partial class DisplaySetSelectedParameterPresenterView : UserControl, IDisplaySetSelectedParameterPresenterView
  {
    public DisplaySetSelectedParameterPresenterView()
    {
      InitializeComponent();
    }

    object ISelectedParameterPresenterView.DataContext { get => base.DataContext; set => base.DataContext = value; }
  }
}
