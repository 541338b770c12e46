/*
 * Compiles C# source text into an in-memory assembly with the v3.5 compiler. It references System,
 * the assembly holding Enumerable and the one holding SessionManager, so the source can use LINQ
 * and this domain's types. Compile errors come back in the returned CompilerResults rather than
 * being thrown.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CSharp;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal class FunctionCompiler
    {
        public CompilerResults Build(string sourceCode)
        {
            var oProvOpts = new Dictionary<string, string> {{"CompilerVersion", "v3.5"}};
            var prov = new CSharpCodeProvider(oProvOpts);
            var opts = new CompilerParameters();
            opts.ReferencedAssemblies.Add(@"System.dll");
            opts.ReferencedAssemblies.Add(typeof (Enumerable).Assembly.Location);
            opts.ReferencedAssemblies.Add(typeof(SessionManager).Assembly.Location);

            opts.GenerateExecutable = false;
            opts.OutputAssembly = "function";
            opts.GenerateInMemory = true;

            return prov.CompileAssemblyFromSource(opts, sourceCode);
        }
    }
}
