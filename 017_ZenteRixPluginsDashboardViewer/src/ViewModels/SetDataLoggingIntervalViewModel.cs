/*
 * Bindable holder for a single integer interval; its setter raises NotifyPropertyChanged only when
 * the value actually changes, so repeated assignments stay silent.
 */
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.ViewModels;

internal sealed class SetDataLoggingIntervalViewModel : ViewModelBase, ISetDataLoggingIntervalViewModel
{
  private int interval;

  public int Interval
  {
    get => this.interval;
    set
    {
      if (this.interval == value)
        return;
      this.interval = value;
      this.NotifyPropertyChanged(nameof (Interval));
    }
  }
}
