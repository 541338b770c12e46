namespace ZenteRix.Api.Configuration
{
    internal sealed class Setting : ISetting
    {
        public Setting(string name, string value, string type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        public string Name { get; }

        public string Value { get; }

        public string Type { get; }
    }
}
