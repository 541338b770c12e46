using System;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation
{
    internal sealed partial class CSharpCompiler
    {
        /// <summary>
        /// Compiles the code with Roslyn into the assembly cache file named from the code's
        /// fingerprint and loads it from there; compile errors come back in the result.
        /// </summary>
        private DotNetFunctionCompilationResult Compile(string functionCode)
        {
            var assemblyCachePath = GenerateAssemblyFilePathFromCode(functionCode);
            var compilation = CSharpCompilation.Create(
                Path.GetFileNameWithoutExtension(assemblyCachePath),
                new[] { CSharpSyntaxTree.ParseText(functionCode) },
                References.Value,
                new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

            using var stream = new MemoryStream();
            var emitResult = compilation.Emit(stream);
            if (!emitResult.Success)
            {
                return new DotNetFunctionCompilationResult(emitResult.Diagnostics
                    .Where(x => x.Severity == DiagnosticSeverity.Error)
                    .Select(ToDotNetCompilationError)
                    .ToList());
            }

            EnsureDotNetAssemblyCachePathExists();
            File.WriteAllBytes(assemblyCachePath, stream.ToArray());

            return new DotNetFunctionCompilationResult(GetFunctionInstance(System.Reflection.Assembly.LoadFile(assemblyCachePath)));
        }
    }
}
