/*
 * Gathers MEF export factories for T from assemblies in given directories and hands out newly
 * created exports, either all of them or the first whose metadata matches. Each AddPathAndCompose
 * call adds that directory's assemblies and a TypeCatalog for T to one shared AggregateCatalog. It
 * then composes this object through a new CompositionContainer, which refills the imports array
 * from everything the catalog holds. Until a path has been composed, imports is empty, so
 * LoadedTypes and GetAttributeValues yield nothing and the lookups return null.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

internal sealed class MefCompositionFactory<T> : IMefCompositionFactory<T>
    where T : class
{
    private readonly AggregateCatalog catalog;
    private bool disposed = false;

    [ImportMany(AllowRecomposition = true)]
    private ExportFactory<T, Dictionary<string, object>>[] imports;

    public MefCompositionFactory()
    {
        catalog = new AggregateCatalog();
        imports = Array.Empty<ExportFactory<T, Dictionary<string, object>>>();
    }

    public IEnumerable<T> LoadedTypes
    {
        // Lazy: each enumeration calls CreateExport again, so iterating twice produces new
        // instances, and their export lifetimes are not kept or disposed here.
        get { return imports.Select(part => part.CreateExport().Value); }
    }

    public void Dispose()
    {
        Dispose(true);
    }

    public void AddPathAndCompose(string path)
    {
        AddPathAndCompose(path, false);
    }

    public void AddPathAndComposeRecursively(string path)
    {
        AddPathAndCompose(path, true);
    }

    /// <summary>
    /// Values come in import order, then attribute-name order. A part without a given name adds
    /// nothing for it, and duplicates are kept.
    /// </summary>
    public IEnumerable<string> GetAttributeValues(params string[] attributeNames)
    {
        var stringValues = new List<string>();
        foreach (var part in imports)
        {
            foreach (var attributeName in attributeNames)
            {
                if (part.Metadata.TryGetValue(attributeName, out object value))
                {
                    stringValues.Add(value.ToString());
                }
            }
        }

        return stringValues;
    }

    public T GetLoadedTypeWithAttribute(string attributeName, string attributeValue)
    {
        // The comparison ignores case under the current culture. A null metadata value gives a
        // null string, which matches only a null attributeValue.
        return GetLoadedTypeWhereAttributeMatches(attributeName, attribute => string.Equals(attributeValue, attribute?.ToString(), StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Returns a new export from the first part whose metadata passes the predicate, or null when
    /// none does.
    /// </summary>
    public T GetLoadedTypeWhereAttributeMatches(string attributeName, Predicate<object> predicate)
    {
        foreach (var part in imports)
        {
            if (!part.Metadata.TryGetValue(attributeName, out object attribute)) 
            {
                continue;
            }

            if (predicate(attribute))
            {
                return part.CreateExport().Value;
            }
        }

        return default;
    }

    private void AddPathAndCompose(string path, bool recursiveSearch)
    {
        try
        {
            Log.Debug("AddPathAndCompose: {0} ({1})", path, recursiveSearch ? "recurse" : "no recurse");

            if (!Directory.Exists(path))
            {
                Log.Info("MefCompositionFactory<{0}>: Cannot find path {1}, unable to compose catalog.", typeof(T), path);
                return;
            }

            if (recursiveSearch)
            {
                catalog.AddAssemblyCatalogsForAssembliesThatCanBeLoadedFrom(path, "*.dll", true);
            }
            else
            {
                catalog.AddAssemblyCatalogsForAssembliesThatCanBeLoadedFrom(path, "*.dll", false);
            }

            catalog.Catalogs.Add(new TypeCatalog(typeof(T)));

            // The container is not kept. Composing replaces imports with every matching export in
            // the aggregate catalog, including those added by earlier calls.
            var container = new CompositionContainer(catalog);

            container.ComposeParts(this);
        }
        catch (Exception e)
        {
            // The error is logged, then rethrown with its original stack.
            Log.Error(e, e.Message);
            throw;
        }
    }

    /// <summary>
    /// Only the catalog is disposed. The flag is set first, so a repeat call returns at once.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        disposed = true;

        if (disposing)
        {
            catalog.Dispose();
        }
    }
}
