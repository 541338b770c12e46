namespace PRIDETIX.SqlRace.Functions.Interfaces.Enums;

/// <summary>
/// The kind of a function definition. It travels as its Int32 value in messages and as its name
/// in the data contract, so the default a new definition holds must be a member. No caller names
/// any other kind.
/// </summary>
public enum FunctionType
{
    /// <summary>
    /// No kind set yet.
    /// </summary>
    None = 0
}
