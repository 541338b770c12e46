/*
 * View model contract pairing a display set with a deferred-notification collection of its
 * parameter controllers and a RefreshParameters call.
 */
using ZenteRix.Api;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDisplaySetViewModel
  {
    IDisplaySet DisplaySet { get; }
    DeferredNotificationObservableCollection<IParameterController> Parameters { get; }

    void RefreshParameters();
  }
}
