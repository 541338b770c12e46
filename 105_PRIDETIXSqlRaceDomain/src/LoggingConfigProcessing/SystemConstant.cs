/*
 * Immutable pair of a constant's name and string value, both set once in the constructor and shown
 * together by ToString.
 */
namespace PRIDETIX.SqlRace.Domain.LoggingConfigProcessing
{
    internal class SystemConstant
    {
        public SystemConstant(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }

        public override string ToString()
        {
            return string.Format("Name: {0}, Value: {1}", Name, Value);
        }
    }
}
