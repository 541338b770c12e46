using System.Collections.Generic;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Search
{
    /// <summary>
    /// A parameter as the parameter search sees it.
    /// </summary>
    public interface IParameterSetSearch
    {
        string SearchName { get; }

        /// <summary>
        /// <see cref="SearchName"/> in lower case (what searches compare).
        /// </summary>
        string SearchNameLowerCase { get; }

        /// <summary>
        /// The identifier of the parameter.
        /// </summary>
        string Identifier { get; }

        int SearchNameLength { get; }

        string SearchApplicationGroup { get; }

        bool IsSlowRow { get; }

        bool IsFunction { get; }

        bool IsVirtual { get; }

        /// <summary>
        /// The parameters of the set.
        /// </summary>
        IReadOnlyList<IParameter> Parameters { get; }
    }
}
