using SELNEVO.Indexing.Components.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace SELNEVO.Indexing.Components
{
    /// <summary>
    /// Builds an identifier-to-paths lookup by running every strategy over every file under each
    /// root.
    /// </summary>
    public class IndexBuilder : IIndexBuilder
    {
        private readonly string[] rootPaths;
        private readonly IIndexStrategy[] strategies;

        public IndexBuilder(string[] rootPaths, params IIndexStrategy[] strategies)
        {
            this.rootPaths = rootPaths;
            this.strategies = strategies;
        }

        /// <summary>
        /// Roots that are missing or denied are skipped, so a bad root yields no entries rather
        /// than failing the whole build.
        /// </summary>
        public Dictionary<string, List<string>> Build()
        {
            Dictionary<string, List<string>> index = new Dictionary<string, List<string>>();

            foreach (string rootPath in rootPaths)
            {
                try
                {
                    DoBuild(index, rootPath);
                }
                catch (DirectoryNotFoundException)
                {
                    // A failure partway through a root keeps the entries already added from that
                    // root.
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    continue;
                }
            }

            return index;
        }

        private void DoBuild(Dictionary<string, List<string>> index, string rootPath)
        {
            IEnumerable<string> paths = Directory.EnumerateFiles(rootPath, "*", SearchOption.AllDirectories);
            foreach (string path in paths)
            {
                // One file can land under several identifiers, one per strategy that returns a
                // non-null id.
                foreach (IIndexStrategy strategy in strategies)
                {
                    string id = strategy.GetIndexId(path);
                    if (id != null)
                    {
                        Add(index, id, path);
                    }
                }
            }
        }

        /// <summary>
        /// Paths for an identifier keep discovery order, and a file matched twice under one id is
        /// listed twice.
        /// </summary>
        private void Add(Dictionary<string, List<string>> index, string id, string filePath)
        {
            List<string> paths;
            if (!index.TryGetValue(id, out paths))
            {
                paths = new List<string>();
                index.Add(id, paths);
            }
            paths.Add(filePath);
        }
    }
}
