namespace ZenteRix.Api.Data.Functions
{
    public sealed class ConstantDefinition : IConstantDefinition
    {
        /// <summary>
        /// Value is kept as text beside ValueType. Nothing here checks that they agree.
        /// </summary>
        public ConstantDefinition(string name, ConstantType type, string value, ConstantValueType valueType)
        {
            Name = name;
            Type = type;
            Value = value;
            ValueType = valueType;
        }

        public string Name { get; }

        public string Value { get; }

        public ConstantValueType ValueType { get; }

        public ConstantType Type { get; }
    }
}
