namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter set with the sets linked to it, whose data are read over the same samples.
    /// </summary>
    public interface IParameterSetControllerLinkCollection
    {
        void AddLinkedItem(IParameterSetController parameterSetController);
    }
}
