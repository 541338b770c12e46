/*
 * Builds a new display set on each call to Create, passing every one the logger and signal bus
 * given to the factory's constructor.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    [ExcludeFromCodeCoverage]
    internal sealed class ScatterplotDisplaySetFactory : IScatterplotDisplaySetFactory
    {
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        public ScatterplotDisplaySetFactory(ILogger logger, ISignalBus signalBus)
        {
            this.logger = logger;
            this.signalBus = signalBus;
        }

        /// <summary>
        /// Nothing is cached, so two calls return two separate display sets.
        /// </summary>
        public IScatterplotDisplaySet Create()
        {
            return new ScatterplotDisplaySet(logger, signalBus);
        }
    }
}
