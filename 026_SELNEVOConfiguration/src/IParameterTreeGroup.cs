using System.Collections.Generic;

namespace SELNEVO.Configuration
{
    /// <summary>
    /// Defines the objects that can be part of the Parameter tree.
    /// </summary>
    public interface IParameterTreeGroup
    {
        /// <summary>
        /// A unique and meaningful short string used to identify the parameter group within
        /// the application.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// A descriptive and meaningful description of this parameter group.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets all child <see cref="ParameterGroup"/> nodes within this parameter group.
        /// </summary>
        /// <returns>
        /// An <see cref="IReadOnlyCollection{ParameterGroup}"/> containing child
        /// <see cref="ParameterGroup"/> nodes.
        /// </returns>
        IReadOnlyCollection<ParameterGroup> GetChildParameterGroups();

        /// <summary>
        /// Gets all child <see cref="Parameter"/> nodes within this parameter group.
        /// </summary>
        /// <returns>
        /// An <see cref="IReadOnlyCollection{Parameter}"/> containing child
        /// <see cref="Parameter"/> nodes.
        /// </returns>
        IReadOnlyCollection<Parameter> GetChildParameters();
    }
}
