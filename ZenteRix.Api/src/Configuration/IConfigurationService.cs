using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Configuration
{
    /// <summary>
    /// The user's configuration: values by category, sub-category and name, and multi-instance settings
    /// whose instances hold key/value details. A registered default answers a read when no value is
    /// written. Written values are kept when <see cref="SaveChanges"/> runs (or when a write asks to save).
    /// </summary>
    public interface IConfigurationService
    {
        void RegisterDefaultValue<T>(string category, string subCategory, string name, T value);

        /// <summary>
        /// Registers the default; with persistDefaultValue the settings are saved at once.
        /// </summary>
        void RegisterDefaultValue<T>(string category, string subCategory, string name, T value, bool persistDefaultValue);

        bool TryGetStringValue(string category, string subCategory, string name, out string value);

        bool TryGetInt32Value(string category, string subCategory, string name, out int value);

        bool TryGetBooleanValue(string category, string subCategory, string name, out bool value);

        bool TryGetDoubleValue(string category, string subCategory, string name, out double value);

        /// <summary>
        /// Writes the value; true when it differs from the value written before.
        /// </summary>
        bool WriteValue<T>(string category, string subCategory, string name, T value, bool saveChanges = false);

        bool TryGetInstanceNames(string category, string subCategory, string multiInstanceName, out IEnumerable<string> instanceNames);

        /// <summary>
        /// The names of the instances of the multi-instance setting (false when it has none).
        /// </summary>
        bool TryGetMultiInstanceSettings(string category, string subCategory, string multiInstanceName, out IList<string> instanceNames);

        bool TryGetInstanceSettings(string category, string subCategory, string multiInstanceName, string instanceName,
            out IDictionary<string, string> settings);

        void WriteInstanceValue(string category, string subCategory, string multiInstanceName, string instanceName, string key,
            string value, bool saveChanges = false);

        void RemoveInstance(string category, string subCategory, string multiInstanceName, string instanceName);

        IEnumerable<ICategory> EnumerateCategories();

        void SaveChanges();

        /// <summary>
        /// Tells that settings changed that <see cref="SaveChanges"/> is to write.
        /// </summary>
        void MarkAsDirty();

        /// <summary>
        /// Raised after the settings were saved.
        /// </summary>
        event EventHandler ConfigurationSaved;

        /// <summary>
        /// Raised after the settings were read again.
        /// </summary>
        event EventHandler ConfigurationRefreshed;
    }
}
