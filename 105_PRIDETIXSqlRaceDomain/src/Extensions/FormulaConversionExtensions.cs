/*
 * Returns a new FormulaConversion carrying the same name, units and format string with a new
 * formula, and leaves the original object unchanged. The formula string is kept as given. The
 * adapter receives a copy in which "$" followed by the parameter name is rewritten into the
 * bracketed form.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions
{
    public static class FormulaConversionExtensions
    {
        public static FormulaConversion Formula(this FormulaConversion self, string formula)
        {
            return new FormulaConversion(self.Name, self.Units, self.FormatString, formula,
                new FdlExpressionAdapter(formula.Replace("$" + FdlExpressionAdapter.FdlExpressionParameterName, "[" + FdlExpressionAdapter.FdlExpressionParameterName + "]")));
        }
    }
}
