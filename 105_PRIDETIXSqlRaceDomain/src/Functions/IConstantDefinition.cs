namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// A named constant that calculation code can reference by name.
    /// </summary>
    public interface IConstantDefinition
    {
        string Name { get; }

        ConstantType Type { get; }

        /// <summary>
        /// Returns the string representation of the constant value.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Tells how the string in Value is to be read.
        /// </summary>
        ConstantValueType ValueType { get; }
    }
}
