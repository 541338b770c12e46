using System.Collections.Immutable;
using MELRONIX.DataPlatforms.Functions.Services.Virtuals;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Turns a virtual parameter's formula into the C# source of its function and the list of
    /// channels it reads. Every text language uses "$name" channel references inside a C#
    /// expression; SFDL references without an application group take the session's group.
    /// </summary>
    internal sealed class VirtualParameterContextService
    {
        private static readonly IFindTokens TokenFinder = new TokenFinder();

        private static readonly ITokenTransformer BitwiseTransformer = new BitwiseTokenTransformer(TokenFinder);

        private static readonly ITokenTransformer MathFunctionsTransformer = new MathFunctionsTokenTransformer(TokenFinder);

        private static readonly ITokenTransformer RelationalTransformer = new RelationalTokenTransformer(TokenFinder);

        public VirtualParameterContext Create(FunctionLanguage language, string code, IImmutableList<string> applicationGroupNames)
        {
            var sfdlTransformer = language == FunctionLanguage.Sfdl
                ? new SfdlTokenTransformer(applicationGroupNames)
                : new SfdlTokenTransformer();

            return new VirtualParameterContext(code, sfdlTransformer, BitwiseTransformer, MathFunctionsTransformer, RelationalTransformer);
        }
    }
}
