using System;
using ZenteRix.Api.Configuration;

namespace ZenteRix.Platform.Presentation.Wpf.Configuration.Settings
{
    /// <summary>
    /// A setting of an options page that takes one value of an enumeration, kept by name. <see cref="Value"/> is a field so
    /// that a view model can set it by reference.
    /// </summary>
    public sealed class EnumConfigurationSetting<T> : ConfigurationSetting where T : struct, Enum
    {
        public T Value;

        public EnumConfigurationSetting(string category, string subCategory, string name, T defaultValue)
            : base(category, subCategory, name)
        {
            Value = defaultValue;
        }

        /// <summary>
        /// A stored name that is not one of the enumeration's keeps the current value.
        /// </summary>
        public override void Load(IConfigurationService configurationService)
        {
            if (configurationService.TryGetStringValue(Category, SubCategory, Name, out var text) && Enum.TryParse(text, out T value))
            {
                Value = value;
            }
        }

        public override void Save(IConfigurationService configurationService)
        {
            configurationService.WriteValue(Category, SubCategory, Name, Value.ToString(), true);
        }
    }
}
