using System;
using System.Globalization;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// The run-time value of a named constant. Generated function code reads it as a number or as
    /// text, so it converts implicitly to both; a text constant read as a number throws.
    /// </summary>
    public sealed class ConstantObject
    {
        public ConstantObject(IConstantDefinition definition)
        {
            Name = definition.Name;
            Type = definition.Type;
            ValueType = definition.ValueType;
            Text = definition.Value;
            if (ValueType == ConstantValueType.Number)
            {
                Number = double.Parse(definition.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }

        public string Name { get; }

        public ConstantType Type { get; }

        public ConstantValueType ValueType { get; }

        public string Text { get; }

        public double Number { get; }

        public static implicit operator double(ConstantObject constant)
        {
            if (constant.ValueType != ConstantValueType.Number)
            {
                throw new InvalidCastException($"Constant '{constant.Name}' holds text, not a number");
            }

            return constant.Number;
        }

        public static implicit operator string(ConstantObject constant)
        {
            return constant.Text;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
