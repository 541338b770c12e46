using ZenteRix.Api.Presentation.ParameterBrowser;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  /// <summary>
  /// Parameter browser view that shows the display sets of the active display.
  /// </summary>
  public interface IDisplaySetSelectedParameterPresenterView : ISelectedParameterPresenterView
  {
  }
}
