/*
 * Builds display-set providers. The logger, signal bus, display-set factory and view-model factory
 * are given once at construction and shared by every provider. Each Create call pairs them with
 * the parameter-set provider it is passed.
 */
namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
    using System.Diagnostics.CodeAnalysis;
    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
    using ZenteRix.Api.Core.Diagnostics;
    using ZenteRix.Api.Core.Signals;
    using ZenteRix.Api.Data.Parameters;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;



    [ExcludeFromCodeCoverage]
    public sealed class DisplaySetProviderFactory : IDisplaySetProviderFactory
    {   
        private readonly ILogger logger;
        private readonly IDisplaySetFactory displaySetFactory;
        private readonly IDisplaySetViewModelFactory displaySetViewModelFactory;
        private readonly ISignalBus signalBus;

        public DisplaySetProviderFactory(ILogger logger, ISignalBus signalBus, IDisplaySetFactory displaySetFactory, IDisplaySetViewModelFactory displaySetViewModelFactory)
        {
            this.logger = logger;
            this.signalBus = signalBus;
            this.displaySetFactory = displaySetFactory;
            this.displaySetViewModelFactory = displaySetViewModelFactory;
        }

        public IDisplaySetProvider Create([NotNull] IParameterSetProvider parameterSetProvider)
        {
            // Each call returns a new provider; nothing here caches or tracks it.
            return new DisplaySetProvider(logger, signalBus, displaySetFactory, displaySetViewModelFactory, parameterSetProvider);
        }

    }
}
