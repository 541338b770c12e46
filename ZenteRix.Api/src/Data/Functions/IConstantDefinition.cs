namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// A named constant: its kind, its value as text, and that value's type.
    /// </summary>
    public interface IConstantDefinition
    {
        string Name { get; }

        string Value { get; }

        ConstantValueType ValueType { get; }

        ConstantType Type { get; }
    }
}
