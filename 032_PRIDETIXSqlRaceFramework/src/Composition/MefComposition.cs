/*
 * Adds part catalogs to an aggregate catalog supplied by the caller: explicit assemblies, the
 * filtered bin-folder catalog, and directory catalogs for extension folders. It composes nothing
 * itself; parts become available only once a container is built over that catalog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using PRIDETIX.SqlRace.Common;

namespace PRIDETIX.SqlRace.Framework.Composition
{
    internal class MefComposition
    {
        private readonly AggregateCatalog catalog;

        public MefComposition(AggregateCatalog catalog)
        {
            this.catalog = catalog;
        }

        public void Compose(List<Assembly> assemblies)
        {
            assemblies.ForEach(x => catalog.Catalogs.Add(new AssemblyCatalog(x)));
        }

        /// <summary>
        /// Compose SQLRace and the executing assemblies
        /// </summary>
        public void Compose(string binPath, string executableName)
        {
            SqlRacePartCatalog directoryCatalog = new SqlRacePartCatalog(binPath, executableName);

            catalog.Catalogs.Add(directoryCatalog);
        }

        /// <summary>
        /// Compose SQLRace extensions
        /// </summary>
        public void ComposeExtensions(string extensionsPath, List<string> assemblyPatterns)
        {
            try
            {
                // One directory catalog is added per file pattern. A type load failure stops the
                // remaining patterns for this folder, while catalogs already added stay, and each
                // loader error is logged.
                assemblyPatterns.ForEach(x => catalog.Catalogs.Add(new DirectoryCatalog(extensionsPath, x)));
            }
            catch (ReflectionTypeLoadException ex)
            {
                foreach (Exception loaderException in ex.LoaderExceptions)
                {
                    Log.Error(loaderException, "Loading one or more of the extensions failed: {0}", loaderException.Message);
                }
            }
        }
    }
}
