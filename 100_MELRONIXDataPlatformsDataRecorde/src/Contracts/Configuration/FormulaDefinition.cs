/*
 * Pairs formula text with the FormulaType value that classifies it.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration
{
    public class FormulaDefinition
    {
        public readonly FormulaType FormulaType;
        public readonly string Formula;

        public FormulaDefinition(FormulaType formulaType, string formula)
        {
            FormulaType = formulaType;
            Formula = formula;
        }
    }
}
