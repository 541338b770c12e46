using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// <see cref="IConfigurationService"/> kept in the user's roaming configuration file, which the automation API's settings
    /// read too (configuration / applicationConfiguration / categories / category / subCategories / subCategory / settings /
    /// setting, by name, with its value). Values are stored as invariant text with the short name of their type; defaults are
    /// held in memory only.
    /// </summary>
    public sealed class ConfigurationService : IConfigurationService
    {
        private readonly object gate = new object();
        private readonly string file;
        private bool dirty;
        private bool notifyingSaved;
        private readonly Dictionary<(string, string, string), Setting> values = new Dictionary<(string, string, string), Setting>();
        private readonly Dictionary<(string, string, string), Setting> defaults = new Dictionary<(string, string, string), Setting>();
        private readonly Dictionary<(string, string, string), Dictionary<string, Dictionary<string, string>>> instances =
            new Dictionary<(string, string, string), Dictionary<string, Dictionary<string, string>>>();

        public ConfigurationService()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorroTor Applied Technologies", "ATLAS 10",
                "Configuration", "roaming.user.config"))
        {
        }

        public ConfigurationService(string file)
        {
            this.file = file;
            Load();
        }

        public void RegisterDefaultValue<T>(string category, string subCategory, string name, T value)
        {
            lock (gate)
            {
                defaults[(category, subCategory, name)] = ToSetting(name, value);
            }
        }

        public void RegisterDefaultValue<T>(string category, string subCategory, string name, T value, bool persistDefaultValue)
        {
            RegisterDefaultValue(category, subCategory, name, value);
            if (persistDefaultValue)
            {
                SaveChanges();
            }
        }

        public bool TryGetStringValue(string category, string subCategory, string name, out string value)
        {
            var setting = Find(category, subCategory, name);
            value = setting?.Value;
            return setting != null;
        }

        public bool TryGetInt32Value(string category, string subCategory, string name, out int value)
        {
            value = 0;
            var setting = Find(category, subCategory, name);
            return setting != null && int.TryParse(setting.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        public bool TryGetBooleanValue(string category, string subCategory, string name, out bool value)
        {
            value = false;
            var setting = Find(category, subCategory, name);
            return setting != null && bool.TryParse(setting.Value, out value);
        }

        public bool TryGetDoubleValue(string category, string subCategory, string name, out double value)
        {
            value = 0;
            var setting = Find(category, subCategory, name);
            return setting != null && double.TryParse(setting.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public bool WriteValue<T>(string category, string subCategory, string name, T value, bool saveChanges = false)
        {
            bool changed;
            lock (gate)
            {
                var setting = ToSetting(name, value);
                changed = !values.TryGetValue((category, subCategory, name), out var written) || written.Value != setting.Value;
                values[(category, subCategory, name)] = setting;
                dirty = true;
            }

            if (saveChanges)
            {
                SaveChanges();
            }

            return changed;
        }

        public bool TryGetMultiInstanceSettings(string category, string subCategory, string multiInstanceName, out IList<string> instanceNames)
        {
            var found = TryGetInstanceNames(category, subCategory, multiInstanceName, out var names);
            instanceNames = names.ToList();
            return found;
        }

        public bool TryGetInstanceNames(string category, string subCategory, string multiInstanceName, out IEnumerable<string> instanceNames)
        {
            lock (gate)
            {
                if (instances.TryGetValue((category, subCategory, multiInstanceName), out var named))
                {
                    instanceNames = named.Keys.ToList();
                    return true;
                }
            }

            instanceNames = Enumerable.Empty<string>();
            return false;
        }

        public bool TryGetInstanceSettings(string category, string subCategory, string multiInstanceName, string instanceName,
            out IDictionary<string, string> settings)
        {
            lock (gate)
            {
                if (instances.TryGetValue((category, subCategory, multiInstanceName), out var named) &&
                    named.TryGetValue(instanceName, out var details) && details.Count > 0)
                {
                    settings = new Dictionary<string, string>(details);
                    return true;
                }
            }

            settings = new Dictionary<string, string>();
            return false;
        }

        public void WriteInstanceValue(string category, string subCategory, string multiInstanceName, string instanceName, string key,
            string value, bool saveChanges = false)
        {
            lock (gate)
            {
                if (!instances.TryGetValue((category, subCategory, multiInstanceName), out var named))
                {
                    named = new Dictionary<string, Dictionary<string, string>>();
                    instances[(category, subCategory, multiInstanceName)] = named;
                }

                if (!named.TryGetValue(instanceName, out var details))
                {
                    details = new Dictionary<string, string>();
                    named[instanceName] = details;
                }

                details[key] = value;
                dirty = true;
            }

            if (saveChanges)
            {
                SaveChanges();
            }
        }

        public void RemoveInstance(string category, string subCategory, string multiInstanceName, string instanceName)
        {
            lock (gate)
            {
                if (instances.TryGetValue((category, subCategory, multiInstanceName), out var named))
                {
                    named.Remove(instanceName);
                    dirty = true;
                }
            }
        }

        /// <summary>
        /// The configuration in force: written values over the defaults, and the multi-instance settings.
        /// </summary>
        public IEnumerable<ICategory> EnumerateCategories()
        {
            lock (gate)
            {
                var effective = defaults.Where(d => !values.ContainsKey(d.Key)).Concat(values).ToList();
                var keys = effective.Select(e => (e.Key.Item1, e.Key.Item2))
                                    .Concat(instances.Keys.Select(k => (k.Item1, k.Item2)))
                                    .Distinct()
                                    .ToList();

                return keys.GroupBy(k => k.Item1)
                           .Select(c => new Category(c.Key, c.Select(s => new SubCategory(
                                   s.Item2,
                                   effective.Where(e => e.Key.Item1 == c.Key && e.Key.Item2 == s.Item2).Select(e => (ISetting)e.Value).ToList(),
                                   instances.Where(i => i.Key.Item1 == c.Key && i.Key.Item2 == s.Item2)
                                            .Select(i => (IMultiInstanceSetting)new MultiInstanceSetting(i.Key.Item3,
                                                i.Value.Select(n => (IInstanceSetting)new InstanceSetting(n.Key, n.Value.ToList())).ToList()))
                                            .ToList()))
                               .Cast<ISubCategory>()
                               .ToList()))
                           .Cast<ICategory>()
                           .ToList();
            }
        }

        public void MarkAsDirty()
        {
            lock (gate)
            {
                dirty = true;
            }
        }

        /// <summary>
        /// Writes the settings when they changed since they were read or last written (or when there is no file
        /// yet), then tells <see cref="ConfigurationSaved"/> (once: a save made while it is told is not told again).
        /// </summary>
        public void SaveChanges()
        {
            XElement document;
            lock (gate)
            {
                var unchanged = !dirty && File.Exists(file);
                dirty = false;
                var keys = values.Keys.Select(k => (k.Item1, k.Item2)).Concat(instances.Keys.Select(k => (k.Item1, k.Item2))).Distinct().ToList();
                XElement SubCategory((string, string) key) => new XElement("subCategory", new XAttribute("name", key.Item2),
                    new XElement("settings", values.Where(v => (v.Key.Item1, v.Key.Item2) == key).Select(v => new XElement("setting",
                        new XAttribute("name", v.Value.Name), new XAttribute("value", v.Value.Value ?? string.Empty), new XAttribute("type", v.Value.Type)))),
                    new XElement("multiInstanceSettings", instances.Where(i => (i.Key.Item1, i.Key.Item2) == key).Select(i => new XElement("multiInstanceSetting",
                        new XAttribute("name", i.Key.Item3), i.Value.Select(n => new XElement("instance", new XAttribute("name", n.Key),
                            n.Value.Select(d => new XElement("setting", new XAttribute("name", d.Key), new XAttribute("value", d.Value ?? string.Empty)))))))));
                document = unchanged ? null : new XElement("configuration", new XElement("applicationConfiguration", new XElement("categories",
                    keys.GroupBy(k => k.Item1).Select(category => new XElement("category", new XAttribute("name", category.Key),
                        new XElement("subCategories", category.Select(SubCategory)))))));
            }

            if (document != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                document.Save(file);
            }

            // A page that writes its settings when told of a save saves again: that save is not told again.
            if (notifyingSaved)
            {
                return;
            }

            notifyingSaved = true;
            try
            {
                ConfigurationSaved?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                notifyingSaved = false;
            }
        }

        public event EventHandler ConfigurationSaved;

        /// <summary>
        /// The settings are read once, when the service is made; nothing reads them again, so this is not raised.
        /// </summary>
        public event EventHandler ConfigurationRefreshed;

        private Setting Find(string category, string subCategory, string name)
        {
            lock (gate)
            {
                if (values.TryGetValue((category, subCategory, name), out var setting) ||
                    defaults.TryGetValue((category, subCategory, name), out setting))
                {
                    return setting;
                }

                return null;
            }
        }

        private static Setting ToSetting<T>(string name, T value)
        {
            switch (value)
            {
                case int i:
                    return new Setting(name, i.ToString(CultureInfo.InvariantCulture), "int");
                case bool b:
                    return new Setting(name, b.ToString(), "bool");
                case double d:
                    return new Setting(name, d.ToString("R", CultureInfo.InvariantCulture), "double");
                default:
                    return new Setting(name, Convert.ToString(value, CultureInfo.InvariantCulture), "string");
            }
        }

        private void Load()
        {
            if (!File.Exists(file))
            {
                return;
            }

            var root = XElement.Load(file);
            foreach (var subCategory in root.Elements("applicationConfiguration").Elements("categories").Elements("category")
                         .Elements("subCategories").Elements("subCategory"))
            {
                var category = (string)subCategory.Parent.Parent.Attribute("name");
                var subCategoryName = (string)subCategory.Attribute("name");
                foreach (var setting in subCategory.Elements("settings").Elements("setting"))
                {
                    values[(category, subCategoryName, (string)setting.Attribute("name"))] =
                        new Setting((string)setting.Attribute("name"), (string)setting.Attribute("value"), (string)setting.Attribute("type") ?? "string");
                }

                foreach (var instance in subCategory.Elements("multiInstanceSettings").Elements("multiInstanceSetting").Elements("instance"))
                {
                    foreach (var detail in instance.Elements("setting"))
                    {
                        WriteInstanceValue(category, subCategoryName, (string)instance.Parent.Attribute("name"), (string)instance.Attribute("name"),
                            (string)detail.Attribute("name"), (string)detail.Attribute("value"));
                    }
                }
            }

            dirty = false;
        }
    }
}
