using System;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameterSetProviderFactory"/>: a new provider from the container each time.
    /// </summary>
    public sealed class ParameterSetProviderFactory : IParameterSetProviderFactory
    {
        private readonly Func<IParameterSetProvider> createProvider;

        public ParameterSetProviderFactory(Func<IParameterSetProvider> createProvider)
        {
            this.createProvider = createProvider;
        }

        public IParameterSetProvider Create()
        {
            return createProvider();
        }
    }
}
