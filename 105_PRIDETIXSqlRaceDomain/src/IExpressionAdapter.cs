using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Defines members with which you may evaluate a single expression written in FDL
    /// with support of the standard operators and functions as well as the parameters, functions and
    /// transformations defined in the FDL layer of the SqlRace system.
    /// </summary>
    public interface IExpressionAdapter
    {
        /// <summary>
        /// Gets the parameters supplied to this expression.
        /// </summary>
        /// <value>The parameters.</value>
        IDictionary<string, object> Parameters { get; }

        /// <summary>
        /// Gets or sets the expression written in FDL Language.
        /// </summary>
        /// <value>The FDL expression.</value>
        string FdlExpression { get; set; }

        /// <summary>
        /// Creates a copy of this instance.
        /// </summary>
        FdlExpressionAdapter CreateCopy();

        /// <summary>
        /// Evaluates the currently specified FDL expression using the specified parameters.
        /// </summary>
        /// <returns>The value returned from the expression provider.</returns>
        object Evaluate();

    }
}
