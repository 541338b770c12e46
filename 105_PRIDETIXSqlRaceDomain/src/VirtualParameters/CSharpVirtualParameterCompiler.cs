/*
 * Compiles generated C# source in memory with Roslyn and returns an instance of the
 * IVirtualTemplate type it defines. Build emits the assembly against references taken from the
 * loaded assemblies and packs any error diagnostics into a CodeDom CompilerResults.
 * GetExecutingFunction turns those errors into a VirtualParameterException, or else hands the
 * loaded assembly to VirtualParameterRunner.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    using System.Collections.Immutable;

    internal sealed class CSharpVirtualParameterCompiler
        : IVirtualParameterCompiler
    {
        /// <summary>
        /// Built once, on the first compile, from the assemblies loaded in the current AppDomain at
        /// that moment; assemblies loaded later are not referenced. Any assembly whose file cannot
        /// be read is logged and left out.
        /// </summary>
        private static readonly Lazy<PortableExecutableReference[]> References = new Lazy<PortableExecutableReference[]>(() => AppDomain.CurrentDomain.GetAssemblies().Select(assembly =>
        {
            try
            {
                return MetadataReference.CreateFromFile(assembly.Location);
            }
            catch (Exception ex)
            {
                Log.Trace(ex, $"Error loading {assembly.GetName().Name}");
                return null;
            }
        }).Where(per => per != null).ToArray());

        public IVirtualTemplate GetExecutingFunction(string functionText)
        {
            var result = Build(functionText);
            if (result.Errors.Count > 0)
            {
                throw new VirtualParameterException(CreateErrorText(result.Errors));
            }
            // May return null when no exported type implements IVirtualTemplate.
            return VirtualParameterRunner.GetFunctionInstance(result.CompiledAssembly);
        }

        private static CompilerResults Build(string sourceCode)
        {
            using var stream = new MemoryStream();
            // A fresh GUID name per compile keeps each emitted assembly's identity distinct.
            var assemblyName = Guid.NewGuid().ToString();
            var syntaxTrees = new[] { CSharpSyntaxTree.ParseText(sourceCode) };
            var references = References.Value;
            const OutputKind outputKind = OutputKind.DynamicallyLinkedLibrary;
            const bool allowUnsafe = false;

            // Among other settings, the positional options select debug optimization, AnyCpu,
            // default diagnostic reporting at warning level 4, public metadata import and a
            // disabled nullable context.
            var compilationGenerator = CSharpCompilation.Create(assemblyName, syntaxTrees, references, new CSharpCompilationOptions(outputKind, allowUnsafe, null, null, null, null, OptimizationLevel.Debug, false, false, null, null, new ImmutableArray<byte>(), null, Platform.AnyCpu, ReportDiagnostic.Default, 4, null, true, false, null, null, null, null, null, false, Microsoft.CodeAnalysis.MetadataImportOptions.Public, NullableContextOptions.Disable));

            var emitResult = compilationGenerator.Emit(stream);
            if (!emitResult.Success)
            {
                var failedResults = new CompilerResults(new TempFileCollection());
                // Only error diagnostics are copied and warnings are dropped; each error carries
                // its id and message but no file or position.
                foreach (var diagnostic in emitResult.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error))
                {
                    failedResults.Errors.Add(new CompilerError(string.Empty, 0, 0, diagnostic.Id, diagnostic.GetMessage()));
                }
                return failedResults;
            }
            stream.Position = 0;
            // The image is loaded straight from the memory stream's buffer, so no assembly file is
            // written.
            return new CompilerResults(new TempFileCollection()) { CompiledAssembly = Assembly.Load(stream.GetBuffer()) };
        }

        private static string CreateErrorText(CompilerErrorCollection errors)
        {
            var errorStringBuilder = new StringBuilder("User function failed compilation:");
            errorStringBuilder.AppendLine();
            foreach (CompilerError error in errors)
            {
                errorStringBuilder.AppendLine(error.ToString());
            }
            return errorStringBuilder.ToString();
        }
    }
}
