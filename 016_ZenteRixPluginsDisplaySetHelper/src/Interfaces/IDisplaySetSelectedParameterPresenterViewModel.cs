/*
 * Extends the parameter browser's selected-parameter presenter view model with property change
 * notification and a settable sequence of display set view models.
 */
using System.Collections.Generic;
using System.ComponentModel;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ParameterBrowser;

namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  public interface IDisplaySetSelectedParameterPresenterViewModel : ISelectedParameterPresenterViewModel, INotifyPropertyChanged
  {
    IEnumerable<IDisplaySetViewModel> DisplaySets { get; set; }
  }
}
