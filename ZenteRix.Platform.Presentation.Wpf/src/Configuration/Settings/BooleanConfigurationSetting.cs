using ZenteRix.Api.Configuration;

namespace ZenteRix.Platform.Presentation.Wpf.Configuration.Settings
{
    /// <summary>
    /// A yes/no setting of an options page. <see cref="Value"/> is a field so that a view model can set it by reference.
    /// </summary>
    public sealed class BooleanConfigurationSetting : ConfigurationSetting
    {
        public bool Value;

        public BooleanConfigurationSetting(string category, string subCategory, string name, bool defaultValue = false)
            : base(category, subCategory, name)
        {
            Value = defaultValue;
        }

        public override void Load(IConfigurationService configurationService)
        {
            if (configurationService.TryGetBooleanValue(Category, SubCategory, Name, out var value))
            {
                Value = value;
            }
        }

        public override void Save(IConfigurationService configurationService)
        {
            configurationService.WriteValue(Category, SubCategory, Name, Value, true);
        }
    }
}
