using System.Collections.Generic;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A group of a session's parameters.
    /// </summary>
    public interface IParameterGroup
    {
        string Identifier { get; }

        /// <summary>
        /// The id of the application group; null for a group that is not an application group.
        /// </summary>
        int? ApplicationGroupId { get; }

        string Description { get; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        /// <summary>
        /// The groups within the group.
        /// </summary>
        IEnumerable<IParameterGroup> ParameterGroups { get; }
    }
}
