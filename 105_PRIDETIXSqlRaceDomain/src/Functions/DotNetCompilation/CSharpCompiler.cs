/*
 * Compiles C# function source into an assembly and caches it on disk, under a file name derived
 * from a fingerprint of the source. CompileToFunction first derives the cache path and marks it as
 * used with the cache cleaner, so the next cleanup keeps it. Then, holding a named mutex for that
 * path, it either loads the cached assembly or compiles the source again. Any exception is logged
 * and turned into the shared empty result. A list of metadata references is built lazily, once per
 * process, from the assemblies loaded at that time.
 */
using System;
using System.IO;
using System.Linq;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;

namespace PRIDETIX.SqlRace.Domain.Functions.DotNetCompilation
{
    internal sealed partial class CSharpCompiler : IDotNetFunctionCompiler
    {
        private readonly IDirectoryAdapter directoryAdapter;
        private readonly IDotNetAssemblyCacheFolderCleaner dotNetAssemblyCacheFolderCleaner;
        private readonly IFileAdapter fileAdapter;
        private readonly IFingerprintGenerator fingerprintGenerator;
        private readonly IPathAdapter pathAdapter;
        private readonly ISqlRaceEnvironmentInfoProvider sqlRaceEnvironmentInfoProvider;

        public CSharpCompiler(
            ISqlRaceEnvironmentInfoProvider sqlRaceEnvironmentInfoProvider,
            IDotNetAssemblyCacheFolderCleaner dotNetAssemblyCacheFolderCleaner,
            IDirectoryAdapter directoryAdapter,
            IFileAdapter fileAdapter,
            IFingerprintGenerator fingerprintGenerator,
            IPathAdapter pathAdapter)
        {
            this.sqlRaceEnvironmentInfoProvider = sqlRaceEnvironmentInfoProvider;
            this.dotNetAssemblyCacheFolderCleaner = dotNetAssemblyCacheFolderCleaner;
            this.directoryAdapter = directoryAdapter;
            this.fileAdapter = fileAdapter;
            this.fingerprintGenerator = fingerprintGenerator;
            this.pathAdapter = pathAdapter;
        }

        //Singleton
        private static readonly Lazy<PortableExecutableReference[]> References =
            new Lazy<PortableExecutableReference[]>(() => AppDomain.CurrentDomain
                .GetAssemblies()
                .Select(assembly =>
                {
                    // Assemblies whose location cannot be read as a file, such as dynamic ones,
                    // throw here. They are traced and then dropped by the null filter below.
                    // Assemblies loaded after the first access are not included.
                    try
                    {
                        return MetadataReference.CreateFromFile(assembly.Location);
                    }
                    catch (Exception ex)
                    {
                        Log.Trace(ex, $"Error loading {assembly.GetName().Name}");
                        return null;
                    }
                })
                .Where(per => per != null)
                .ToArray());

