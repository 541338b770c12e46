namespace ZenteRix.Api.Data.Parameters
{
    public interface IParameterSetControllerLinkCollectionFactory
    {
        /// <summary>
        /// A link collection whose source is the parameter set.
        /// </summary>
        IParameterSetControllerLinkCollection Create(IParameterSetController source);
    }
}
