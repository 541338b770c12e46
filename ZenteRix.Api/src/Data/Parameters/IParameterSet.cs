using System.Collections.Generic;

namespace ZenteRix.Api.Data.Parameters
{
    public interface IParameterSet
    {
        string Identifier { get; }

        string Name { get; }

        string Description { get; }

        string Units { get; }

        string ApplicationName { get; }

        bool IsFunction { get; }

        /// <summary>
        /// Whether the parameter is a slow-row parameter (values at a low rate, e.g. once a lap).
        /// </summary>
        bool IsSlowRow { get; }

        bool IsVirtual { get; }

        /// <summary>
        /// Whether the parameter browser lists it.
        /// </summary>
        bool ShowInBrowser { get; }

        /// <summary>
        /// The set's parameters (a parameter itself holds none).
        /// </summary>
        IEnumerable<IParameter> Parameters { get; }
    }
}
