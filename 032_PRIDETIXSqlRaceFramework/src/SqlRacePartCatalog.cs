/*
 * Part catalog that loads, from the top level of a bin folder, only the SQL Race assemblies listed
 * for the running executable, keeping each one that yields at least one part. All of this is
 * decided in the constructor; Parts just reports the inner aggregate's parts.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace PRIDETIX.SqlRace.Framework
{
    internal class SqlRacePartCatalog : ComposablePartCatalog
    {
        private readonly AggregateCatalog catalog;

        public SqlRacePartCatalog(string binDirectory, string executableName)
        {
            List<string> assembliesToCompose = GetAssembliesToCompose(executableName);

            // GetFiles returns full paths, so each file name is extracted and compared exactly and
            // case-sensitively with the list; e.g. for entry assembly PRIDETIX.SqlRace.Server.UI,
            // PRIDETIX.SqlRace.Server.dll is kept and PRIDETIX.SqlRace.Common.dll is dropped.
            List<string> validFilesToCompose = Directory.GetFiles(binDirectory, "PRIDETIX.SqlRace*.*", SearchOption.TopDirectoryOnly)
                .Select(assembly => new { assembly, matchingAssembly = assembliesToCompose.FirstOrDefault(x => Path.GetFileName(assembly) == x) })
                .Where(x => x.matchingAssembly != null)
                .Select(x => x.assembly)
                .ToList();

            catalog = new AggregateCatalog();
            foreach (string filename in validFilesToCompose)
            {
                try
                {
                    // Listing the parts inside the try forces type loading there, so an assembly
                    // whose types fail to load is skipped without any trace.
                    AssemblyCatalog assemblyCatalog = new AssemblyCatalog(filename);
                    // we only want catalogs that actually contain at least one part
                    if (assemblyCatalog.Parts.ToList().Count > 0)
                    {
                        catalog.Catalogs.Add(assemblyCatalog);
                    }
                }
                catch (System.Reflection.ReflectionTypeLoadException)
                {
                    // No Logging or Configuration has been loaded here so don't try and log anything.
                }
            }

        }


        public override IQueryable<ComposablePartDefinition> Parts
        {
            get
            {
                return catalog.Parts;
            }
        }

        private List<string> GetAssembliesToCompose(string executableName)
        {
            // Matching uses the upper-cased name, so the executable name's casing does not matter;
            // any other name, including an empty one, selects no assemblies and leaves the catalog
            // empty.
            switch (executableName.ToUpper())
            {
                case "PRIDETIX.SQLRACE.SERVER.UI":
                    return new List<string>
                           {
                               "PRIDETIX.SqlRace.Server.dll",
                               "PRIDETIX.SqlRace.Server.UI.dll",
                               "PRIDETIX.SqlRace.Matlab.Model.dll"
                           };
                case "PRIDETIX.SQLRACE.TOOLS.MANAGEMENTSTUDIO":
                case "SQLRACE MANAGEMENT STUDIO":
                    return new List<string>
                           {
                               "SQLRace Management Studio.exe"
                           };
                default:
                    return new List<string>();
            }
        }
    }
}