        public DotNetFunctionCompilationResult CompileToFunction(string functionCode)
        {
            //Calculate a unique/deterministic filename 
            var assemblyCachePath = GenerateAssemblyFilePathFromCode(functionCode);
            // Marking happens before the cache check, so the file survives the next cleanup even
            // when it is only loaded and not recompiled.
            dotNetAssemblyCacheFolderCleaner.MarkAsUsed(assemblyCachePath);

            // A named mutex is seen across the whole machine. Threads and processes working on the
            // same source therefore wait for each other while they check or build that cache
            // entry. The name is the cache path with its directory separators removed.
            using (var compilationMutex =
                new System.Threading.Mutex(false, assemblyCachePath.Replace(Path.DirectorySeparatorChar.ToString(), "")))
            {
                bool haveLock = false;
                try
                {
                    // haveLock guards the release in finally, so a wait that throws never releases
                    // a mutex this thread does not own.
                    haveLock = compilationMutex.WaitOne();

                    if (TryLoadFromCache(assemblyCachePath, out DotNetFunctionCompilationResult result))
                    {
                        return result;
                    }

                    return Compile(functionCode);
                }
                catch (Exception ex)
                {
                    // Any failure, whether in the cache load or in compilation, yields the shared
                    // empty result: no errors and no function.
                    Log.Warn(ex, "Error compiling a C# function");
                    return DotNetFunctionCompilationResult.Empty;
                }
                finally
                {
                    if (haveLock)
                        compilationMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Creates the cache folder when it does not exist yet.
        /// </summary>
        private void EnsureDotNetAssemblyCachePathExists()
        {
            if (!directoryAdapter.Exists(sqlRaceEnvironmentInfoProvider.DotNetAssemblyCacheFolder))
            {
                directoryAdapter.CreateDirectory(sqlRaceEnvironmentInfoProvider.DotNetAssemblyCacheFolder);
            }
        }

        /// <summary>
        /// The path is the cache folder joined with the source's fingerprint plus .dll. The same
        /// source therefore maps to the same file, which is what lets a later call find the
        /// compiled assembly.
        /// </summary>
        private string GenerateAssemblyFilePathFromCode(string sourceCode)
        {
            string cachePath = sqlRaceEnvironmentInfoProvider.DotNetAssemblyCacheFolder;
            string assemblyFileName = fingerprintGenerator.GenerateFingerprintForString(sourceCode) + ".dll";

            return pathAdapter.Combine(cachePath, assemblyFileName);
        }

        /// <summary>
        /// Creates an instance of the first exported type assignable to IFunction, which needs a
        /// public parameterless constructor. Returns null when the assembly exports no such type.
        /// </summary>
        private static IFunction GetFunctionInstance(System.Reflection.Assembly compiledAssembly)
        {
            Type functionType = typeof(IFunction);
            Type type = compiledAssembly.GetExportedTypes().FirstOrDefault(functionType.IsAssignableFrom);
            if (type != null)
            {
                return (IFunction) Activator.CreateInstance(type);
            }

            return null;
        }

        /// <summary>
        /// Maps a Roslyn diagnostic to the build error shape. Line is the zero-based start line.
        /// Column takes the span's start offset, counted from the beginning of the source text.
        /// </summary>
        private static DotNetCompilationError ToDotNetCompilationError(Diagnostic diagnostic)
        {
            var filename = diagnostic.Location.SourceTree.FilePath;
            var lineSpan = diagnostic.Location.SourceTree
                .GetLineSpan(diagnostic.Location.SourceSpan);
            var line = lineSpan.StartLinePosition.Line;
            var column = diagnostic.Location.SourceSpan.Start;
            var errorNumber = diagnostic.Id;
            var errorText = diagnostic.GetMessage();

            return new DotNetCompilationError(filename, line, column, errorNumber, errorText);
        }

        /// <summary>
        /// A zero-length file counts as a miss, so the source is compiled again. A file that loads
        /// but exports no IFunction type still counts as a hit, with a null function. Errors while
        /// loading are logged and treated as a miss.
        /// </summary>
        private bool TryLoadFromCache(string cachedAssemblyFilePath, out DotNetFunctionCompilationResult result)
        {
            result = DotNetFunctionCompilationResult.Empty;
            try
            {
                if (fileAdapter.Exists(cachedAssemblyFilePath))
                {
                    if (fileAdapter.GetFileLength(cachedAssemblyFilePath) == 0)
                        return false;

                    var assembly = System.Reflection.Assembly.LoadFile(cachedAssemblyFilePath);

                    var function = GetFunctionInstance(assembly);
                    result = new DotNetFunctionCompilationResult(function);
                    return true;
                }
            }
            catch (Exception e)
            {
                var fileName = pathAdapter.GetFileName(cachedAssemblyFilePath);
                var message = $"Error loading cached assembly '{fileName}'";
                Log.Warn(e, message);
            }

            return false;
        }
    }
}
