/*
 * Concrete factory that passes its arguments to the NumericDisplayController constructor, so
 * callers can depend on the factory interface instead of the controller type.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.NumericDisplay.Helpers;
using ZenteRix.Plugins.NumericDisplay.Interfaces;

namespace ZenteRix.Plugins.NumericDisplay.Controllers
{
    internal class NumericDisplayControllerFactory : INumericDisplayControllerFactory
    {
        public INumericDisplayController Create(IClipboardService clipboardService,
                                                IParameterDisplayItemHelper parameterDisplayItemHelper,
                                                ILogger logger,
                                                IParameterSetProvider parameterSetProvider,
                                                ISignalBus signalBus,
                                                IWorkThrottlerFactory workThrottlerFactory,
                                                INumericProperties viewModel,
                                                ISnapshotHelper snapshotHelper)
        {
            // Arguments are forwarded in the order received with no checks, so null collaborators
            // reach the constructor unchanged; each call builds a new controller.
            return new NumericDisplayController(clipboardService, parameterDisplayItemHelper, logger,
                                                parameterSetProvider, signalBus, workThrottlerFactory, viewModel, snapshotHelper);
        }
    }
}
