/*
 * Gives the surface map display its own parameter properties view model type, adding nothing to
 * the base class. The plugin names it as the type argument of the parameter properties container
 * view model.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;


namespace ZenteRix.Plugins.SurfaceMapDisplay.SurfaceMap;

/// <summary>
/// Surface map display specific parameter properties view model.
/// </summary>
internal sealed class SurfaceMapDisplayParameterPropertiesViewModel : SelectedParameterPropertiesViewModel
{
    /// <summary>
    /// Forwards all five services unchanged to the base constructor.
    /// </summary>
    public SurfaceMapDisplayParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService, IParameterController parameterController, ISignalBus signalBus, IDispatcherSchedulerProvider dispatcherSchedulerProvider, IFunctionService functionService) :
        base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
    {
    }
}
