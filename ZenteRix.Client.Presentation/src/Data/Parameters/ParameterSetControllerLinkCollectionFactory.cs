using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IParameterSetControllerLinkCollectionFactory"/>: a link collection of the source set.
    /// </summary>
    public sealed class ParameterSetControllerLinkCollectionFactory : IParameterSetControllerLinkCollectionFactory
    {
        public IParameterSetControllerLinkCollection Create(IParameterSetController source)
        {
            return new ParameterSetControllerLinkCollection(source);
        }
    }
}
