using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// <see cref="ILegacyConfigurationService"/> kept in an XML file in the user's application data: the
    /// values that older versions kept under registry sub-keys, as text by sub-key and key. Each write is saved.
    /// </summary>
    public sealed class LegacyConfigurationService : ILegacyConfigurationService
    {
        private readonly object gate = new object();
        private readonly string file;
        /// <summary>
        /// Sub-keys and keys ignore case, as registry names do, so "A" and "a" are one entry.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> subKeys = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public LegacyConfigurationService()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenteRix", "LegacySettings.xml"))
        {
        }

        /// <summary>
        /// A missing file gives an empty store, and malformed XML throws from XElement.Load. When a
        /// sub-key and key repeat in the file, the later entry overwrites the earlier one.
        /// </summary>
        public LegacyConfigurationService(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                foreach (var value in XElement.Load(file).Elements("Value"))
                {
                    Set((string)value.Attribute("SubKey"), (string)value.Attribute("Key"), (string)value.Attribute("Value"));
                }
            }
        }

        public IDictionary<string, IEnumerable<ILegacySetting>> GetAllSettings()
        {
            lock (gate)
            {
                // ToList builds each list inside the lock. A lazy Select would read the live
                // dictionaries after the lock is released, while writes may be changing them.
                return subKeys.ToDictionary(
                    s => s.Key,
                    s => (IEnumerable<ILegacySetting>)s.Value.Select(v => new LegacySetting(s.Key, v.Key, v.Value)).ToList());
            }
        }

        public void WriteValue(string subKey, string registryKey, string registryValue)
        {
            XElement document;
            lock (gate)
            {
                Set(subKey, registryKey, registryValue);
                // The document is built under the lock so it is consistent. The disk write happens
                // outside the lock so readers are not blocked on I/O. A null value is saved as
                // empty text.
                document = new XElement("LegacySettings",
                    subKeys.SelectMany(s => s.Value.Select(v => new XElement("Value",
                        new XAttribute("SubKey", s.Key), new XAttribute("Key", v.Key), new XAttribute("Value", v.Value ?? string.Empty)))));
            }

            // This is needed before the first save in a new folder. It does nothing if the folder
            // exists.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            document.Save(file);
        }

        public void GetValue(string subKey, string registryKey, out string value)
        {
            lock (gate)
            {
                // A missing sub-key or key reads as empty, the same as a stored empty value.
                value = subKeys.TryGetValue(subKey, out var keys) && keys.TryGetValue(registryKey, out var stored) ? stored : string.Empty;
            }
        }

        /// <summary>
        /// Callers must hold gate or be in the constructor.
        /// </summary>
        private void Set(string subKey, string registryKey, string registryValue)
        {
            if (!subKeys.TryGetValue(subKey, out var keys))
            {
                keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                subKeys[subKey] = keys;
            }

            keys[registryKey] = registryValue;
        }
    }
}
