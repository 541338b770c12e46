/*
 * Defines a configuration section, built on the System.Configuration base classes, that holds a
 * Loggers collection. Each element has a required Name, which is also its key, and a required
 * Enabled flag. The collection maps the add, clear and remove child tags in the config file. It
 * creates a DiagnosticsLoggerElement for each entry and keys it by Name, so callers find a logger
 * through the string indexer.
 */
using System.Configuration;

namespace PRIDETIX.SqlRace.Domain.Diagnostics
{
    internal class DiagnosticsConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("Loggers", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(DiagnosticsLoggerElementCollection), AddItemName = "add", ClearItemsName = "clear", RemoveItemName = "remove")]
        public DiagnosticsLoggerElementCollection Loggers
        {
            get { return (DiagnosticsLoggerElementCollection)this["Loggers"]; }
        }
    }

    internal class DiagnosticsLoggerElementCollection : ConfigurationElementCollection
    {
        public DiagnosticsLoggerElement this[string key]
        {
            // BaseGet by key returns null when no element has that name, which is how callers
            // detect a logger that isn't configured.
            get { return (DiagnosticsLoggerElement)BaseGet(key); }
        }

        public DiagnosticsLoggerElement this[int idx]
        {
            // BaseGet by position throws when the index is negative or not less than the element
            // count.
            get { return (DiagnosticsLoggerElement)BaseGet(idx); }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new DiagnosticsLoggerElement();
        }

        /// <summary>
        /// The Name returned here is the key that the string indexer and both Remove methods look
        /// up. Two entries with the same Name therefore share one key.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((DiagnosticsLoggerElement)element).Name;
        }

        public void Add(DiagnosticsLoggerElement serviceConfig)
        {
            BaseAdd(serviceConfig);
        }

        public void Clear()
        {
            this.BaseClear();
        }

        public void Remove(DiagnosticsLoggerElement serviceConfig)
        {
            // Removal goes by the element's Name, so whatever element holds that name is removed,
            // even if it is a different instance.
            this.BaseRemove(serviceConfig.Name);
        }

        public void RemoveAt(int index)
        {
            this.BaseRemoveAt(index);
        }

        public void Remove(string name)
        {
            this.BaseRemove(name);
        }
    }

    internal class DiagnosticsLoggerElement : ConfigurationElement
    {
        /// <summary>
        /// As the key, Name is what the collection indexes and removes by, and the section must
        /// supply it.
        /// </summary>
        [ConfigurationProperty("Name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this["Name"]; }
            set { this["Name"] = value; }
        }

        /// <summary>
        /// Enabled must also be supplied; its stored value is cast straight to bool on read.
        /// </summary>
        [ConfigurationProperty("Enabled", IsRequired = true, IsKey = false)]
        public bool Enabled
        {
            get { return (bool)this["Enabled"]; }
            set { this["Enabled"] = value; }
        }
    }
}
