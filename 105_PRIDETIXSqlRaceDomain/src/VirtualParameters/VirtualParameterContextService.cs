using System.Collections.Immutable;
using MELRONIX.DataPlatforms.Functions.Services.Virtuals;
using PRIDETIX.SqlRace.Domain.VirtualParameters.FDLLanguageConverter;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Turns a virtual parameter's formula into the C# source of its function and the list of
    /// channels it reads. Every text language uses "$name" channel references inside a C#
    /// expression; FDL# formulas are first converted to C# by their grammar, and SFDL references
    /// without an application group take the session's group.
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

            if (language == FunctionLanguage.FdlSharp)
            {
                code = new FdlCSharpConverter().Convert(code).code;
            }

            return new VirtualParameterContext(code, sfdlTransformer, BitwiseTransformer, MathFunctionsTransformer, RelationalTransformer);
        }
    }
}
