using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.Functions.Services.SECU
{
    /// <summary>
    /// One node of an expression tree. Kind is Constant (Value), Parameter (Index), Unary
    /// (Operator, Operand), Binary (Operator, Left, Right) or Function (Name, Arguments).
    /// </summary>
    public class ExpressionNode
    {
        public string Kind { get; set; }

        public double Value { get; set; }

        public int Index { get; set; }

        public string Operator { get; set; }

        public string Name { get; set; }

        public ExpressionNode Operand { get; set; }

        public ExpressionNode Left { get; set; }

        public ExpressionNode Right { get; set; }

        public List<ExpressionNode> Arguments { get; set; } = new List<ExpressionNode>();
    }
}
