using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.FileDrivers
{
    /// <summary>
    /// The file drivers known to the engine, by file extension: a driver is made for a file of a
    /// mapped extension and wrapped in a session loader.
    /// </summary>
    internal class FileDriverModule
    {
        private readonly Dictionary<string, Func<string, IDataFileDriver>> driverFactories;

        /// <param name="driverFactories">For each extension (with its dot, e.g. ".csv"), what makes
        /// the driver of a file of that extension.</param>
        public FileDriverModule(IEnumerable<KeyValuePair<string, Func<string, IDataFileDriver>>> driverFactories)
        {
            this.driverFactories = new Dictionary<string, Func<string, IDataFileDriver>>(StringComparer.OrdinalIgnoreCase);
            foreach (var factory in driverFactories)
            {
                this.driverFactories[factory.Key] = factory.Value;
            }
        }

        public IEnumerable<string> GetMappedExtensions()
        {
            return driverFactories.Keys.ToList();
        }

        /// <summary>
        /// A driver for the file, or null when no driver is mapped to its extension.
        /// </summary>
        public IDataFileDriver GetDriver(string filePath)
        {
            var extension = Path.GetExtension(filePath);
            return !string.IsNullOrEmpty(extension) && driverFactories.TryGetValue(extension, out var factory) ? factory(filePath) : null;
        }
    }
}
