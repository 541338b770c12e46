/*
 * Parameter properties view model for the bit display that passes its dependencies straight to the
 * base class and hides three members from property browsing with Browsable(false). FilterFrequency
 * and FilterType are redeclared with new only to carry that attribute while returning the base
 * values. Color is a plain settable property.
 */
using System.ComponentModel;
using System.Drawing;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
  sealed class BitParameterPropertiesViewModel : SelectedParameterPropertiesViewModel
  {
    public BitParameterPropertiesViewModel(
        IParameterPropertyService parameterPropertyService,
        IParameterController parameterController,
        ISignalBus signalBus,
        IDispatcherSchedulerProvider dispatcherSchedulerProvider,
        IFunctionService functionService
    ) : base(
        parameterPropertyService,
        parameterController,
        signalBus,
        dispatcherSchedulerProvider,
        functionService
    )
    {
    }

    [Browsable(false)]
    public Color Color { get; set; }

    [Browsable(false)]
    public new double FilterFrequency => base.FilterFrequency;

    [Browsable(false)]
    public new FilterType FilterType => base.FilterType;
  }
}
