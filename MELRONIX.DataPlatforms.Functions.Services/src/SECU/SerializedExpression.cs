using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Functions.Services.SECU
{
    /// <summary>
    /// An expression tree with the identifiers of the parameters it reads; a Parameter node's
    /// Index points into ParameterIdentifiers, which is also the order of the function's inputs.
    /// </summary>
    public class SerializedExpression
    {
        public ExpressionNode Code { get; set; }

        public List<string> ParameterIdentifiers { get; set; } = new List<string>();
    }
}
