/*
 * Builds scatterplot data controllers, passing each one the link-collection factory this factory
 * was constructed with, along with the display-set and parameter-set providers given to Create.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    [ExcludeFromCodeCoverage]
    internal sealed class ScatterplotDataControllerFactory : IScatterplotDataControllerFactory
    {
        private readonly IParameterSetControllerLinkCollectionFactory parameterSetControllerLinkCollectionFactory;

        public ScatterplotDataControllerFactory(IParameterSetControllerLinkCollectionFactory parameterSetControllerLinkCollectionFactory)
        {
            this.parameterSetControllerLinkCollectionFactory = parameterSetControllerLinkCollectionFactory;
        }

        /// <summary>
        /// Every call returns a new controller, and each new controller subscribes to the given
        /// parameter set provider's completion events in its constructor.
        /// </summary>
        public IScatterplotDataController Create(IScatterplotDisplaySetProvider displaySetProvider, IParameterSetProvider parameterSetProvider)
        {
            return new ScatterplotDataController(displaySetProvider, parameterSetProvider, this.parameterSetControllerLinkCollectionFactory);
        }
    }
}
