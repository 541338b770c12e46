using System;
using System.Diagnostics.CodeAnalysis;
using PRIDETIX.SqlRace.Common.ConfigurationStore;

namespace PRIDETIX.SqlRace.Common.ConfigurationStore
{
    /// <summary>
    /// Represents a configuration setting
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Setting"/> class.
        /// </summary>
        /// <param name="name">A string representing the name of the setting.</param>
        /// <param name="description">A string describing the function of the setting.</param>
        /// <param name="value">The value the setting holds.</param>
        /// <param name="settingsType">The type of the value being held in the setting.</param>
        /// <param name="isReadOnly">A flag indicating whether the setting is read only.</param>
        public Setting(string name, string description, object value, SettingsType settingsType, bool isReadOnly)
        {
            // SettingsType must agree with the runtime type of Value, because the registry store
            // uses it to choose the parser when reading back. The typed overloads below guarantee
            // this.
            Name = name;
            Description = description;
            Value = value;
            SettingsType = settingsType;
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// A null string is stored as an empty string, so Value is never null for String settings.
        /// The registry store relies on this when it writes values.
        /// </summary>
        public Setting(string name, string description, string value, bool isReadOnly)
            : this(name, description, string.IsNullOrEmpty(value) ? string.Empty : value, SettingsType.String, isReadOnly)
        {
        }

        public Setting(string name, string description, bool value, bool isReadOnly)
            : this(name, description, value, SettingsType.Bool, isReadOnly)
        {
        }


        public Setting(string name, string description, byte value, bool isReadOnly)
            : this(name, description, value, SettingsType.Byte, isReadOnly)
        {
        }

        public Setting(string name, string description, DateTime value, bool isReadOnly)
            : this(name, description, value, SettingsType.DateTime, isReadOnly)
        {
        }

        public Setting(string name, string description, double value, bool isReadOnly)
            : this(name, description, value, SettingsType.Double, isReadOnly)
        {
        }

        public Setting(string name, string description, int value, bool isReadOnly)
            : this(name, description, value, SettingsType.Int, isReadOnly)
        {
        }

        public Setting(string name, string description, long value, bool isReadOnly)
            : this(name, description, value, SettingsType.Long, isReadOnly)
        {
        }

        /// <summary>
        /// Gets the name of a setting
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets a textual description of a setting
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the value held in a setting
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Gets the type of the value held by the setting.
        /// </summary>
        internal SettingsType SettingsType { get; private set; }

        /// <summary>
        /// Gets a flag indicating whether the setting item is read only.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Returns a string representation of this object
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return string.Format("Name {0}, Description {1}, Value {2}", Name, Description, Value);
        }
    }
}
