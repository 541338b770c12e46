/*
 * Relational step that VirtualParameterContext runs before the bitwise and math steps. Process
 * returns its input unchanged, so relational operators reach the compiled code as written.
 */
namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    internal sealed class RelationalTokenTransformer
        : ITokenTransformer
    {
        private const string BracketsPattern = @"\(([^)]*)\)";
        private const string NumberPattern = @"[-0-9]+(?:\.[0-9]*)?";
        private const string RelationalOperatorsPattern = @"([<>]=?|[!=]=|&|\|)";
        private const string RelationalTokenWrapperFormatString = "Convert.ToByte{0}";
        private readonly IFindTokens tokenFinder;

        public RelationalTokenTransformer(IFindTokens tokenFinder)
        {
            this.tokenFinder = tokenFinder;
        }

        public string Process(string tokenString)
        {
            return tokenString;
        }
    }
}
