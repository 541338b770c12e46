/*
 * Pairs a parameter's name with its identifier; only this assembly can construct one, and ToString
 * formats both values.
 */
namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public class ParameterSummary
{
    public string Name { get; private set; }

    public string Identifier { get; private set; }

    internal ParameterSummary(string name, string identifier)
    {
        Name = name;
        Identifier = identifier;
    }

    public override string ToString()
    {
        return string.Format("Name: {0}, Identifier {1}", Name, Identifier);
    }
}
