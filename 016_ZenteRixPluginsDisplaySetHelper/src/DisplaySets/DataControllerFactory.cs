/*
 * Creates DataController instances that share one link collection factory, supplied once at
 * construction. The display set and parameter set providers are given per call.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
    [ExcludeFromCodeCoverage]
    public sealed class DataControllerFactory : IDataControllerFactory
    {
        private readonly IParameterSetControllerLinkCollectionFactory parameterSetControllerLinkCollectionFactory;

        public DataControllerFactory(
            IParameterSetControllerLinkCollectionFactory parameterSetControllerLinkCollectionFactory)
        {
            this.parameterSetControllerLinkCollectionFactory = parameterSetControllerLinkCollectionFactory;
        }

        public IDataController Create(IDisplaySetProvider displaySetProvider, IParameterSetProvider parameterSetProvider)
        {
            return new DataController(displaySetProvider, parameterSetProvider,
                this.parameterSetControllerLinkCollectionFactory);
        }
    }
}
