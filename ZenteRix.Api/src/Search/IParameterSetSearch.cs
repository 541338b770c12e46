namespace ZenteRix.Api.Search
{
    /// <summary>
    /// A parameter as the parameter search sees it.
    /// </summary>
    public interface IParameterSetSearch
    {
        string SearchName { get; }

        int SearchNameLength { get; }

        string SearchApplicationGroup { get; }

        bool IsSlowRow { get; }

        bool IsFunction { get; }

        bool IsVirtual { get; }
    }
}
