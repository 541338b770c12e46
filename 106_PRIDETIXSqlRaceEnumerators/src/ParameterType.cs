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
    ParameterInfoSummary,
    // Short names that 105 uses; same stored values as the long names (Discriminator column).
    Virtual = VirtualParameter,
    Function = FunctionParameter,
    Scalar = ScalarParameter,
    // A logged (data source, ground station) parameter is stored as Parameter.
    DataSource = Parameter,
    GroundStation = Parameter,
    Standard = Parameter
}
