/*
 * Describes one model or transform argument by name, description and units; only the constructor
 * sets these values.
 */
namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public sealed class ArgumentDefinition
{
    public string Name { get; private set; }

    public string Description { get; private set; }

    public string Units { get; private set; }

    public ArgumentDefinition(string name, string description, string units)
    {
        Name = name;
        Description = description;
        Units = units;
    }
}
