namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Names the kind of parameter definition.
/// </summary>
public enum ParameterType
{
    Parameter,
    VirtualParameter,
    FunctionParameter,
    ScalarParameter,
    ParameterInfoSummary
}
