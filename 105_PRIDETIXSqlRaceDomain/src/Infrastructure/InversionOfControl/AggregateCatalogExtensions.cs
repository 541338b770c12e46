using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

internal static class AggregateCatalogExtensions
{
    /// <summary>
    /// Adds an assembly catalog for each file under the path that matches the pattern (and, when
    /// recursive, in its sub-folders). A file that is not a loadable .NET assembly, or whose types
    /// cannot be loaded, is logged and left out.
    /// </summary>
    public static void AddAssemblyCatalogsForAssembliesThatCanBeLoadedFrom(this AggregateCatalog catalog, string path, string searchPattern, bool recursive)
    {
        var searchOption = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
        foreach (var file in Directory.EnumerateFiles(path, searchPattern, searchOption))
        {
            try
            {
                var assemblyCatalog = new AssemblyCatalog(file);
                // Reading the parts loads the types, so an assembly that cannot be used fails here.
                _ = assemblyCatalog.Parts.ToList();
                catalog.Catalogs.Add(assemblyCatalog);
            }
            catch (Exception ex) when (ex is BadImageFormatException || ex is FileLoadException || ex is ReflectionTypeLoadException || ex is FileNotFoundException)
            {
                Log.Debug(ex, "Cannot load assembly {0} into the catalog.", file);
            }
        }
    }
}
