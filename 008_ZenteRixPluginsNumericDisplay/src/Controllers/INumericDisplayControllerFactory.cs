/*
 * Factory contract that builds a numeric display controller from its collaborators: clipboard,
 * display-item helper, logger, parameter set provider, signal bus, throttler factory, view model
 * and snapshot helper.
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
    internal interface INumericDisplayControllerFactory
    {
        /// <summary>
        /// The view model arrives typed as INumericProperties, so through this argument the
        /// controller sees only ShowSelectedParameterProperties.
        /// </summary>
        INumericDisplayController Create(IClipboardService clipboardService,
                                         IParameterDisplayItemHelper parameterDisplayItemHelper,
                                         ILogger logger,
                                         IParameterSetProvider parameterSetProvider,
                                         ISignalBus signalBus,
                                         IWorkThrottlerFactory workThrottlerFactory,
                                         INumericProperties viewModel,
                                         ISnapshotHelper snapshotHelper);
    }
}
