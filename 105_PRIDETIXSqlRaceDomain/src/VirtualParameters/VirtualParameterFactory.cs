/*
 * Builds a VirtualParameterInfo from user code. A VirtualParameterContext converts the code, the
 * shared compiler turns its FunctionText into a runnable template, and SourcePdaFactory resolves
 * the source identifiers into parameter data accesses. The transformers and the compiler are
 * static instances used by every call, and the bitwise, math and relational transformers share one
 * TokenFinder.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    internal class VirtualParameterFactory
    {
        private static readonly IFindTokens TokenFinder = new TokenFinder();

        private static readonly ITokenTransformer SfdlTransformer = new SfdlTokenTransformer();

        private static readonly ITokenTransformer BitwiseTransformer = new BitwiseTokenTransformer(TokenFinder);

        private static readonly ITokenTransformer MathFunctionsTransformer = new MathFunctionsTokenTransformer(TokenFinder);

        private static readonly ITokenTransformer RelationalTransformer = new RelationalTokenTransformer(TokenFinder);

        private static readonly CSharpVirtualParameterCompiler VirtualParameterCompiler = new CSharpVirtualParameterCompiler();

        /// <summary>
        /// Initialiser assignments run in order, so a compile error throws out of this method
        /// before source lookup starts, while source lookup failures are only logged. session must
        /// not be null.
        /// </summary>
        public static VirtualParameterInfo CreateFunction(Session session, string pdaIdentifier, string cSharpCode)
        {
            // create context
            var context = new VirtualParameterContext(cSharpCode, SfdlTransformer, BitwiseTransformer, MathFunctionsTransformer, RelationalTransformer);

            // create
            return new VirtualParameterInfo
            {
                PdaIdentifier = pdaIdentifier,
                SessionKey = session.Key,
                FunctionText = context.FunctionText,
                CompiledFunction = VirtualParameterCompiler.GetExecutingFunction(context.FunctionText),
                SourcePdas = CreateSourcePdaList(session, pdaIdentifier, context.SourceIdentifiers)
            };
        }

        /// <summary>
        /// On failure the exception is logged and an empty list is returned, so the function is
        /// still created, just without source accesses.
        /// </summary>
        private static List<ParameterDataAccessBase> CreateSourcePdaList(Session session, string pdaIdentifier, List<string> sourceIdentifiers)
        {
            var list = new List<ParameterDataAccessBase>();
            try
            {
                list = SourcePdaFactory.CreateSourcePdaList(pdaIdentifier, sourceIdentifiers, session);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return list;
        }
    }
}
