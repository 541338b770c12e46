namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// A named constant as it is defined and kept.
    /// </summary>
    public sealed class ConstantDefinition : IConstantDefinition
    {
        public ConstantDefinition(string name, ConstantType type, string value, ConstantValueType valueType)
        {
            Name = name;
            Type = type;
            Value = value;
            ValueType = valueType;
        }

        public string Name { get; }

        public ConstantType Type { get; }

        public string Value { get; }

        public ConstantValueType ValueType { get; }
    }
}
