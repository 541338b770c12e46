using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter of a display across the sets it shows: one parameter controller a set, the primary one first.
    /// </summary>
    public interface IParameterSetController
    {
        string Identifier { get; }

        Guid InstanceIdentifier { get; }

        IParameterController Primary { get; }

        IReadOnlyList<IParameterController> ParameterControllers { get; }

        /// <summary>
        /// Whether the parameter is in the set's session.
        /// </summary>
        bool IsAvailable { get; }

        bool IsSelected { get; set; }
    }
}
