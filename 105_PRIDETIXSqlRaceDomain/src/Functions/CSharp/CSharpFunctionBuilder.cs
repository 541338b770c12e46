/*
 * Builds runnable functions from C# source held in a function definition. Build checks that the
 * definition carries the C# implementation id. It then compiles the code through the compiler
 * extension, which copies any compilation errors into the build results. The function is wrapped
 * with the definition's input identifiers and processor count.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation;

namespace PRIDETIX.SqlRace.Domain.Functions.CSharp
{
    internal sealed class CSharpFunctionBuilder : ICSharpFunctionBuilder

    {
        private readonly IDotNetFunctionCompiler compiler;

        public CSharpFunctionBuilder(IDotNetFunctionCompiler compiler)
        {
            this.compiler = compiler;
        }

        /// <summary>
        /// Reports false, where the .NET builder reports true.
        /// </summary>
        public bool SuppressSaving => false;

        public IFunctionBuilderOutput Build(IFunctionDefinition functionDef, FunctionBuildResults buildResults, bool dryRun)
        {
            // The id check runs before the cast below, so a definition of another kind fails with
            // this message and not with a cast error.
            if (functionDef.ImplementationDefinition.ImplementationId != CSharpFunctionConstants.UniqueId)
            {
                throw new InvalidOperationException("Implementation ID of implementation definition does not match C#");
            }

            var implementationDefinition = (ICSharpFunctionImplementationDefinition)functionDef.ImplementationDefinition;

            // The function passed on is null when compilation reported errors. The dryRun flag
            // does not change anything here.
            return new FunctionBuilderOutput(
                compiler.CompileToFunction(implementationDefinition.FunctionCode, buildResults), 
                functionDef.InputParameterIdentifiers.ToList(), 
                ImmutableList.Create<string>(), 
                functionDef.ProcessorInstanceDefinitions.Count);
        }

        public IFunctionImplementationDefinition CreateFunctionImplementationDefinition()
        {
            return new CSharpFunctionImplementationDefinition();
        }

        public bool Initialize()
        {
            return true;
        }
    }
}
