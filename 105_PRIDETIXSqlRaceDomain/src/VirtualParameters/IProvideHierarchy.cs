using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// IProvideHierarchy
    /// </summary>
    public interface IProvideHierarchy
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        string Identifier { get; set; }
        /// <summary>
        /// Gets or sets the type of the parameter.
        /// </summary>
        /// <value>
        /// The type of the parameter.
        /// </value>
        PdaType ParameterType { get; set; }
        /// <summary>
        /// Gets or sets the function code.
        /// </summary>
        /// <value>
        /// The function code.
        /// </value>
        string FunctionCode { get; set; }
        /// <summary>
        /// Gets or sets the hierarchy.
        /// </summary>
        /// <value>
        /// The hierarchy.
        /// </value>
        List<IProvideHierarchy> Hierarchy { get; set; }

        /// <summary>
        /// Gets the identifiers.
        /// </summary>
        List<string> Identifiers { get; }

        /// <summary>
        /// Displays this instance.
        /// </summary>
        /// <returns></returns>
        string Display();
        /// <summary>
        /// Executes the specified session.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <returns></returns>
        string Execute(Session session);
    }
}
